/*
 * Code-behind for the main window; it only loads its XAML-defined content.
 */
using System.Windows;

namespace BendMaster.Views
{
    /// <summary>
    /// Shell.xaml 的交互逻辑
    /// </summary>
    public partial class Shell : Window
    {
        public Shell()
        {
            InitializeComponent();
        }
    }
}
