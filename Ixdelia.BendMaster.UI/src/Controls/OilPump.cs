/*
 * Pump control that runs ClickCommand in two ways, depending on OilPumpIsOpen. When it is true, a
 * mouse press runs the command at once. When it is false, a press only shows two template path
 * segments, and the command runs when the template storyboard completes while the pump still reads
 * closed. Releasing the button or leaving the control hides the segments again. The control reads
 * OilPumpIsOpen but never sets it itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class OilPump: Control
    {
        static OilPump()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OilPump), new FrameworkPropertyMetadata(typeof(OilPump)));
        }

        public static readonly DependencyProperty ClickCommandProperty =
            DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(OilPump), new PropertyMetadata(null));

        public ICommand ClickCommand
        {
            get => (ICommand)GetValue(ClickCommandProperty);
            set => SetValue(ClickCommandProperty, value);
        }

        //油泵开闭
        public static readonly DependencyProperty OilPumpIsOpenProperty =
            DependencyProperty.Register("OilPumpIsOpen", typeof(bool), typeof(OilPump), new PropertyMetadata(false));

        public bool OilPumpIsOpen
        {
            get => (bool)GetValue(OilPumpIsOpenProperty);
            set => SetValue(OilPumpIsOpenProperty, value);
        }

        public OilPump()
        {
            // Passing true registers for these mouse events even after a child element in the
            // template has marked them handled.
            this.AddHandler(Control.MouseDownEvent, new MouseButtonEventHandler(OilPump_PreviewMouseDown), true);
            this.AddHandler(Control.MouseUpEvent, new MouseButtonEventHandler(OilPump_PreviewMouseUp), true);
            this.AddHandler(Control.MouseLeaveEvent, new MouseEventHandler(OilPump_MouseLeaveEvent), true);

        }

        public override void OnApplyTemplate()
        {

            base.OnApplyTemplate();

            // These fields stay null until the template is applied, and the mouse handlers use
            // them directly.
            pathSegment1 = GetTemplateChild("pathSegment1") as Path; ;      
            pathSegment2 = GetTemplateChild("pathSegment2") as Path;

            var sb = GetTemplateChild("Part_StoryBoard") as Storyboard;
            // This storyboard's completion is the only place where the command runs for a closed
            // pump.
            sb.Completed += My_sb_Completed;
        }

        private void OilPump_MouseLeaveEvent(object sender, MouseEventArgs e)
        {
            pathSegment1.Visibility = Visibility.Collapsed;
            pathSegment2.Visibility = Visibility.Collapsed;
        }

        private void OilPump_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // 点击时的处理
            if(OilPumpIsOpen)
            {   // 如果油泵已经打开，则按下时直接关闭
                if (ClickCommand!=null)
                    ClickCommand.Execute(null);

            }
            else
            {
                pathSegment1.Visibility = Visibility.Visible;
                pathSegment2.Visibility = Visibility.Visible;
            }
        }
        public Path pathSegment1;
        public Path pathSegment2;

        private void My_sb_Completed(object sender, EventArgs e)
        {
            // 动画过程结束时，油泵未打开则执行打开
            if ( !OilPumpIsOpen )
            {
                if (ClickCommand != null)
                    ClickCommand.Execute(null);
            }
        }

        private void OilPump_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            pathSegment1.Visibility = Visibility.Collapsed;
            pathSegment2.Visibility = Visibility.Collapsed;
        }
    }
}
