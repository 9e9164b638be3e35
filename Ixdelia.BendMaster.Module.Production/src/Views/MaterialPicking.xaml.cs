/*
 * Loads the material picking markup and lets a border drag the hosting window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.Production.Views
{
    /// <summary>
    /// MaterialPicking.xaml 的交互逻辑
    /// </summary>
    public partial class MaterialPicking : UserControl
    {

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The left-button check is needed because DragMove throws otherwise; a missing window
            // is skipped.
            if (e.ChangedButton == MouseButton.Left)
                Window.GetWindow(this)?.DragMove();
        }

        public MaterialPicking()
        {
            this.InitializeComponent();
        }

    }
}
