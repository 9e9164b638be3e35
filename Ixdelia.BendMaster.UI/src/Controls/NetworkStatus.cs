/*
 * Declares a control that holds a network connection state as a bindable dependency property. The
 * class only stores the value.
 */
using Ixdelia.BendMaster.UI.Components;
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.BendMaster.UI.Controls
{
    /// <summary>
    /// 网络状态
    /// </summary>
    public class NetworkStatus : Control
    {
        /// <summary>
        /// Defaults to CableDisconnected until something sets or binds Status.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof(ConnectedStatus), typeof(NetworkStatus), new PropertyMetadata(ConnectedStatus.CableDisconnected));

        /// <summary>
        /// 连接状态
        /// </summary>
        public ConnectedStatus Status
        {
            get { return (ConnectedStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }
    }
}
