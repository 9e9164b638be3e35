/*
 * Group box with a header icon, an indicator light and a "more" button, all exposed as bindable
 * properties. Only the more button is handled in code: OnApplyTemplate wires PART_MoreButton's
 * click to MoreCommand. HeaderIcon, ShowLight and ShowMoreButton are stored but never read by this
 * class. The two visibility properties default to Visible, and IsMoreEnable defaults to true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class PropertyGroupBox : GroupBox
    {
        static PropertyGroupBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyGroupBox), new FrameworkPropertyMetadata(typeof(PropertyGroupBox)));
        }

        public PropertyGroupBox()
        {
        }
        public static readonly DependencyProperty MoreCommandProperty =
           DependencyProperty.Register("MoreCommand", typeof(ICommand), typeof(PropertyGroupBox), new PropertyMetadata(null));

        public ICommand MoreCommand
        {
            get => (ICommand)GetValue(MoreCommandProperty);
            set => SetValue(MoreCommandProperty, value);
        }

        public static readonly DependencyProperty HeaderIconProperty =
            DependencyProperty.Register("HeaderIcon", typeof(string), typeof(PropertyGroupBox), new PropertyMetadata(""));

        public string HeaderIcon
        {
            get => (string)GetValue(HeaderIconProperty);
            set => SetValue(HeaderIconProperty, value);
        }

        // 指示灯的可见性（Visible/Collapsed）
        public static readonly DependencyProperty ShowLightProperty =
            DependencyProperty.Register(
                "ShowLight",
                typeof(Visibility),
                typeof(PropertyGroupBox),
                new PropertyMetadata(Visibility.Visible));

        public Visibility ShowLight
        {
            get => (Visibility)GetValue(ShowLightProperty);
            set => SetValue(ShowLightProperty, value);
        }

        // 更多按钮的可见性（Visible/Collapsed）
        public static readonly DependencyProperty ShowMoreButtonProperty =
            DependencyProperty.Register(
                "ShowMoreButton",
                typeof(Visibility),
                typeof(PropertyGroupBox),
                new PropertyMetadata(Visibility.Visible));

        public Visibility ShowMoreButton
        {
            get => (Visibility)GetValue(ShowMoreButtonProperty);
            set => SetValue(ShowMoreButtonProperty, value);
        }
        
        // 更多按钮是否可用
        public static readonly DependencyProperty IsMoreEnableProperty =
            DependencyProperty.Register(
                "IsMoreEnable",
                typeof(bool),
                typeof(PropertyGroupBox),
                new PropertyMetadata(true));

        /// <summary>
        /// Read only in MoreButton_Click, where it is handed to CanExecute.
        /// </summary>
        public bool IsMoreEnable
        {
            get => (bool)GetValue(IsMoreEnableProperty);
            set => SetValue(IsMoreEnableProperty, value);
        }

        public override void OnApplyTemplate()
        {
            // 获取模板中的按钮并绑定事件
            if (GetTemplateChild("PART_MoreButton") is Button moreButton)
            {
                moreButton.Click += MoreButton_Click;
            }
        }

        private void MoreButton_Click(object sender, RoutedEventArgs e)
        {
            // IsMoreEnable is passed, boxed, only to CanExecute, while Execute gets null. A
            // command that ignores its CanExecute parameter therefore runs even when IsMoreEnable
            // is false, and one that reads the parameter can refuse. For example, with
            // IsMoreEnable false, the command decides from CanExecute(false).
            if (MoreCommand != null && MoreCommand.CanExecute(IsMoreEnable))
            {
                MoreCommand.Execute(null);
            }
        }



    }
}
