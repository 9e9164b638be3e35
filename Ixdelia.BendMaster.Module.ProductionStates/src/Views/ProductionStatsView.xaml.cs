/*
 * Code-behind of ProductionStatsView; the constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace Ixdelia.BendMaster.Module.ProductionStates.Views
{
    public partial class ProductionStatsView : UserControl
    {
        public ProductionStatsView()
        {
            InitializeComponent();
        }
    }
}
