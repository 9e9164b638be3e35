/*
 * Draws a paged strip of step tiles for a 3D program: up to ten numbered tiles for the page that
 * holds the selected step, plus one "..." tile for each page before and after it. Every render
 * clears the template's PanelSteps stack and rebuilds it in UpdateStepStyle from TotalSteps,
 * SelectedStep, CalculateSteps and IsPassList, so the tiles keep no state between renders.
 * Clicking a numbered tile or a page tile sets SelectedStep, whose setter runs SelectedIndexChange
 * and whose AffectsRender flag brings on the next rebuild. Steps above CalculateSteps are drawn as
 * not calculated, and clicks on them are ignored.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixdelia.E300T.UI.Controls
{
    public class Program3DStepPanel : ContentControl
    {
        static Program3DStepPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Program3DStepPanel), new FrameworkPropertyMetadata(typeof(Program3DStepPanel)));
        }

        /// <summary>
        /// Defaults to 1 and binds two-way, so clicks flow back to the bound source; AffectsRender
        /// makes every change re-run OnRender and thus UpdateStepStyle.
        /// </summary>
        public static readonly DependencyProperty SelectedStepProperty =
            DependencyProperty.Register(nameof(SelectedStep), typeof(int), typeof(Program3DStepPanel),
                new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));

        public int SelectedStep
        {
            get => (int)GetValue(SelectedStepProperty);
            // SelectedIndexChange runs with the new value only when the property is set through
            // this setter, as the click handlers do; values that arrive through a binding or
            // SetValue change the display but skip the command.
            set
            {
                SetValue(SelectedStepProperty, value);

                SelectedIndexChange?.Execute(SelectedStep);
            }
        }

        public static readonly DependencyProperty TotalStepsProperty =
            DependencyProperty.Register(nameof(TotalSteps), typeof(int), typeof(Program3DStepPanel),
                new PropertyMetadata(1, OnPropertiesChanged));

        public int TotalSteps
        {
            get => (int)GetValue(TotalStepsProperty);
            set => SetValue(TotalStepsProperty, value);
        }

        /// <summary>
        /// Shared change callback for TotalSteps, IsPassList and CalculateSteps: it only
        /// invalidates the visual, and the next OnRender rebuilds the tiles.
        /// </summary>
        private static void OnPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Program3DStepPanel)!.InvalidateVisual();
        }

        /// <summary>
        /// Entry k belongs to step k + 1; a 0 entry or a missing entry marks that step's tile
        /// IsPass. Only assigning a new collection triggers a rebuild, since the callback is not
        /// attached to CollectionChanged.
        /// </summary>
        public static readonly DependencyProperty IsPassListProperty =
            DependencyProperty.Register(nameof(IsPassList), typeof(ObservableCollection<int>), typeof(Program3DStepPanel),
                new PropertyMetadata(null, OnPropertiesChanged));

        public ObservableCollection<int> IsPassList
        {
            get => (ObservableCollection<int>)GetValue(IsPassListProperty);
            set => SetValue(IsPassListProperty, value);
        }

        /// <summary>
        /// Steps numbered up to this value count as calculated; higher steps are drawn with
        /// IsCalculated false and ignore clicks.
        /// </summary>
        public static readonly DependencyProperty CalculateStepsProperty =
            DependencyProperty.Register(nameof(CalculateSteps), typeof(int), typeof(Program3DStepPanel),
                new PropertyMetadata(1, OnPropertiesChanged));

        public int CalculateSteps
        {
            get => (int)GetValue(CalculateStepsProperty);
            set => SetValue(CalculateStepsProperty, value);
        }

        public static readonly DependencyProperty SelectedIndexChangeProperty =
            DependencyProperty.Register(nameof(SelectedIndexChange), typeof(ICommand), typeof(Program3DStepPanel));

        public ICommand SelectedIndexChange
        {
            get { return (ICommand)GetValue(SelectedIndexChangeProperty); }
            set { SetValue(SelectedIndexChangeProperty, value); }
        }

        private StackPanel _stepPanel;


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Requires a StackPanel named PanelSteps in the template; without one, the Children
            // access below throws.
            this._stepPanel = base.GetTemplateChild("PanelSteps") as StackPanel;

            // Shows a lone selected tile 01 so the strip is not empty before the first render;
            // UpdateStepStyle clears it and builds the real set.
            Program3DStep ps = new Program3DStep()
            {
                IsSelected = true,
                IsPrevious = false,
                IsFirstStep = true,
                IsCalculated = true,
            };
            ps.PreviewMouseDown += this.Step_PreviewMouseDown;
            ps.StepNumber = "01";
            _stepPanel.Children.Add(ps);
        }

        private void Step_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only numbered tiles use this handler, so StepNumber here is always digits such as
            // "07"; the "..." tiles go to Step_PageChangeDown instead.
            var number = ((Program3DStep)sender).StepNumber;

            var n = Convert.ToInt32(number);
            if (n > this.CalculateSteps)
            {
                return;
            }

            this.SelectedStep = n;
        }

        /// <summary>
        /// Jumps to the first step of the clicked page: PageIndex 3 gives (3 - 1) * 10 + 1 = 21,
        /// and the jump is skipped when that step is beyond CalculateSteps.
        /// </summary>
        private void Step_PageChangeDown(object sender, MouseButtonEventArgs e)
        {
            var i = ((Program3DStep)sender).PageIndex;
            if ((i - 1) * 10 + 1 > this.CalculateSteps)
            {
                return;
            }
            this.SelectedStep = (i - 1) * 10 + 1;
        }
        /// <summary>
        /// Rebuilds every tile. For example, TotalSteps 25 and SelectedStep 13 give pageCount 3,
        /// pageIndex 2, beforePageCount 1, afterPageCount 1 and i = 2 + 1 = 3, so the strip becomes
        /// "..." (page 1), 11 to 20, "..." (page 3), and child 3 is step 13.
        /// </summary>
        private void UpdateStepStyle()
        {
            _stepPanel.Children.Clear();

            if (this.TotalSteps == 0)
            {
                return;
            }

            //总共显示的步骤
            int count = (this.TotalSteps - 1) % 10;
            //总共页数
            int pageCount = (this.TotalSteps - 1) / 10 + 1;
            // The selected step is shown as the last step when it is beyond TotalSteps.
            int shownStep = System.Math.Min(this.SelectedStep, this.TotalSteps);
            //当前页
            int pageIndex = (shownStep - 1) / 10 + 1;
            //前需要显示的页面
            int beforePageCount = (shownStep - 1) / 10;
            //后需要显示的页面
            int afterPageCount = pageCount - beforePageCount - 1;

            //选中所在位置
            //从0开始算
            int i = (shownStep - 1) % 10 + beforePageCount;


            // Every page except the last is full, so count becomes 9 (ten tiles); on the last page
            // count keeps (TotalSteps - 1) % 10, which is 4 for 25 steps and gives tiles 21 to 25.
            if (pageIndex != pageCount)
            {
                count = 9;
            }

            // Tile j shows step beforePageCount * 10 + j + 1. IsPass is true when IsPassList is
            // null, too short to reach that step, or holds 0 at index step - 1; with [1, 0], step
            // 1 is false, step 2 true and step 3 true.
            for (int j = 0; j <= count; j++)
            {
                Program3DStep ps = new Program3DStep()
                {
                    IsSelected = false,
                    IsPrevious = false,
                    StepNumber = (beforePageCount * 10 + j + 1).ToString("00"),
                    IsPass = this.IsPassList == null || this.IsPassList.Count < beforePageCount * 10 + j + 1 || this.IsPassList[beforePageCount * 10 + j] == 0,
                    IsCalculated = (beforePageCount * 10 + j + 1 <= this.CalculateSteps)
                };
                ps.PreviewMouseDown += this.Step_PreviewMouseDown;
                _stepPanel.Children.Add(ps);
            }

            //添加前页
            for (int j = 0; j < beforePageCount; j++)
            {
                // Inserted at index j so that the earlier-page tiles appear in page order ahead of
                // the numbered tiles; each counts as calculated when its page's first step is
                // within CalculateSteps.
                Program3DStep ps = new Program3DStep()
                {
                    IsSelected = false,
                    IsPrevious = true,
                    StepNumber = "...",
                };
                ps.PreviewMouseDown += this.Step_PageChangeDown;
                ps.PageIndex = j + 1;
                ps.IsCalculated = ((ps.PageIndex - 1) * 10 + 1 <= this.CalculateSteps);
                _stepPanel.Children.Insert(j, ps);
            }
            //添加后页
            for (int j = 0; j < afterPageCount; j++)
            {
                // Tiles for later pages are appended after the numbered tiles, and their PageIndex
                // counts on from the current page.
                Program3DStep ps = new Program3DStep()
                {
                    IsSelected = false,
                    IsPrevious = false,
                    StepNumber = "...",
                };
                ps.PreviewMouseDown += this.Step_PageChangeDown;
                ps.PageIndex = pageIndex + j + 1;
                ps.IsCalculated = ((ps.PageIndex - 1) * 10 + 1 <= this.CalculateSteps);
                _stepPanel.Children.Add(ps);
            }

            ((_stepPanel.Children[0] as Program3DStep).IsFirstStep) = true;

            // i skips the beforePageCount "..." tiles and then counts within the page, so it
            // indexes the selected tile among all children; it is a valid index only when
            // SelectedStep is at least 1.
            var selectedStep = (this._stepPanel.Children[i] as Program3DStep)!;
            selectedStep.IsSelected = true;
            selectedStep.IsPrevious = false;
            selectedStep.StepNumber = shownStep.ToString("00");
            // The selected tile sits on top at z-index 25; earlier tiles get rising z-indexes 0,
            // 1, ... and are flagged IsPrevious, while later tiles get falling z-indexes 25 - j.
            Panel.SetZIndex(selectedStep, 25);
            for (int j = 0; j < i; j++)
            {
                var stp = (this._stepPanel.Children[j] as Program3DStep)!;
                Panel.SetZIndex(stp, j);
                stp!.IsSelected = false;
                stp.IsPrevious = true;
            }
            for (int j = i + 1; j < this._stepPanel.Children.Count; j++)
            {
                var stp = (this._stepPanel.Children[j] as Program3DStep)!;
                Panel.SetZIndex(stp, 25 - j);
                stp!.IsSelected = false;
                stp.IsPrevious = false;
            }
        }

        /// <summary>
        /// Draws nothing itself; each render rebuilds the child tiles, which is how the property
        /// changes above reach the screen.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            UpdateStepStyle();
        }
    }
}
