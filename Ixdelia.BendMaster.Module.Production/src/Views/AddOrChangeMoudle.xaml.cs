/*
 * Code-behind that loads the dialog markup and stops touch overscroll feedback.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.Production.Views
{
    /// <summary>
    /// AddOrChangeMoudle.xaml 的交互逻辑
    /// </summary>
    public partial class AddOrChangeMoudle : UserControl
    {
        public AddOrChangeMoudle()
        {
            InitializeComponent();
        }

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled keeps the window from being pushed when touch panning
            // reaches the scroll end.
            e.Handled = true;
        }
    }
}
