/*
 * Implements a button that cycles through MulButtonState values on left click and shows a
 * different icon element for each state. A left press asks StateChangeCommand whether the current
 * state may change, advances State, then passes the new state to the command. Because State is
 * registered with AffectsRender, each change schedules a render, and OnRender swaps Content to the
 * icon for that state. Mouse capture is held from any press to its release.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class MulStateButton : ContentControl
    {
        public static readonly DependencyProperty NegitaveIconProperty =
            DependencyProperty.Register("NegitaveIcon", typeof(UIElement), typeof(MulStateButton), new PropertyMetadata(null));

        public static readonly DependencyProperty NormalIconProperty =
            DependencyProperty.Register("NormalIcon", typeof(UIElement), typeof(MulStateButton), new PropertyMetadata(null));

        public static readonly DependencyProperty PositiveIconProperty =
            DependencyProperty.Register("PositiveIcon", typeof(UIElement), typeof(MulStateButton), new PropertyMetadata(null));

        /// <summary>
        /// Starts at Normal. The AffectsRender option is what makes a State change reach OnRender
        /// and so update the icon that is shown.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(MulButtonState), typeof(MulStateButton),
                new FrameworkPropertyMetadata(MulButtonState.Normal, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StateChangeCommandProperty =
            DependencyProperty.Register("StateChangeCommand", typeof(ICommand), typeof(MulStateButton), new PropertyMetadata(null));

        public UIElement NegitaveIcon
        {
            get { return (UIElement)GetValue(NegitaveIconProperty); }
            set { SetValue(NegitaveIconProperty, value); }
        }

        public UIElement NormalIcon
        {
            get { return (UIElement)GetValue(NormalIconProperty); }
            set { SetValue(NormalIconProperty, value); }
        }

        public UIElement PositiveIcon
        {
            get { return (UIElement)GetValue(PositiveIconProperty); }
            set { SetValue(PositiveIconProperty, value); }
        }

        public MulButtonState State
        {
            get { return (MulButtonState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        /// <summary>
        /// Picks the content on every render: Normal shows NormalIcon, Positive shows PositiveIcon,
        /// and any other value falls back to NegitaveIcon. An icon left null leaves the control
        /// with no content.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            switch (State)
            {
                case MulButtonState.Normal:
                    Content = NormalIcon;
                    break;

                case MulButtonState.Positive:
                    Content = PositiveIcon;
                    break;

                default:
                    Content = NegitaveIcon;
                    break;
            }
        }

        /// <summary>
        /// 状态改变命令
        /// </summary>
        public ICommand StateChangeCommand
        {
            get { return (ICommand)GetValue(StateChangeCommandProperty); }
            set { SetValue(StateChangeCommandProperty, value); }
        }

        /// <summary>
        /// Capturing on press keeps later mouse events, including the release, routed to this
        /// control while the button is held, even if the pointer moves off it.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            this.CaptureMouse();
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            this.ReleaseMouseCapture();
        }

        /// <summary>
        /// CanExecute receives the state before the change, and Execute receives the state after
        /// it. When no command is bound or CanExecute returns false, State stays as it is.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (StateChangeCommand?.CanExecute(State) == true)
            {
                switch (State)
                {
                    // Positive goes back to Normal, which closes the cycle.
                    case MulButtonState.Positive:
                        State = MulButtonState.Normal;
                        break;

                    // Normal advances the underlying enum value by two and every other
                    // non-Positive state by one, so the order of the cycle depends on the numeric
                    // values MulButtonState assigns.
                    case MulButtonState.Normal:
                        State += 2;
                        break;

                    default:
                        State += 1;
                        break;
                }
                StateChangeCommand?.Execute(State);
            }
        }
    }
}
