/*
 * A content control that cycles through three icon states on a left press and reports each new
 * state to a command. State is registered as affecting render, so a change leads to OnRender,
 * which sets Content to the icon for the current state. The left-press handler checks the command
 * with the old state, advances State, and then executes the command with the new state. Mouse
 * capture is taken on any press and dropped on release.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixdelia.E300T.UI.Controls;

public class MulStateButton : ContentControl
{
    static MulStateButton()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(MulStateButton), new FrameworkPropertyMetadata(typeof(MulStateButton)));
    }

    #region DependencyProperty

    public static readonly DependencyProperty NegitaveIconProperty =
        DependencyProperty.Register(nameof(NegitaveIcon), typeof(UIElement), typeof(MulStateButton), new PropertyMetadata(null));
    public static readonly DependencyProperty NormalIconProperty =
        DependencyProperty.Register(nameof(NormalIcon), typeof(UIElement), typeof(MulStateButton), new PropertyMetadata(null));
    public static readonly DependencyProperty PositiveIconProperty =
        DependencyProperty.Register(nameof(PositiveIcon), typeof(UIElement), typeof(MulStateButton), new PropertyMetadata(null));
    /// <summary>
    /// Starts at Normal, so NormalIcon is shown first. AffectsRender is what ties a State change to
    /// the icon swap in OnRender.
    /// </summary>
    public static readonly DependencyProperty StateProperty =
        DependencyProperty.Register(nameof(State), typeof(MulButtonState), typeof(MulStateButton), new FrameworkPropertyMetadata(MulButtonState.Normal, FrameworkPropertyMetadataOptions.AffectsRender));

    #endregion

    #region Property

    #region Three state icon
    /// <summary>
    /// 负定图标
    /// </summary>
    public UIElement NegitaveIcon
    {
        get => (UIElement)GetValue(NegitaveIconProperty);
        set => SetValue(NegitaveIconProperty, value);
    }
    /// <summary>
    /// 无|默认图标
    /// </summary>
    public UIElement NormalIcon
    {
        get => (UIElement)GetValue(NormalIconProperty);
        set => SetValue(NormalIconProperty, value);
    }
    /// <summary>
    /// 正定图标
    /// </summary>
    public UIElement PositiveIcon
    {
        get => (UIElement)GetValue(PositiveIconProperty);
        set => SetValue(PositiveIconProperty, value);
    }
    #endregion
    /// <summary>
    /// 当前状态
    /// </summary>
    public MulButtonState State
    {
        get => (MulButtonState)GetValue(StateProperty);
        set => SetValue(StateProperty, value);
    }
    #endregion

    protected override void OnRender(DrawingContext drawingContext)
    {
        base.OnRender(drawingContext);

        // 判断状态并更新内容
        if (State == MulButtonState.Normal)
        {
            Content = NormalIcon;
        }
        else if (State == MulButtonState.Positive)
        {
            Content = PositiveIcon;
        }
        else
        {
            // Any state other than Normal and Positive falls through to here and shows
            // NegitaveIcon.
            Content = NegitaveIcon;
        }
    }

    /// <summary>
    /// 状态改变后切换该命令
    /// </summary>
    public ICommand StateChangeCommand
    {
        get => (ICommand)GetValue(StateChangeCommandProperty);
        set => SetValue(StateChangeCommandProperty, value);
    }
    public static readonly DependencyProperty StateChangeCommandProperty =
        DependencyProperty.Register(nameof(StateChangeCommand), typeof(ICommand), typeof(MulStateButton), new PropertyMetadata(null));

    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        base.OnMouseDown(e);
        // Capture keeps the following mouse-up routed to this control even if the pointer has
        // moved off it, so OnMouseUp can release the capture.
        CaptureMouse();
    }

    protected override void OnMouseUp(MouseButtonEventArgs e)
    {
        base.OnMouseUp(e);
        ReleaseMouseCapture();
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        base.OnMouseLeftButtonDown(e);
        // CanExecute receives the state before the change. Positive goes back to Normal. Normal
        // raises the underlying enum value by two, and any other state raises it by one. Execute
        // then receives the updated State.
        if (StateChangeCommand?.CanExecute(State) == true)
        {
            if (State == MulButtonState.Positive)
            {
                State = MulButtonState.Normal;
            }
            else if (State == MulButtonState.Normal)
            {
                State += 2;
            }
            else
            {
                State += 1;
            }
            StateChangeCommand?.Execute(State);
        }
    }
}
