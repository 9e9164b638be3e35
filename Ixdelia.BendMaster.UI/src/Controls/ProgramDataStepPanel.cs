/*
 * Shows a paged strip of numbered step entries, five per page, plus previous and next paging
 * controls taken from the template, and reports the chosen step through SelectedStep and the
 * SelectedIndexChange command. OnApplyTemplate locates the grid and both paging parts and must run
 * before any render, because UpdateStepStyle uses them. A change to SelectedStep (AffectsRender)
 * or to TotalSteps (InvalidateVisual) leads to OnRender, which rebuilds the entries for the page
 * that holds SelectedStep. All click handlers do nothing while IsRunning is true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class ProgramDataStepPanel : ContentControl
    {
        static ProgramDataStepPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgramDataStepPanel), new FrameworkPropertyMetadata(typeof(ProgramDataStepPanel)));
        }

        /// <summary>
        /// SelectedStep is a 1-based step index. AffectsRender makes every change, including ones
        /// from bindings, trigger OnRender and so a rebuild.
        /// </summary>
        public static readonly DependencyProperty SelectedStepProperty =
            DependencyProperty.Register("SelectedStep", typeof(int), typeof(ProgramDataStepPanel), new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty TotalStepsProperty =
            DependencyProperty.Register("TotalSteps", typeof(int), typeof(ProgramDataStepPanel), new PropertyMetadata(1, OnPropertiesChanged));

        public static readonly DependencyProperty IsRunningProperty =
            DependencyProperty.Register("IsRunning", typeof(bool), typeof(ProgramDataStepPanel), new PropertyMetadata(false));

        public static readonly DependencyProperty SelectedIndexChangeProperty =
            DependencyProperty.Register("SelectedIndexChange", typeof(ICommand), typeof(ProgramDataStepPanel), new PropertyMetadata(null));

        private UniformGrid _stepPanel;

        private ProgramDataStep _previous;

        private ProgramDataStep _behind;

        /// <summary>
        /// Setting the value through this wrapper also executes SelectedIndexChange with the new
        /// value. WPF bindings and direct SetValue calls bypass CLR wrappers, so those updates
        /// rebuild the view without running the command.
        /// </summary>
        public int SelectedStep
        {
            get { return (int)GetValue(SelectedStepProperty); }
            set
            {
                SetValue(SelectedStepProperty, value);
                if (SelectedIndexChange != null)
                    SelectedIndexChange.Execute(SelectedStep);
            }
        }

        public int TotalSteps
        {
            get { return (int)GetValue(TotalStepsProperty); }
            set { SetValue(TotalStepsProperty, value); }
        }

        private static void OnPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pandle = d as ProgramDataStepPanel;
            pandle.InvalidateVisual();
        }

        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }

        public ICommand SelectedIndexChange
        {
            get { return (ICommand)GetValue(SelectedIndexChangeProperty); }
            set { SetValue(SelectedIndexChangeProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must contain a UniformGrid named PanelSteps and ProgramDataStep parts
            // named PreviousSteps and BehindSteps; the code below dereferences all three.
            _stepPanel = GetTemplateChild("PanelSteps") as UniformGrid;

            // Placeholder entry "01" shown until UpdateStepStyle clears the grid; its PageIndex
            // stays 0.
            var programDataStep = new ProgramDataStep()
            {
                IsSelected = true,
                IsPrevious = false,
                IsBehind = false,
            };

            programDataStep.PreviewMouseDown += Step_PreviewMouseDown;

            programDataStep.StepNumber = "01";
            _stepPanel.Children.Add(programDataStep);

            _previous = GetTemplateChild("PreviousSteps") as ProgramDataStep;
            _previous.IsPrevious = true;
            _previous.IsBehind = false;
            _previous.IsSelected = false;
            _previous.StepNumber = "\uE696";
            _previous.PreviewMouseDown += Step_PageUp;

            _behind = GetTemplateChild("BehindSteps") as ProgramDataStep;
            _behind.IsPrevious = false;
            _behind.IsBehind = true;
            _behind.IsSelected = false;
            _behind.StepNumber = "\uE697";
            _behind.PreviewMouseDown += Step_PageDown;
        }

        private void Step_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsRunning)
            {
                return;
            }

            // StepNumber holds two-digit text such as "07", which parses back to 7. A click on the
            // step that is already selected does nothing.
            int stepValue = Convert.ToInt32(((ProgramDataStep)sender).StepNumber);
            if (stepValue == SelectedStep)
                return;

            SelectedStep = stepValue;
        }

        private void Step_PageUp(object sender, MouseButtonEventArgs e)
        {
            if (IsRunning)
            {
                return;
            }

            // There is no earlier page from page 1. Otherwise, from page 3 the target is page 2,
            // and its first step, (2 - 1) * 5 + 1 = 6, becomes selected.
            if (((ProgramDataStep)sender).PageIndex == 1)
                return;

            int pageIndex = ((ProgramDataStep)sender).PageIndex - 1;
            SelectedStep = (pageIndex - 1) * 5 + 1;
        }

        private void Step_PageDown(object sender, MouseButtonEventArgs e)
        {
            if (IsRunning)
            {
                return;
            }

            // The last page is (TotalSteps - 1) / 5 + 1; for example, 12 steps give 11 / 5 + 1 =
            // 3. From page 1 the next page is 2, which selects step 6.
            if (((ProgramDataStep)sender).PageIndex == (TotalSteps - 1) / 5 + 1)
                return;

            int pageIndex = ((ProgramDataStep)sender).PageIndex + 1;
            SelectedStep = (pageIndex - 1) * 5 + 1;
        }

        /// <summary>
        /// Rebuilds the grid for the page holding SelectedStep. With TotalSteps 12 and SelectedStep
        /// 7: remain is 1, totalPage is 3, selectPageIndex is 2 and selectRemain is 1. Page 2 is
        /// not the last page, so five entries "06" to "10" are made and child 1, "07", is marked
        /// selected. With SelectedStep 12 the page is 3, which is the last, so only "11" and "12"
        /// are made.
        /// </summary>
        private void UpdateStepStyle()
        {
            // Any exception is caught and ignored, leaving the grid with whatever was already
            // added. For example, SelectedStep 13 with TotalSteps 12 builds two entries, then
            // indexes child 2.
            try
            {
                _stepPanel.Children.Clear();

                if (TotalSteps == 0)
                    return;

                int remain = (TotalSteps - 1) % 5;
                int totalPage = (TotalSteps - 1) / 5 + 1;
                int selectPageIndex = (SelectedStep - 1) / 5 + 1;

                int selectRemain = (SelectedStep - 1) % 5;

                if (selectPageIndex != totalPage)
                {
                    remain = 4;
                }

                for (int i = 0; i <= remain; i++)
                {
                    var programDataStep = new ProgramDataStep()
                    {
                        IsSelected = false,
                        IsPrevious = false,
                        IsBehind = false,
                        StepNumber = ((selectPageIndex - 1) * 5 + i + 1).ToString("00"),
                        PageIndex = selectPageIndex,
                    };
                    programDataStep.PreviewMouseDown += Step_PreviewMouseDown;

                    _stepPanel.Children.Add(programDataStep);
                }

                // The paging controls persist across rebuilds and only receive the current page
                // here, which Step_PageUp and Step_PageDown start from.
                _previous.PageIndex = selectPageIndex;
                _behind.PageIndex = selectPageIndex;
                ProgramDataStep stepCtrl = _stepPanel.Children[selectRemain] as ProgramDataStep;
                stepCtrl.IsSelected = true;
                stepCtrl.IsPrevious = false;
                stepCtrl.IsBehind = false;
                stepCtrl.StepNumber = SelectedStep.ToString("00");
            }
            catch (Exception)
            {
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Children are rebuilt on every render pass instead of being drawn, and base rendering
            // is not called.
            UpdateStepStyle();
        }
    }
}
