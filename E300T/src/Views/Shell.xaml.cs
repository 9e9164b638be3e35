/*
 * Main window that App.CreateShell resolves; its code only loads its XAML.
 */
using System.Windows;

namespace E300T.Views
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
