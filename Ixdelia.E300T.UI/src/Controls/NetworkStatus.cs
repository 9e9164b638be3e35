/*
 * A display-only control with a single ConnectedStatus value for its default style to render. The
 * value starts as CableDisconnected until it is set or bound, and the control has no input
 * handling.
 */
using System.Windows;
using System.Windows.Controls;
using Ixdelia.E300T.UI.Components;

namespace Ixdelia.E300T.UI.Controls;

/// <summary>
/// 网络状态ui
/// </summary>
public class NetworkStatus : Control
{
    static NetworkStatus()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(NetworkStatus), new FrameworkPropertyMetadata(typeof(NetworkStatus)));
    }

    public static readonly DependencyProperty StatusProperty =
        DependencyProperty.Register(nameof(Status), typeof(ConnectedStatus), typeof(NetworkStatus), new PropertyMetadata(ConnectedStatus.CableDisconnected));
    /// <summary>
    /// 状态属性
    /// </summary>
    public ConnectedStatus Status
    {
        get => (ConnectedStatus)GetValue(StatusProperty);
        set => SetValue(StatusProperty, value);
    }
}
