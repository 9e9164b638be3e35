/*
 * Code-behind that does nothing except load its XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace Ixdelia.E300T.Infrastructure.Views
{
    public partial class SelfMessageBox : UserControl
    {
        public SelfMessageBox()
        {
            InitializeComponent();
        }
    }
}
