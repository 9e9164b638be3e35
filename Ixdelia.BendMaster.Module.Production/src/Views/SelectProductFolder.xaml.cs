/*
 * Loads the folder selection markup and stops touch overscroll feedback from moving the window.
 */
using Prism.Services.Dialogs;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.Production.Views
{
    /// <summary>
    /// SelectProductFolder.xaml 的交互逻辑
    /// </summary>
    public partial class SelectProductFolder : UserControl
    {

        public SelectProductFolder()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Once this is handled, panning past the scroll end no longer shifts the window.
        /// </summary>
        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
