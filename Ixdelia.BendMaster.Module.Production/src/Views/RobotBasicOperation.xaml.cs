/*
 * Loads the robot operation markup and lets a border drag the hosting window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.Production.Views
{
    /// <summary>
    /// RobotBasicOperation.xaml 的交互逻辑
    /// </summary>
    public partial class RobotBasicOperation : UserControl
    {
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The left-button check is needed because DragMove throws otherwise; a missing window
            // is skipped.
            if (e.ChangedButton == MouseButton.Left)
                Window.GetWindow(this)?.DragMove();
        }

        public RobotBasicOperation()
        {
            InitializeComponent();
        }
    }
}
