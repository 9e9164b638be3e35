/*
 * Code-behind of the NavigationView user control; its constructor only loads the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Ixdelia.BendMaster.Module.Navigation.Views
{
    /// <summary>
    /// NavigationView.xaml 的交互逻辑
    /// </summary>
    public partial class NavigationView : UserControl
    {
        public NavigationView()
        {
            InitializeComponent();
        }
    }
}
