/*
 * Turns a toggle button into a press-and-hold control: pressing any mouse button runs RunCommand
 * and releasing it runs StopCommand, both with CommandParameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class AxisOperate: System.Windows.Controls.Primitives.ToggleButton
    {
        public static readonly DependencyProperty RunCommandProperty = DependencyProperty.Register
           (
            "RunCommand", typeof(ICommand), typeof(AxisOperate),
            new PropertyMetadata(null));
        public static readonly DependencyProperty StopCommandProperty = DependencyProperty.Register
           (
            "StopCommand", typeof(ICommand), typeof(AxisOperate),
            new PropertyMetadata(null));

        /// <summary>
        /// The command runs directly with no CanExecute check; nothing happens when RunCommand is
        /// null.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (RunCommand != null)
            {
                RunCommand.Execute(CommandParameter);
            }
        }

        /// <summary>
        /// StopCommand gets the same CommandParameter as RunCommand, so one parameter identifies
        /// both the start and the stop.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (StopCommand != null)
            {
                StopCommand.Execute(CommandParameter);
            }
        }

        public ICommand RunCommand
        {
            get { return (ICommand)GetValue(RunCommandProperty); }
            set { SetValue(RunCommandProperty, value); }
        }
        public ICommand StopCommand
        {
            get { return (ICommand)GetValue(StopCommandProperty); }
            set { SetValue(StopCommandProperty, value); }
        }
    }
}
