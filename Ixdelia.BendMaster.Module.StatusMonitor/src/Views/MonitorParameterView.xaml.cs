/*
 * Code-behind for the IO parameter dialog, so the user can move the hosting window by its border.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.StatusMonitor.Views;

/// <summary>
/// MonitorParameterView.xaml 的交互逻辑
/// </summary>
public partial class MonitorParameterView : UserControl
{
    public MonitorParameterView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Reacts only to the left button, which DragMove requires; when the control has no window,
    /// nothing happens.
    /// </summary>
    private void Border_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left)
        {
            Window.GetWindow(this)?.DragMove();
        }
    }
}
