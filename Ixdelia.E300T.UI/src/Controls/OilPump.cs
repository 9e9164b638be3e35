/*
 * A pump control that runs a bound command either at once or after an animation, depending on
 * whether it is open. Its constructor hooks mouse down, up and leave with handledEventsToo set to
 * true, so the handlers run even when template parts mark those events handled. The handlers use
 * the two path parts that OnApplyTemplate fetches, so the template must be applied before mouse
 * input arrives.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Ixdelia.E300T.UI.Controls;

public class OilPump : Control
{
    static OilPump()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(OilPump), new FrameworkPropertyMetadata(typeof(OilPump)));
    }

    /// <summary>
    /// Template parts named pathSegment1 and pathSegment2. They are shown while a closed pump is
    /// pressed, and hidden on release or when the pointer leaves.
    /// </summary>
    public Path pathSegment1;
    public Path pathSegment2;

    public OilPump()
    {
        this.AddHandler(MouseDownEvent, new MouseButtonEventHandler(OilPump_PreviewMouseDown), true);
        this.AddHandler(MouseUpEvent, new MouseButtonEventHandler(OilPump_PreviewMouseUp), true);
        this.AddHandler(MouseLeaveEvent, new MouseEventHandler(OilPump_MouseLeaveEvent), true);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        pathSegment1 = GetTemplateChild(nameof(pathSegment1)) as Path;
        pathSegment2 = GetTemplateChild(nameof(pathSegment2)) as Path;

        // The Completed handler is attached each time the template is applied.
        Storyboard sb = GetTemplateChild("Part_StoryBoard") as Storyboard;
        sb.Completed += My_sb_Completed;
    }

    private void OilPump_MouseLeaveEvent(object sender, MouseEventArgs e)
    {
        pathSegment1.Visibility = Visibility.Hidden;
        pathSegment2.Visibility = Visibility.Hidden;
    }

    private void OilPump_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        // When the pump is open, the command runs straight away. When it is closed, only the path
        // parts are revealed, and the command waits for the storyboard to complete.
        if (OilPumpIsOpen)
        {
            ClickCommand?.Execute(null);
        }
        else
        {
            pathSegment1.Visibility = Visibility.Visible;
            pathSegment2.Visibility = Visibility.Visible;
        }
    }

    private void My_sb_Completed(object sender, EventArgs e)
    {
        // Checked again at completion, so if the pump has become open in the meantime, the command
        // is not run here.
        if (OilPumpIsOpen == false)
        {
            ClickCommand?.Execute(null);
        }
    }

    private void OilPump_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        pathSegment1.Visibility = Visibility.Hidden;
        pathSegment2.Visibility = Visibility.Hidden;
    }

    #region ClickCommandProperty
    public static readonly DependencyProperty ClickCommandProperty =
        DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(OilPump), new PropertyMetadata(null));

    public ICommand ClickCommand
    {
        get { return (ICommand)GetValue(ClickCommandProperty); }
        set { SetValue(ClickCommandProperty, value); }
    }
    #endregion

    /// <summary>
    /// 是否打开状态
    /// </summary>
    public bool OilPumpIsOpen
    {
        get { return (bool)GetValue(OilPumpIsOpenProperty); }
        set { SetValue(OilPumpIsOpenProperty, value); }
    }
    public static readonly DependencyProperty OilPumpIsOpenProperty =
        DependencyProperty.Register(nameof(OilPumpIsOpen), typeof(bool), typeof(OilPump), new PropertyMetadata(false));

}
