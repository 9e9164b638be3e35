/*
 * Code-behind of SystemSettingsView; the constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace Ixdelia.BendMaster.Module.SystemSettings.Views
{
    public partial class SystemSettingsView : UserControl
    {
        public SystemSettingsView()
        {
            InitializeComponent();
        }
    }
}
