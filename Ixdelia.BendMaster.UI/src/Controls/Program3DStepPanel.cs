/*
 * Draws a paged strip of program step tabs, ten steps per page. Changing the selected step, the
 * total count, the calculated count or the pass list invalidates the visual, and OnRender then
 * rebuilds every tab in UpdateStepStyle. Only the page holding the selected step shows numbered
 * tabs, with ellipsis tabs for the other pages on either side. Clicking a number selects that
 * step, and clicking an ellipsis jumps to the first step of its page, both only up to
 * CalculateSteps. The template must supply a StackPanel named PanelSteps before the first render.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class Program3DStepPanel : ContentControl
    {
        static Program3DStepPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Program3DStepPanel), new FrameworkPropertyMetadata(typeof(Program3DStepPanel)));
        }

        /// <summary>
        /// Set from the template in OnApplyTemplate. UpdateStepStyle clears and refills its
        /// children on every render.
        /// </summary>
        private StackPanel _stepPanel;

        /// <summary>
        /// AffectsRender makes any SelectedStep change, including one from a binding, reach
        /// OnRender, which rebuilds the tabs.
        /// </summary>
        public static readonly DependencyProperty SelectedStepProperty =
              DependencyProperty.Register("SelectedStep", typeof(int), typeof(Program3DStepPanel), new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty TotalStepsProperty =
            DependencyProperty.Register("TotalSteps", typeof(int), typeof(Program3DStepPanel), new PropertyMetadata(1, OnPropertiesChanged));

        /// <summary>
        /// Indexed by step number minus one, and an entry of 0 marks that step as passed. Only
        /// replacing the collection raises OnPropertiesChanged. Adding or changing items does not
        /// redraw, because no CollectionChanged handler is attached.
        /// </summary>
        public static readonly DependencyProperty IsPassListProperty =
            DependencyProperty.Register("IsPassList", typeof(ObservableCollection<int>), typeof(Program3DStepPanel), new PropertyMetadata(null, OnPropertiesChanged));

        public static readonly DependencyProperty CalculateStepsProperty =
            DependencyProperty.Register("CalculateSteps", typeof(int), typeof(Program3DStepPanel), new PropertyMetadata(1, OnPropertiesChanged));

        public static readonly DependencyProperty SelectedIndexChangeProperty =
           DependencyProperty.Register("SelectedIndexChange", typeof(ICommand), typeof(Program3DStepPanel), new PropertyMetadata(null));

        /// <summary>
        /// 当前步骤
        /// </summary>
        public int SelectedStep
        {
            get { return (int)GetValue(SelectedStepProperty); }
            // The command runs only when the value goes through this CLR setter, as the click
            // handlers do; bindings and direct SetValue calls skip it. CanExecute is not
            // consulted, and the command receives the new step number.
            set
            {
                SetValue(SelectedStepProperty, value);
                if (SelectedIndexChange != null)
                {
                    SelectedIndexChange.Execute(SelectedStep);
                }
            }
        }

        /// <summary>
        /// 总步骤
        /// </summary>
        public int TotalSteps
        {
            get { return (int)GetValue(TotalStepsProperty); }
            set { SetValue(TotalStepsProperty, value); }
        }

        /// <summary>
        /// Shared callback for TotalSteps, IsPassList and CalculateSteps. It only invalidates the
        /// visual and leaves the rebuild to OnRender.
        /// </summary>
        private static void OnPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Program3DStepPanel panel = d as Program3DStepPanel;
            panel.InvalidateVisual();
        }

        /// <summary>
        /// 合格步数
        /// </summary>
        public ObservableCollection<int> IsPassList
        {
            get { return (ObservableCollection<int>)GetValue(IsPassListProperty); }
            set { SetValue(IsPassListProperty, value); }
        }

        /// <summary>
        /// 已计算步数
        /// </summary>
        public int CalculateSteps
        {
            get { return (int)GetValue(CalculateStepsProperty); }
            set { SetValue(CalculateStepsProperty, value); }
        }

        /// <summary>
        /// 步骤改变命令
        /// </summary>
        public ICommand SelectedIndexChange
        {
            get { return (ICommand)GetValue(SelectedIndexChangeProperty); }
            set { SetValue(SelectedIndexChangeProperty, value); }
        }

        /// <summary>
        /// 加载外观
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Seeds the panel with one selected, calculated first step labelled 01. The next
            // render clears it and builds the real tabs.
            base.OnApplyTemplate();
            _stepPanel = this.GetTemplateChild("PanelSteps") as StackPanel;
            Program3DStep step = new Program3DStep() { IsSelected = true, IsPrevious = false, IsFirstStep = true, IsCalculated = true };
            step.PreviewMouseDown += Step_PreviewMouseDown;
            step.StepNumber = "01";
            _stepPanel.Children.Add(step);
        }

        private void Step_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only numbered tabs use this handler, so StepNumber parses as an integer. Ellipsis
            // tabs are wired to Step_PageChangeDown instead.
            int selectStep = System.Convert.ToInt32((sender as Program3DStep).StepNumber);

            // Steps beyond CalculateSteps cannot be selected, so the click is ignored.
            if (selectStep > CalculateSteps)
            {
                return;
            }

            this.SelectedStep = selectStep;
        }

        /// <summary>
        /// Maps a page to its first step. For example, page 3 gives (3 - 1) * 10 + 1 = 21, which is
        /// selected only when CalculateSteps is at least 21.
        /// </summary>
        private void Step_PageChangeDown(object sender, MouseButtonEventArgs e)
        {
            int selectPage = (sender as Program3DStep).PageIndex;
            //跳第一页时，当前步骤在总步骤数以内跳转
            if ((selectPage - 1) * 10 + 1 > CalculateSteps)
            {
                return;
            }
            this.SelectedStep = (selectPage - 1) * 10 + 1;
        }

        private void UpdateStepStyle()
        {
            // Every render starts from an empty panel, so all handlers and flags are rebuilt from
            // the current property values. When TotalSteps is 0, the panel stays empty.
            _stepPanel.Children.Clear();

            if (TotalSteps == 0)
            {
                return;
            }
            var maxStep_lastPage = (TotalSteps - 1) % 10;//最后一页的长度=总步数最后一位
            var maxPages = (TotalSteps - 1) / 10 + 1;//最大页数=(总步数/10)向上取整

            // The selected step is shown as the last step when it is beyond TotalSteps.
            int shownStep = System.Math.Min(SelectedStep, TotalSteps);
            var currentPage = (shownStep - 1) / 10 + 1; //当前页数=(当前步骤数/10)向上取整
            var currentPageCount = (shownStep - 1) / 10;//当前页已使用步数
            var nextPages = maxPages - currentPageCount - 1;//下一页数

            // This is the position of the selected tab among the children: its offset within the
            // page plus one ellipsis tab for each earlier page. With TotalSteps 23 and
            // SelectedStep 15, maxPages is 3, currentPage is 2, currentPageCount is 1, nextPages
            // is 1, and selectedIndex is 14 % 10 + 1 = 5.
            int selectedIndex = (shownStep - 1) % 10 + currentPageCount;

            //不是最后一页，step=10
            if (currentPage != maxPages)
            {
                // Full pages show ten tabs, i from 0 to 9. Only the last page keeps the shorter
                // count from TotalSteps; for example, 23 steps leave 3 tabs, 21 to 23, on page 3.
                maxStep_lastPage = 9;
            }
            //当前页的步骤生成
            for (int i = 0; i <= maxStep_lastPage; i++)
            {
                //创建完成步骤
                Program3DStep step = new Program3DStep()
                {
                    IsSelected = false,
                    IsPrevious = false,
                    StepNumber = (currentPageCount * 10 + i + 1).ToString("00"),
                    IsPass = IsPassList == null ? true : IsPassList.Count >= currentPageCount * 10 + i + 1 ? IsPassList[currentPageCount * 10 + i] == 0 : true,
                    IsCalculated = (currentPageCount * 10 + i + 1) <= CalculateSteps,
                };
                // IsPass is true when there is no list or no entry for the step, and otherwise
                // true only for an entry of 0. IsCalculated holds when the step number is at most
                // CalculateSteps.
                step.PreviewMouseDown += Step_PreviewMouseDown;
                _stepPanel.Children.Add(step);
            }

            //当前页未生成的 上页
            for (int i = 0; i < currentPageCount; i++)
            {
                Program3DStep step_page_prev = new Program3DStep()
                {
                    IsSelected = false,
                    IsPrevious = true,
                    StepNumber = "..."
                };
                step_page_prev.PreviewMouseDown += Step_PageChangeDown;
                step_page_prev.PageIndex = i + 1;
                step_page_prev.IsCalculated = (step_page_prev.PageIndex - 1) * 10 + 1 <= CalculateSteps;
                // Inserting at i, ahead of the numbered tabs, puts the tabs for pages 1 to
                // currentPageCount on the left in order. In the example, one tab with PageIndex 1
                // precedes steps 11 to 20.
                _stepPanel.Children.Insert(i, step_page_prev);
            }

            //当前页未生成的 下页
            for (int i = 0; i < nextPages; i++)
            {
                Program3DStep step_page_next = new Program3DStep()
                {
                    IsSelected = false,
                    IsPrevious = false,
                    StepNumber = "..."
                };
                step_page_next.PreviewMouseDown += Step_PageChangeDown;
                // Tabs for pages after the current one are appended on the right. In the example
                // there is a single tab with PageIndex 3, which counts as calculated only when
                // CalculateSteps is at least 21.
                step_page_next.PageIndex = currentPage + i + 1;
                step_page_next.IsCalculated = (step_page_next.PageIndex - 1) * 10 + 1 <= CalculateSteps;
                _stepPanel.Children.Add(step_page_next);
            }
            (_stepPanel.Children[0] as Program3DStep).IsFirstStep = true;
            // shownStep is limited to TotalSteps, so selectedIndex lands on a step tab of the
            // current page.
            Program3DStep selectedStep = _stepPanel.Children[selectedIndex] as Program3DStep;
            selectedStep.IsSelected = true;
            selectedStep.IsPrevious = false;
            selectedStep.StepNumber = shownStep.ToString("00");
            // Z-order makes the tabs overlap toward the selection. The selected tab sits at 25,
            // tabs before it rise with their index, and tabs after it fall as 25 - i, so each tab
            // lies over its neighbour that is further from the selection.
            Panel.SetZIndex(selectedStep, 25);
            for (int i = 0; i < selectedIndex; i++)
            {
                Program3DStep prePageBackupStep = _stepPanel.Children[i] as Program3DStep;
                Panel.SetZIndex(prePageBackupStep, i);
                prePageBackupStep.IsSelected = false;
                prePageBackupStep.IsPrevious = true;
            }
            for (int i = selectedIndex + 1; i < _stepPanel.Children.Count; i++)
            {
                Program3DStep prePageBackupStep = _stepPanel.Children[i] as Program3DStep;
                Panel.SetZIndex(prePageBackupStep, 25 - i);
                prePageBackupStep.IsSelected = false;
                prePageBackupStep.IsPrevious = false;
            }
        }
        /// <summary>
        /// 渲染步骤
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            // Each invalidation from the property changes above leads here and rebuilds the child
            // tabs from the current values.
            UpdateStepStyle();
        }
    }
}
