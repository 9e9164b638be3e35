/*
 * Code-behind for the alarm popup view; it builds the XAML content and handles one touch event.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.Navigation.Views
{
    /// <summary>
    /// AlarmPopup.xaml 的交互逻辑
    /// </summary>
    public partial class AlarmPopup : UserControl
    {
        public AlarmPopup()
        {
            InitializeComponent();
        }

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the boundary feedback handled stops WPF from shifting the whole window when
            // touch scrolling reaches an edge.
            e.Handled = true;
        }
    }
}
