/*
 * Code-behind of the FileRepeatAware user control; its constructor only loads the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Ixdelia.BendMaster.Infrastructure.Views
{
    /// <summary>
    /// FileRepeatAware.xaml 的交互逻辑
    /// </summary>
    public partial class FileRepeatAware : UserControl
    {
        public FileRepeatAware()
        {
            InitializeComponent();
        }
    }
}
