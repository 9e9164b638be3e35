/*
 * Code-behind of StatusMonitorView; it only loads its XAML content.
 */
using System.Windows.Controls;

namespace Ixdelia.BendMaster.Module.StatusMonitor.Views;

public partial class StatusMonitorView : UserControl
{
    public StatusMonitorView()
    {
        InitializeComponent();
    }
}
