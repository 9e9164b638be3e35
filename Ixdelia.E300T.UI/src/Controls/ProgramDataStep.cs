/*
 * A single tile in the editable step strip: it carries its step number and its selected, previous,
 * first and deletable flags for the template to show. It turns a mouse press on the template's
 * DeleteButton border into a bubbling DeleteStepClick routed event whose source is the tile.
 * ProgramDataStepPanel creates these tiles, subscribes to DeleteStepClick and sets PageIndex on
 * the "..." page tiles.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.E300T.UI.Controls
{
    public class ProgramDataStep : Control
    {
        static ProgramDataStep()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgramDataStep), new FrameworkPropertyMetadata(typeof(ProgramDataStep)));
        }

        /// <summary>
        /// A plain CLR property, not a dependency property; only the "..." page tiles set it, to
        /// the 1-based page they jump to.
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// Holds digits such as "07" on step tiles and "..." on page tiles; the panel parses it as
        /// an integer only on step tiles.
        /// </summary>
        public static readonly DependencyProperty StepNumberProperty =
            DependencyProperty.Register(nameof(StepNumber), typeof(string), typeof(ProgramDataStep), new PropertyMetadata("00"));
        /// <summary>
        /// 步骤编号
        /// </summary>
        public string StepNumber
        {
            get => (string)GetValue(StepNumberProperty);
            set => SetValue(StepNumberProperty, value);
        }

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(ProgramDataStep), new PropertyMetadata(false));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public static readonly DependencyProperty IsPreviousProperty =
            DependencyProperty.Register(nameof(IsPrevious), typeof(bool), typeof(ProgramDataStep), new PropertyMetadata(false));
        /// <summary>
        /// 前步骤状态
        /// </summary>
        public bool IsPrevious
        {
            get => (bool)GetValue(IsPreviousProperty);
            set => SetValue(IsPreviousProperty, value);
        }

        public static readonly DependencyProperty IsFirstStepProperty =
            DependencyProperty.Register(nameof(IsFirstStep), typeof(bool), typeof(ProgramDataStep), new PropertyMetadata(false));
        public bool IsFirstStep
        {
            get => (bool)GetValue(IsFirstStepProperty);
            set => SetValue(IsFirstStepProperty, value);
        }

        /// <summary>
        /// Defaults to true; the panel copies its CanAddStep into this on each numbered tile.
        /// </summary>
        public static readonly DependencyProperty CanDeleteStepProperty =
            DependencyProperty.Register(nameof(CanDeleteStep), typeof(bool), typeof(ProgramDataStep), new PropertyMetadata(true));
        public bool CanDeleteStep
        {
            get => (bool)GetValue(CanDeleteStepProperty);
            set => SetValue(CanDeleteStepProperty, value);
        }



        

        /// <summary>
        /// Requires a Border named DeleteButton in the template; if there is none, the subscription
        /// throws.
        /// </summary>
        public override void OnApplyTemplate()
        {
            var deleteBorder = base.GetTemplateChild("DeleteButton") as Border;
            deleteBorder!.MouseDown += this.DeleteBorder_MouseDown;
        }
        /// <summary>
        /// 程序步骤关闭按钮
        /// </summary>
        public static readonly RoutedEvent DeleteStepClickEvent =
            EventManager.RegisterRoutedEvent("DeleteStepClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ProgramDataStep));

        /// <summary>
        /// Bubbles, so a handler on the tile or on any ancestor receives it; the panel attaches
        /// directly to each tile.
        /// </summary>
        public event RoutedEventHandler DeleteStepClick
        {
            add { this.AddHandler(DeleteStepClickEvent, value); }
            remove { this.RemoveHandler(DeleteStepClickEvent, value); }
        }

        /// <summary>
        /// The border's MouseDown comes after the tunneling PreviewMouseDown has already passed
        /// through this tile.
        /// </summary>
        private void DeleteBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            RoutedEventArgs args = new RoutedEventArgs(DeleteStepClickEvent, this);
            RaiseEvent(args);
        }

    }
}
