/*
 * A button whose press runs a bound command. IsOpened is only stored, as a value for its default
 * style to show. Any mouse button triggers the command, and no CanExecute check is made first.
 */
using Ixdelia.E300T.UI.Components;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.E300T.UI.Controls
{
    /// <summary>
    /// Light switch
    /// </summary>
    public class LightSwitch : Button
    {
        static LightSwitch()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LightSwitch), new FrameworkPropertyMetadata(typeof(LightSwitch)));
        }

        /// <summary>
        /// Defaults to null, so a press does nothing until a command is bound.
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty =
          DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(LightSwitch), new PropertyMetadata(null));
        public static readonly DependencyProperty IsOpenedProperty =
            DependencyProperty.Register("IsOpened", typeof(bool), typeof(LightSwitch), new PropertyMetadata(false));

        /// <summary>
        /// 点击事件
        /// </summary>
        public ICommand? ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }
        /// <summary>
        /// 夹具是否打开
        /// </summary>
        public bool IsOpened
        {
            get { return (bool)GetValue(IsOpenedProperty); }
            set { SetValue(IsOpenedProperty, value); }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Runs after the base handling and passes null as the parameter. CanExecute is never
            // consulted, so the command itself must decide whether it can run.
            ClickCommand?.Execute(null);
        }
    }
}
