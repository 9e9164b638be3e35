/*
 * Code-behind of the MessagePopup user control; its constructor only loads the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Ixdelia.BendMaster.Infrastructure.Views
{
    /// <summary>
    /// MessagePopup.xaml 的交互逻辑
    /// </summary>
    public partial class MessagePopup : UserControl
    {
        public MessagePopup()
        {
            InitializeComponent();
        }
    }
}
