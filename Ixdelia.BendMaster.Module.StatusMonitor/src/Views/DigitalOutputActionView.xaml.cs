/*
 * Code-behind for a dialog view whose border works as a drag handle for its window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.StatusMonitor.Views;

/// <summary>
/// DigitalOutputActionView.xaml 的交互逻辑
/// </summary>
public partial class DigitalOutputActionView : UserControl
{
    public DigitalOutputActionView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// DragMove works only while the left button is down, hence the check; ?. skips the call when
    /// no window hosts the control.
    /// </summary>
    private void Border_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left)
        {
            Window.GetWindow(this)?.DragMove();
        }
    }
}
