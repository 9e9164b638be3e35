/*
 * Code-behind whose only work is loading the XAML layout.
 */
using System.Windows.Controls;

namespace Ixdelia.E300T.Infrastructure.Views
{
    public partial class MessagePopup : UserControl
    {
        public MessagePopup()
        {
            InitializeComponent();
        }
    }
}
