/*
 * Provides a Button whose command fires on mouse release after a recorded press, instead of
 * through Button's own click handling. It also carries several display values for its template: an
 * icon text, a content text with a value, and a star visibility.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.UI.Controls
{
    //自定义按钮控件
    public class PngButton : Button
    {
        /// <summary>
        /// Set by a press on this control and read on release. It is cleared only after the command
        /// has run.
        /// </summary>
        private bool _isSelfMouseDown = false;

        /// <summary>
        /// The override does not call base, so the inherited mouse-down handling is not run from
        /// here; it only records the press.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            _isSelfMouseDown = true;
        }

        /// <summary>
        /// Runs Command when a press has been recorded, a command is bound and CanExecute returns
        /// true. Both calls receive the inherited CommandParameter.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (Command != null && Command.CanExecute(CommandParameter) && _isSelfMouseDown)
            {
                Command.Execute(CommandParameter);
                _isSelfMouseDown = false;
            }
        }

        /// <summary>
        /// 命令参数
        /// </summary>
        public static readonly DependencyProperty ClickCommandParameterProperty =
          DependencyProperty.Register("ClickCommandParameter", typeof(object), typeof(PngButton), new PropertyMetadata(null));

        /// <summary>
        /// //图标
        /// </summary>
        public static readonly DependencyProperty IconTextProperty =
            DependencyProperty.Register("IconText", typeof(string), typeof(PngButton), new PropertyMetadata(null));

        /// <summary>
        /// //显示内容
        /// </summary>
        public static readonly DependencyProperty DisplayContentProperty =
            DependencyProperty.Register("DisplayContent", typeof(string), typeof(PngButton), new PropertyMetadata(null));

        /// <summary>
        /// //显示内容参数
        /// </summary>
        public static readonly DependencyProperty DisplayValueProperty =
            DependencyProperty.Register("DisplayValue", typeof(object), typeof(PngButton), new PropertyMetadata(null));

        /// <summary>
        /// 设置为程序参数时，*可见
        /// </summary>
        public static readonly DependencyProperty StarVisibilityProperty =
            DependencyProperty.Register("StarVisibility", typeof(Visibility), typeof(PngButton), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// 命令参数
        /// </summary> 
        public object ClickCommandParameter
        {
            get { return GetValue(ClickCommandParameterProperty); }
            set { SetValue(ClickCommandParameterProperty, value); }
        }

        /// <summary>
        /// 图标
        /// </summary> 
        public string IconText
        {
            get { return (string)GetValue(IconTextProperty); }
            set { SetValue(IconTextProperty, value); }
        }

        public string DisplayContent
        {
            get { return (string)GetValue(DisplayContentProperty); }
            set { SetValue(DisplayContentProperty, value); }
        }

        /// <summary>
        /// Typed as object, so any value can be bound; the class does no conversion of it.
        /// </summary>
        public object DisplayValue
        {
            get { return GetValue(DisplayValueProperty); }
            set { SetValue(DisplayValueProperty, value); }
        }

        /// <summary>
        /// 设置为程序参数时，*可见
        /// </summary> 
        public Visibility StarVisibility
        {
            // Collapsed by default, so the star stays hidden unless this is set.
            get { return (Visibility)GetValue(StarVisibilityProperty); }
            set { SetValue(StarVisibilityProperty, value); }
        }
    }
}
