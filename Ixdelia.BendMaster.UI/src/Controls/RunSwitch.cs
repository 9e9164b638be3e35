/*
 * Content control that executes ClickCommand with a null parameter on every mouse down, and stores
 * an IsRuning flag that nothing in this class reads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class RunSwitch : ContentControl
    {
        public static readonly DependencyProperty ClickCommandProperty =
            DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(RunSwitch), new PropertyMetadata(null));

        public static readonly DependencyProperty IsRuningProperty =
            DependencyProperty.Register("IsRuning", typeof(bool), typeof(RunSwitch), new PropertyMetadata(false));

        public RunSwitch()
        {
            // handledEventsToo is true, so the command still fires when content inside the control
            // marks MouseDown as handled.
            this.AddHandler(MouseDownEvent, new MouseButtonEventHandler(RunSwitch_MouseDown), true);
        }

        private void RunSwitch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // CanExecute is not consulted, and a null command means clicks do nothing.
            if (ClickCommand != null)
                ClickCommand.Execute(null);
        }

        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        public bool IsRuning
        {
            get { return (bool)GetValue(IsRuningProperty); }
            set { SetValue(IsRuningProperty, value); }
        }
    }
}
