/*
 * Backs a Prism dialog for jogging a robot by hand and sending it home, while a background loop
 * mirrors the robot's positions into bindable properties. The constructor loads the app settings
 * once, wires the button commands and starts the poll on the thread pool. Every 300 ms the poll
 * reads the manager's Cartesian and joint arrays and writes them into the world or tool group,
 * depending on CoordinateSystem. Jog buttons switch the robot's coordinate frame to match the
 * pressed axis label and send a move with a true flag on press. On release they send the same move
 * with a false flag. Closing the dialog cancels the shared token that ends the poll.
 */
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Ixdelia.BendMaster.UI.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.Production.ViewModels
{
    public class RobotInstructionViewModel : DetailPageViewModelBase, IDialogAware
    {
        private IFileManager<TheApp> _theAppManager;
        private List<TheApp> theApp;
        /// <summary>
        /// Shared between the poll loop and OnDialogClosed; cancelling it ends the loop at its next
        /// check.
        /// </summary>
        private readonly CancellationTokenSource _pollCts = new CancellationTokenSource();
        public event Action<IDialogResult> RequestClose;
        /// <summary>
        /// Compared against "Manual" when jogging: that value maps to move type 1, and any other
        /// value maps to 2.
        /// </summary>
        private string _movementMode = "Manual";
        public string MovementMode
        {
            get => _movementMode;
            set => SetProperty(ref _movementMode, value);
        }

        private double _incrementValue = 1;
        public double IncrementValue
        {
            get => _incrementValue;
            set
            {
                // Clamps the value to 0.1..10, so 25 becomes 10 and 0.05 becomes 0.1; SetProperty
                // then raises a change only if the stored value differs.
                if (value > 10)
                {
                    SetProperty(ref _incrementValue, 10);
                }
                else if (value < 0.1)
                {
                    SetProperty(ref _incrementValue, 0.1);
                }
                else
                {
                    SetProperty(ref _incrementValue, value);
                }
            }
        }

        private double _incrementAngleValue = 1;
        public double IncrementAngleValue
        {
            get => _incrementAngleValue;
            set
            {
                // Same clamping as IncrementValue but with an upper bound of 1, so 3 is stored as
                // 1 and 0.5 stays 0.5.
                if (value > 1)
                {
                    SetProperty(ref _incrementAngleValue, 1);
                }
                else if (value < 0.1)
                {
                    SetProperty(ref _incrementAngleValue, 0.1);
                }
                else
                {
                    SetProperty(ref _incrementAngleValue, value);
                }
            }
        }

        private string _coordinateSystem = "World";

        public string CoordinateSystem
        {
            get => _coordinateSystem;
            set
            {
                // Stores the value first, then tells the robot to switch frame; only "World" and
                // "Tool" trigger a switch, and the switch is sent even when the value did not
                // change, because SetProperty's result is ignored.
                SetProperty(ref _coordinateSystem, value);
                if (_coordinateSystem == "World")
                {
                    _robotManager.SystemCoordSwitch("世界坐标系");

                }
                else if (_coordinateSystem == "Tool")
                {
                    _robotManager.SystemCoordSwitch("工具坐标系");
                }
            }
        }

        #region 笛卡尔坐标系属性值
        /// <summary>
        /// The initial 1000 values stay on screen until the first poll writes over them, about 300
        /// ms after construction.
        /// </summary>
        private double _xAxisValue = 1000;

        public double XAxisValue
        {
            get { return _xAxisValue; }
            set { SetProperty(ref _xAxisValue, value); }
        }

        private double _yAxisValue = 1000;

        public double YAxisValue
        {
            get { return _yAxisValue; }
            set { SetProperty(ref _yAxisValue, value); }
        }

        private double _zAxisValue = 1000;

        public double ZAxisValue
        {
            get { return _zAxisValue; }
            set { SetProperty(ref _zAxisValue, value); }
        }

        private double _aAxisValue = 1000;

        public double AAxisValue
        {
            get => _aAxisValue;
            set { SetProperty(ref _aAxisValue, value); }
        }

        private double _bAxisValue = 1000;

        public double BAxisValue
        {
            get => _bAxisValue;
            set { SetProperty(ref _bAxisValue, value); }
        }

        private double _cAxisValue = 1000;

        public double CAxisValue
        {
            get => _cAxisValue;
            set { SetProperty(ref _cAxisValue, value); }
        }

        private double _a7AxisValue = 1000;

        public double A7AxisValue
        {
            get => _a7AxisValue;
            set { SetProperty(ref _a7AxisValue, value); }
        }

        #endregion

        #region 工具坐标系值

        /// <summary>
        /// Filled from the same Cartesian array as the world group whenever CoordinateSystem holds
        /// anything other than "World".
        /// </summary>
        private double _TxAxisValue = 1000;

        public double TXAxisValue
        {
            get { return _TxAxisValue; }
            set { SetProperty(ref _TxAxisValue, value); }
        }

        private double _TyAxisValue = 1000;

        public double TYAxisValue
        {
            get { return _TyAxisValue; }
            set { SetProperty(ref _TyAxisValue, value); }
        }

        private double _TzAxisValue = 1000;

        public double TZAxisValue
        {
            get { return _TzAxisValue; }
            set { SetProperty(ref _TzAxisValue, value); }
        }

        private double _TaAxisValue = 1000;

        public double TAAxisValue
        {
            get => _TaAxisValue;
            set { SetProperty(ref _TaAxisValue, value); }
        }

        private double _TbAxisValue = 1000;

        public double TBAxisValue
        {
            get => _TbAxisValue;
            set { SetProperty(ref _TbAxisValue, value); }
        }

        private double _TcAxisValue = 1000;

        public double TCAxisValue
        {
            get => _TcAxisValue;
            set { SetProperty(ref _TcAxisValue, value); }
        }

        private double _Ta7AxisValue = 1000;

        public double TA7AxisValue
        {
            get => _Ta7AxisValue;
            set { SetProperty(ref _Ta7AxisValue, value); }
        }

        #endregion

        /// <summary>
        /// Joint readings A1 to A6 are written on every poll, whatever frame is selected.
        /// </summary>
        private double _a1AxisValue = 1000;

        public double A1AxisValue
        {
            get => _a1AxisValue;
            set { SetProperty(ref _a1AxisValue, value);  }
        }

        private double _a2AxisValue = 1000;

        public double A2AxisValue
        {
            get => _a2AxisValue; 
            set { SetProperty(ref _a2AxisValue, value); }
        }

        private double _a3AxisValue = 1000;

        public double A3AxisValue
        {
            get => _a3AxisValue;
            set { SetProperty(ref _a3AxisValue, value); }
        }

        private double _a4AxisValue = 1000;

        public double A4AxisValue { 
            get => _a4AxisValue;
            set { SetProperty(ref _a4AxisValue, value); }
        }

        private double _a5AxisValue = 1000;

        public double A5AxisValue
        {
            get => _a5AxisValue;
            set { SetProperty(ref _a5AxisValue, value); }
        }

        private double _a6AxisValue = 1000;

        public double A6AxisValue
        {
            get => _a6AxisValue;
            set { SetProperty(ref _a6AxisValue, value); }
        }

        private double _a7AxisValue2 = 1000;

        public double A7AxisValue2
        {
            get { return _a7AxisValue2; }
            set { SetProperty(ref _a7AxisValue2, value); }
        }



        #region 按钮绑定
        public ICommand CloseCommand { get; private set; }
        public ICommand HomeCommand { get; private set; }
        /// <summary>
        /// Increase and decrement commands share the pressed and released handlers; direction comes
        /// from the parameter's IsIncrease, not from which command fired.
        /// </summary>
        public ICommand IncreaseButtonPressedCommand { get; private set; }
        public ICommand IncreaseButtonReleasedCommand { get; private set; }
        public ICommand DecrementButtonPressedCommand { get; private set; }
        public ICommand DecrementButtonReleasedCommand { get; private set; }
        public ICommand DecrementXAxisCommand { get; private set; }

        #endregion

        #region 属性绑定
        public string Title => string.Empty;
        public RobotManager _robotManager { get; }
        #endregion

        public RobotInstructionViewModel(RobotManager robotManager, IContainerProvider provider) : base(provider)
        {
            CloseCommand = new DelegateCommand(OnClose);
            HomeCommand = new DelegateCommand(OnHome);
            // Settings are imported once here; OnHome reads the first entry of this cached list on
            // every call.
            _theAppManager = provider.Resolve<IFileManager<TheApp>>();
            theApp = _theAppManager.Import();
            IncreaseButtonPressedCommand = new DelegateCommand<AxisCommandParameter>(OnAxisCommandPressed);
            IncreaseButtonReleasedCommand = new DelegateCommand<AxisCommandParameter>(OnAxisCommandReleased);
            DecrementButtonPressedCommand = new DelegateCommand<AxisCommandParameter>(OnAxisCommandPressed);
            DecrementButtonReleasedCommand = new DelegateCommand<AxisCommandParameter>(OnAxisCommandReleased);
            // Must be assigned before the poll starts, because the loop reads the manager's
            // positions from its first pass.
            _robotManager = robotManager;
            Task.Run(() => ReadRobotAxisData());
        }
        /// <summary>
        /// Polls the robot every 300 ms until the dialog closes.
        /// </summary>
        private async Task ReadRobotAxisData()
        {
            while (!_pollCts.IsCancellationRequested)
            {
                // The token is checked only at the top of the loop and is not passed to the delay,
                // so one more read can follow a cancel.
                await Task.Delay(300);

                // 读取
                var posC = _robotManager.RobCPos; // X.Y.Z.A.B.C.
                var posA = _robotManager.RobAPos; // A1.A2.A3.A4.A5.A6.A7

                // 更新UI属性
                if (CoordinateSystem == "World")
                {

                    // The Cartesian array is read as X, Y, Z, A, B, C at indexes 0 to 5; the loop
                    // runs off the UI thread and sets the bound properties directly.
                    XAxisValue = posC[0];
                    YAxisValue = posC[1];
                    ZAxisValue = posC[2];
                    AAxisValue = posC[3];
                    BAxisValue = posC[4];
                    CAxisValue = posC[5];
                }
                else
                {
                    TXAxisValue = posC[0];
                    TYAxisValue = posC[1];
                    TZAxisValue = posC[2];
                    TAAxisValue = posC[3];
                    TBAxisValue = posC[4];
                    TCAxisValue = posC[5];
                }
                A1AxisValue = posA[0];
                A2AxisValue = posA[1];
                A3AxisValue = posA[2];
                A4AxisValue = posA[3];
                A5AxisValue = posA[4];
                A6AxisValue = posA[5];
            }
        }

        private void EnterRightCoordinate(string parameter)
        {
            // Maps an axis label to a frame: A1 to A6 select the joint frame, X/Y/Z/A/B/C the
            // world frame, and TX to TC the tool frame; null or any other label matches no case
            // and changes nothing.
            switch (parameter)
            {
                case "A1":
                case "A2":
                case "A3":
                case "A4":
                case "A5":
                case "A6":
                    _robotManager.SystemCoordSwitch("关节坐标系");
                    break;
                case "A":
                case "B":
                case "C":
                case "X":
                case "Y":
                case "Z":
                    // Setting the property also makes the poll route readings into the world
                    // group.
                    CoordinateSystem = "World";
                    _robotManager.SystemCoordSwitch("世界坐标系");
                    break;
                case "TX":
                case "TY":
                case "TZ":
                case "TA":
                case "TB":
                case "TC":
                    CoordinateSystem = "Tool";
                    _robotManager.SystemCoordSwitch("工具坐标系");
                    break;
            }
        }

        private void OnAxisCommandPressed(AxisCommandParameter parameter)
        {
            // Runs before the null check; a null parameter passes a null label, which the switch
            // ignores.
            EnterRightCoordinate(parameter?.AxisLabel);
            Console.WriteLine("Pressed");
            if (parameter == null) return; // 添加空值检查
            string JogIo = parameter.IsIncrease ? "+" : "-";
            int movType = MovementMode == "Manual" ? 1 : 2;

            // The final true goes with the press; the release handler sends the same type, axis,
            // sign and value with false.
            _robotManager.MoveBendPoint(movType, parameter.AxisId, JogIo, parameter.AxisValue, true);
        }

        private void OnAxisCommandReleased(AxisCommandParameter parameter)
        {
            // Does not switch frames, so the frame chosen at press stays in effect for the
            // release.
            Console.WriteLine("Released");
            if (parameter == null) return; // 添加空值检查
            string JogIo = parameter.IsIncrease ? "+" : "-";
            int movType = MovementMode == "Manual" ? 1 : 2;

            _robotManager.MoveBendPoint(movType, parameter.AxisId, JogIo, parameter.AxisValue, false);
        }

        private void OnClose()
        {
            // Raising RequestClose lets Prism's dialog service close the window and call
            // OnDialogClosed, which stops the poll.
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
        }
        public bool CanCloseDialog()
        {
            // Closing is never vetoed.
            return true;
        }

        public void OnDialogClosed()
        {
            _pollCts.Cancel();
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {

        }


        public void OnHome()
        {
            // Home joint targets a1 to a7 come from the first settings entry; indexing it requires
            // Import to have returned at least one item.
            List<double> Axises = new List<double> { theApp[0]._a1, theApp[0]._a2, theApp[0]._a3, theApp[0]._a4, theApp[0]._a5, theApp[0]._a6, theApp[0]._a7 };
            // The safe area is passed as min/max pairs in X, Y, Z order, six values in all.
            List<double> safeArea = new List<double> { theApp[0]._xRangeMin, theApp[0]._xRangeMax, theApp[0]._yRangeMin, theApp[0]._yRangeMax, theApp[0]._zRangeMin, theApp[0]._zRangeMax };
            // Order matters here: an arm already at home reports success without moving, and an
            // arm outside the safe area is never moved.
            if (_robotManager.IsHomePoint(Axises))
            {
                MessageShow(Infrastructure.Enums.MessageBoxStyle.Tip, "已回到 Home 点");
            }
            else if (!_robotManager.IsSafeArea(safeArea))
            {
                MessageShow(Infrastructure.Enums.MessageBoxStyle.Tip, "当前机器人不在回 Home 点安全区域");
            }
            else
            {
                _robotManager.MovHomePont(Axises);
                // Re-checks the position after the move to report whether home was reached.
                if (_robotManager.IsHomePoint(Axises))
                {
                    MessageShow(Infrastructure.Enums.MessageBoxStyle.Tip, "已回到 Home 点");
                }
                else
                {
                    MessageShow(Infrastructure.Enums.MessageBoxStyle.Tip, "回 Home 点失败");
                }
            }
            // Runs on every branch, including those where no move was made.
            _robotManager.RobotRunModeChange(0);
        }
    }
}
