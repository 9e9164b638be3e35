/*
 * Hosts the main production screen and a robot station scene drawn into the station control's
 * window handle. The constructor initializes the scene, schedules resizes that follow the control,
 * then loads the station and gripper and connects to the robot. The two pagination handlers
 * forward page numbers to the view model.
 */
using Ixdelia.BendMaster.Infrastructure.StaticMethods;
using Ixdelia.BendMaster.Module.Production.ViewModels;
using Panuon.WPF;
using Prism.Services.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.BendMaster.Module.Production.Views
{
    /// <summary>
    /// ProductionView.xaml 的交互逻辑
    /// </summary>
    public partial class ProductionView : UserControl
    {
        private ProductionViewModel ViewModel => this.DataContext as ProductionViewModel;

        public ProductionView()
        {
            InitializeComponent();

            // The return value is only written to the console.
            Console.WriteLine(StationLibrary.InitialStationScene(station.Handle));

            // 调整大小和监听尺寸变化在UI线程中进行
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Queued at Loaded priority so it runs after the constructor returns.
                StationLibrary.ResizeStationScene(station.Width,station.Height);
            }), System.Windows.Threading.DispatcherPriority.Loaded);

            station.SizeChanged += (s, e) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    StationLibrary.ResizeStationScene(station.Width, station.Height);
                }));
            };

            Console.WriteLine(StationLibrary.LoadStation("lanweiER80station"));
            StationLibrary.LoadRobotGripper("New_Gripper2");
            StationLibrary.OpenJPosValueScene(0);
            // DataContext must already be a ProductionViewModel here; otherwise ViewModel is null.
            StationLibrary.ConnectToRobot(8000, ViewModel._robotManager.Robot.IPAddress);
        }

        private void Pagination_CurrentPageChanged(object sender, SelectedValueChangedRoutedEventArgs<int> e)
        {
            ViewModel?.HandlePageChange(e.NewValue);
        }
        private void Pagination_CurrentPageChanged2(object sender, SelectedValueChangedRoutedEventArgs<int> e)
        {
            ViewModel?.HandleRobotPageChange(e.NewValue);
        }
    }
}
