/*
 * Draws the editable program step strip: up to ten numbered ProgramDataStep tiles for the page
 * that holds SelectedStep, plus a "..." tile for each page before and after it. Every render
 * clears the template's PanelSteps stack and rebuilds it in UpdateStepStyle, and the add and
 * delete handlers also rebuild at once after running their commands. Selecting, adding and
 * deleting are delegated to bound commands that receive the current SelectedStep; the panel never
 * changes TotalSteps itself. While IsRunning is set, clicks stop changing the selection and go to
 * RunningClickStepCommand instead, except in 3D mode, where they are ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixdelia.E300T.UI.Controls
{
    public class ProgramDataStepPanel : ContentControl
    {
        static ProgramDataStepPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgramDataStepPanel), new FrameworkPropertyMetadata(typeof(ProgramDataStepPanel)));
        }

        /// <summary>
        /// Binds two-way and re-renders on every change through AffectsRender; the default of 1
        /// selects the first step.
        /// </summary>
        public static readonly DependencyProperty SelectedStepProperty =
            DependencyProperty.Register(nameof(SelectedStep), typeof(int), typeof(ProgramDataStepPanel),
                new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 选中的步骤
        /// </summary>
        public int SelectedStep
        {
            get => (int)GetValue(SelectedStepProperty);
            // SelectedIndexChange runs only when the value goes through this setter, as the click
            // handlers do; changes from a binding or SetValue rebuild the strip but skip the
            // command.
            set
            {
                SetValue(SelectedStepProperty, value);

                SelectedIndexChange?.Execute(SelectedStep);
            }
        }

        /// <summary>
        /// Step count; 0 leaves the strip empty, and from 99 on the add button is collapsed.
        /// </summary>
        public static readonly DependencyProperty TotalStepsProperty =
            DependencyProperty.Register(nameof(TotalSteps), typeof(int), typeof(ProgramDataStepPanel), 
                new PropertyMetadata(1, OnPropertiesChanged));

        public int TotalSteps
        {
            get => (int)GetValue(TotalStepsProperty);
            set => SetValue(TotalStepsProperty, value);
        }

        private static void OnPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ProgramDataStepPanel)!.InvalidateVisual();
        }

        /// <summary>
        /// Copied into CanDeleteStep of every numbered tile, so steps can be deleted exactly when
        /// steps can be added.
        /// </summary>
        public static readonly DependencyProperty CanAddStepProperty =
            DependencyProperty.Register(nameof(CanAddStep), typeof(bool), typeof(ProgramDataStepPanel), new PropertyMetadata(true));
        /// <summary>
        /// 是否可以添加步骤
        /// </summary>
        public bool CanAddStep
        {
            get => (bool)GetValue(CanAddStepProperty);
            set => SetValue(CanAddStepProperty, value);
        }

        /// <summary>
        /// While true, step tiles report clicks to RunningClickStepCommand instead of changing the
        /// selection, and page tiles do nothing.
        /// </summary>
        public static readonly DependencyProperty IsRunningProperty =
            DependencyProperty.Register(nameof(IsRunning), typeof(bool), typeof(ProgramDataStepPanel), new PropertyMetadata(false));
        /// <summary>
        /// 是否正在运行
        /// </summary>
        public bool IsRunning
        {
            get => (bool)GetValue(IsRunningProperty);
            set => SetValue(IsRunningProperty, value);
        }

        /// <summary>
        /// Read only while IsRunning is true; in 3D mode, clicks on step tiles are then dropped
        /// entirely.
        /// </summary>
        public static readonly DependencyProperty Is3DProperty =
            DependencyProperty.Register(nameof(Is3D), typeof(bool), typeof(ProgramDataStepPanel), new PropertyMetadata(false));

        public bool Is3D
        {
            get { return (bool)GetValue(Is3DProperty); }
            set { SetValue(Is3DProperty, value); }
        }

        public static readonly DependencyProperty IsShowSimpleProperty =
            DependencyProperty.Register(nameof(IsShowSimple), typeof(bool), typeof(ProgramDataStepPanel), new PropertyMetadata(true));
        /// <summary>
        /// 隐藏部分按钮
        /// </summary>
        public bool IsShowSimple
        {
            get => (bool)GetValue(IsShowSimpleProperty);
            set => SetValue(IsShowSimpleProperty, value);
        }


        /// <summary>
        /// Set by the panel itself: Visible below 99 steps and Collapsed at 99 or more, recomputed
        /// on each rebuild and on each press of the add button.
        /// </summary>
        public static readonly DependencyProperty AddStepVisibilityProperty =
            DependencyProperty.Register(nameof(AddStepVisibility), typeof(Visibility), typeof(ProgramDataStepPanel),
                new PropertyMetadata(Visibility.Visible));

        public Visibility AddStepVisibility
        {
            get => (Visibility)GetValue(AddStepVisibilityProperty);
            set => SetValue(AddStepVisibilityProperty, value);
        }


        /// <summary>
        /// Runs with the current SelectedStep as its parameter when the add button is pressed and
        /// fewer than 99 steps exist.
        /// </summary>
        public static readonly DependencyProperty AddStepCommandProperty =
            DependencyProperty.Register(nameof(AddStepCommand), typeof(ICommand), typeof(ProgramDataStepPanel));

        public ICommand AddStepCommand
        {
            get => (ICommand)GetValue(AddStepCommandProperty);
            set => SetValue(AddStepCommandProperty, value);
        }

        /// <summary>
        /// Runs with the current SelectedStep as its parameter from a tile's delete button, unless
        /// only one step exists.
        /// </summary>
        public static readonly DependencyProperty DeleteStepCommandProperty =
            DependencyProperty.Register(nameof(DeleteStepCommand), typeof(ICommand), typeof(ProgramDataStepPanel));

        public ICommand DeleteStepCommand
        {
            get => (ICommand)GetValue(DeleteStepCommandProperty);
            set => SetValue(DeleteStepCommandProperty, value);
        }
        /// <summary>
        /// 步骤更改命令
        /// </summary>
        public static readonly DependencyProperty SelectedIndexChangeProperty =
            DependencyProperty.Register(nameof(SelectedIndexChange), typeof(ICommand), typeof(ProgramDataStepPanel));
        /// <summary>
        /// 步骤更改命令
        /// </summary>
        public ICommand SelectedIndexChange
        {
            get { return (ICommand)GetValue(SelectedIndexChangeProperty); }
            set { SetValue(SelectedIndexChangeProperty, value); }
        }

        /// <summary>
        /// Runs with the clicked tile's step number while IsRunning is true and Is3D is false.
        /// </summary>
        public static readonly DependencyProperty RunningClickStepCommandProperty =
            DependencyProperty.Register(nameof(RunningClickStepCommand), typeof(ICommand), typeof(ProgramDataStepPanel));
        /// <summary>
        /// 选取步骤命令
        /// </summary>
        public ICommand RunningClickStepCommand
        {
            get => (ICommand)GetValue(RunningClickStepCommandProperty);
            set => SetValue(RunningClickStepCommandProperty, value);
        }

        /// <summary>
        /// The template StackPanel that holds the tiles; it must be present before the first
        /// render.
        /// </summary>
        private StackPanel _stepPanel;


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must supply a StackPanel named PanelSteps and a Border named
            // AddStepButton; if either is missing, the following lines throw.
            this._stepPanel = base.GetTemplateChild("PanelSteps") as StackPanel;
            var btnAdd = base.GetTemplateChild("AddStepButton") as Border;
            btnAdd!.MouseDown += this.AddBorder_MouseDown;

            // A lone selected tile 01 so the strip shows something before the first render, which
            // clears it.
            ProgramDataStep ps = new ProgramDataStep()
            {
                IsSelected = true,
                IsPrevious = false,
                IsFirstStep = true
            };
            ps.DeleteStepClick += this.Step_DeleteStepClick;
            ps.PreviewMouseDown += this.Step_PreviewMouseDown;
            ps.StepNumber = "01";
            ps.CanDeleteStep = this.CanAddStep;
            _stepPanel.Children.Add(ps);
        }

        /// <summary>
        /// PreviewMouseDown tunnels through a tile before its delete border receives MouseDown, so
        /// when not running, pressing a tile's delete button first makes that tile the
        /// SelectedStep, and the command below gets that tile's number.
        /// </summary>
        private void Step_DeleteStepClick(object sender, RoutedEventArgs e)
        {
            // The last remaining step cannot be deleted; the event is then left unhandled and
            // keeps bubbling.
            if (this.TotalSteps == 1)
            {
                return;
            }
            this.DeleteStepCommand?.Execute(SelectedStep);
            // Marks the event handled so it stops bubbling past the panel, then rebuilds at once
            // instead of waiting for the next render.
            e.Handled = true;
            UpdateStepStyle();
        }

        private void AddBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Visibility is refreshed before the limit check, so at 99 steps a press collapses the
            // button and does nothing else.
            this.AddStepVisibility = this.TotalSteps < 99 ? Visibility.Visible : Visibility.Collapsed;
            if (this.TotalSteps >= 99)
            {
                return;
            }
            this.AddStepCommand?.Execute(SelectedStep);
            UpdateStepStyle();
        }

        /// <summary>
        /// 步骤选择改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Step_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // While running, step clicks are reported rather than selected, and in 3D mode they
            // are dropped.
            if (this.IsRunning)
            {
                if (this.Is3D)
                {
                    return;
                }
                int n = Convert.ToInt32(((ProgramDataStep)sender).StepNumber);
                this.RunningClickStepCommand?.Execute(n);
            }
            else
            {

                var number = ((ProgramDataStep)sender).StepNumber;
                var n = Convert.ToInt32(number);
                // Clicking the step that is already selected returns early, so SelectedIndexChange
                // is not executed again for the same step.
                if (n == SelectedStep)
                {
                    return;
                }

                SelectedStep = n;
            }

        }

        /// <summary>
        /// Jumps to the first step of the clicked page, so PageIndex 3 selects step 21; unlike the
        /// step tiles, this does nothing while running.
        /// </summary>
        private void Step_PageChangeDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsRunning)
            {
                return;
            }
            var i = ((ProgramDataStep)sender).PageIndex;
            this.SelectedStep = (i - 1) * 10 + 1;
        }
        /// <summary>
        /// Rebuilds every tile. For example, TotalSteps 25 and SelectedStep 25 give count 4,
        /// pageCount 3, pageIndex 3, beforePageCount 2, afterPageCount 0 and i = 4 + 2 = 6, so the
        /// children become "..." (page 1), "..." (page 2), 21 to 25, and child 6 is step 25.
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
            //当前页
            int pageIndex = (this.SelectedStep - 1) / 10 + 1;
            //前需要显示的页面
            int beforePageCount = (this.SelectedStep - 1) / 10;
            //后需要显示的页面
            int afterPageCount = pageCount - beforePageCount - 1;

            //选中所在位置
            //从0开始算
            int i = (this.SelectedStep - 1) % 10 + beforePageCount;


            // Pages before the last always show ten tiles (count 9); the last page shows
            // (TotalSteps - 1) % 10 + 1 tiles.
            if (pageIndex != pageCount)
            {
                count = 9;
            }

            // Numbered tiles for the current page, each numbered beforePageCount * 10 + j + 1 and
            // shown with two digits.
            for (int j = 0; j <= count; j++)
            {
                ProgramDataStep ps = new ProgramDataStep()
                {
                    IsSelected = false,
                    IsPrevious = false,
                    StepNumber = (beforePageCount * 10 + j + 1).ToString("00")
                };
                ps.DeleteStepClick += this.Step_DeleteStepClick;
                ps.PreviewMouseDown += this.Step_PreviewMouseDown;
                ps.CanDeleteStep = this.CanAddStep;
                _stepPanel.Children.Add(ps);
            }

            //添加前页
            for (int j = 0; j < beforePageCount; j++)
            {
                // Inserted at index j so the earlier-page tiles appear in page order ahead of the
                // numbered tiles; page tiles get no delete handler.
                ProgramDataStep ps = new ProgramDataStep()
                {
                    IsSelected = false,
                    IsPrevious = true,
                    StepNumber = "...",
                };
                ps.PreviewMouseDown += this.Step_PageChangeDown;
                ps.PageIndex = j + 1;
                _stepPanel.Children.Insert(j, ps);
            }
            //添加后页
            for (int j = 0; j < afterPageCount; j++)
            {
                // Tiles for later pages are appended after the numbered tiles, and PageIndex
                // continues from the current page, so page 1 of 3 gives 2 and 3.
                ProgramDataStep ps = new ProgramDataStep()
                {
                    IsSelected = false,
                    IsPrevious = false,
                    StepNumber = "...",
                };
                ps.PreviewMouseDown += this.Step_PageChangeDown;
                ps.PageIndex = pageIndex + j + 1;
                _stepPanel.Children.Add(ps);
            }

            ((_stepPanel.Children[0] as ProgramDataStep).IsFirstStep) = true;

            // i skips the beforePageCount "..." tiles and then counts within the page; it is a
            // valid child index only when SelectedStep is at least 1.
            var selectedStep = (this._stepPanel.Children[i] as ProgramDataStep)!;
            selectedStep.IsSelected = true;
            selectedStep.IsPrevious = false;
            selectedStep.StepNumber = this.SelectedStep.ToString("00");
            selectedStep.CanDeleteStep = this.CanAddStep;
            // Z-order: the selected tile is on top at 25, earlier tiles rise 0, 1, ... toward it,
            // and later tiles fall away as 25 - j; earlier tiles are also flagged IsPrevious.
            Panel.SetZIndex(selectedStep, 25);
            for (int j = 0; j < i; j++)
            {
                var stp = (this._stepPanel.Children[j] as ProgramDataStep)!;
                Panel.SetZIndex(stp, j);
                stp!.IsSelected = false;
                stp.IsPrevious = true;
            }
            for (int j = i + 1; j < this._stepPanel.Children.Count; j++)
            {
                var stp = (this._stepPanel.Children[j] as ProgramDataStep)!;
                Panel.SetZIndex(stp, 25 - j);
                stp!.IsSelected = false;
                stp.IsPrevious = false;
            }

            // Keeps the add button hidden once 99 steps exist, matching the check in
            // AddBorder_MouseDown.
            this.AddStepVisibility = this.TotalSteps < 99 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Renders no drawing of its own; it rebuilds the tile children on every render pass.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            UpdateStepStyle();
        }
    }
}
