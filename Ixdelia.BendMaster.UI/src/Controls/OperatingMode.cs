/*
 * Extends Button with its own ClickCommand, which runs on any mouse button press, and with an
 * integer Mode value for bindings and styles.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class OperatingMode : Button
    {
        /// <summary>
        /// Runs after base.OnMouseDown with a null parameter. This is separate from the inherited
        /// Command property, which Button runs through its own click logic.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // CanExecute is consulted, so the command runs only when it reports that it
            // can.
            if (ClickCommand != null && ClickCommand.CanExecute(null))
            {
                ClickCommand.Execute(null);
            }
        }

        /// <summary>
        /// 响应命令
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty =
            DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(OperatingMode), new PropertyMetadata(null));

        /// <summary>
        /// 响应命令
        /// </summary> 
        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        /// <summary>
        /// 模式
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
           DependencyProperty.Register("Mode", typeof(int), typeof(OperatingMode), new PropertyMetadata(0));

        /// <summary>
        /// 模式
        /// </summary>
        public int Mode
        {
            // Defaults to 0. Nothing in this class reads it, so its meaning comes from the
            // bindings and styles that use it.
            get { return (int)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }
    }
}
