/*
 * Loads the dialog markup and lets a border drag the hosting window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prism.Services.Dialogs;

namespace Ixdelia.BendMaster.Module.Production.Views
{
    /// <summary>
    /// AddProduct.xaml 的交互逻辑
    /// </summary>
    public partial class AddProduct : UserControl
    {
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, and GetWindow yields null when no
            // window hosts the view.
            if (e.ChangedButton == MouseButton.Left)
                Window.GetWindow(this)?.DragMove();
        }

        public AddProduct()
        {
            InitializeComponent();
        }
    }
}
