/*
 * Code-behind of the RegisterLicenseInputView user control; its constructor only loads the
 * XAML-defined content.
 */
using System.Windows.Controls;

namespace Ixdelia.BendMaster.Module.Navigation.Views
{
    /// <summary>
    /// RegisterLicenseInputView.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterLicenseInputView : UserControl
    {
        public RegisterLicenseInputView()
        {
            InitializeComponent();
        }
    }
}
