/*
 * Defines a menu entry control that runs a bound command when it is pressed. ClickCommand,
 * Selected, Icon and Text are dependency properties, so they can be bound and styled. Only
 * ClickCommand is acted on in code, from the mouse-down override. The other three are held only as
 * values for bindings and styles.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class MainMenu : Control
    {
        /// <summary>
        /// 响应命令
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty =
            DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(MainMenu), new PropertyMetadata(null));

        /// <summary>
        /// 选择
        /// </summary>
        public static readonly DependencyProperty SelectedProperty =
            DependencyProperty.Register("Selected", typeof(bool), typeof(MainMenu), new PropertyMetadata(false));

        /// <summary>
        /// 图标
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(string), typeof(MainMenu), new PropertyMetadata(""));

        /// <summary>
        /// 按钮文本
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(MainMenu), new PropertyMetadata(""));

        /// <summary>
        /// 构造函数
        /// </summary>
        public MainMenu()
        {
        }

        /// <summary>
        /// Any mouse button press triggers the command, after the base handling has run. The
        /// command gets a null parameter and is skipped when none is bound or CanExecute(null)
        /// returns false.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (ClickCommand != null && ClickCommand.CanExecute(null))
            {
                ClickCommand.Execute(null);
            }
        }

        /// <summary>
        /// Uses the same null and CanExecute(null) check as OnMouseDown, with the signature of a
        /// MouseDown event handler.
        /// </summary>
        private void Click_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ClickCommand != null && ClickCommand.CanExecute(null))
            {
                ClickCommand.Execute(null);
            }
        }

        /// <summary>
        /// 响应命令
        /// </summary> 
        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        /// <summary>
        /// 是否选择
        /// </summary> 
        public bool Selected
        {
            // Defaults to false, and nothing in this class changes it, so the owner of the menu
            // sets it.
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        /// <summary>
        /// 图标
        /// </summary> 
        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
