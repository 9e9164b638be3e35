/*
 * A button that forwards mouse presses to a bound command and carries an integer Mode for its
 * style to read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.E300T.UI.Controls
{
    public class OperatingMode : Button
    {
        static OperatingMode()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OperatingMode), new FrameworkPropertyMetadata(typeof(OperatingMode)));
        }

        /// <summary>
        /// Null by default. The null check below makes an unbound button ignore presses.
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty =
         DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(OperatingMode), new PropertyMetadata(null));

        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }
        /// <summary>
        /// A plain integer that defaults to 0. No range is enforced, so any int can be set.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(int), typeof(OperatingMode), new PropertyMetadata(0));
        public int Mode
        {
            get { return (int)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Fires on a press of any mouse button when CanExecute allows it. Mode is only
            // stored and is not passed to the command.
            if (ClickCommand != null && ClickCommand.CanExecute(null))
                ClickCommand.Execute(null);
        }
    }
}
