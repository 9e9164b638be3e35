/*
 * Code-behind for the message box view that only loads its XAML and holds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.BendMaster.Infrastructure.Views
{
    /// <summary>
    /// SelfMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class SelfMessageBox : UserControl
    {
        public SelfMessageBox()
        {
            InitializeComponent();
        }
    }
}
