/*
 * Backs a Prism dialog for jogging and teaching a robot. The constructor builds the commands, then
 * loads sensor reference values, per-direction axis numbers, direction strings and speed bounds
 * from the first TheApp settings entry. Opening the dialog starts a 150 ms polling loop that
 * copies run mode, motion mode, servo state, coordinate system and two sensor readings from
 * RobotManager into bound properties; it also reads the virtual analog IO file. Closing the dialog
 * cancels the loop. Toggle commands send the opposite of the last polled state, so the view
 * changes only when a later poll reads the robot back.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.FileManager;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Ixdelia.BendMaster.UI.Components;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.Production.ViewModels.Robot
{
    /// <summary>
    /// 机器人上料基础操作
    /// </summary>
    public class RobotBasicOperationViewModel : DetailPageViewModelBase, IDialogAware, IDataErrorInfo
    {
        #region 光纤补偿成员
        // 参考值 
        public double ReferenceValue1
        {
            get => _referenceValue1;
            set => SetProperty(ref _referenceValue1, value);
        }
        private double _referenceValue1 = 0;
        public double ReferenceValue2
        {
            get => _referenceValue2;
            set => SetProperty(ref _referenceValue2, value);
        }
        private double _referenceValue2 = 0;

        // 实际值
        public string ActualValue1
        {
            get => _actualValue1;
            set => SetProperty(ref _actualValue1, value);
        }
        /// <summary>
        /// Placeholder readings, shown until the first successful poll overwrites both strings from
        /// RobActualValue.
        /// </summary>
        private string _actualValue1 = "95";
        public string ActualValue2
        {
            get => _actualValue2;
            set => SetProperty(ref _actualValue2, value);
        }
        private string _actualValue2 = "195";
        #endregion

        #region 机器人状态指示灯

        /// <summary>
        /// 机器人使能状态
        /// </summary>
        public bool IsRobotEnable
        {
            get => _isRobotEnable;
            set => SetProperty(ref _isRobotEnable, value);
        }
        private bool _isRobotEnable = true;

        /// <summary>
        /// 运行模式：true = 手动, false = 自动
        /// </summary>
        public bool IsManualMode
        {
            get => _isManualMode;
            set => SetProperty(ref _isManualMode, value);
        }
        private bool _isManualMode = true;

        /// <summary>
        /// True when the robot reports MotionMode.sustain. OnToggleStepMode reads it to pick the
        /// opposite mode.
        /// </summary>
        public bool IsContinuousMode
        {
            get => _isContinuousMode;
            set => SetProperty(ref _isContinuousMode, value);
        }
        private bool _isContinuousMode = false;

        /// <summary>
        /// 运行移动步长
        /// </summary>
        public string Distance
        {
            get => _distance;
            set
            {
                // double.Parse uses the current culture and throws on null or non-numeric text.
                // Values are clamped to the range 0.1 to 1: "5" is stored as "1", "0.05" as "0.1",
                // and "0.5" is kept as typed.
                if (double.Parse(value) > 1)
                {
                    SetProperty(ref _distance, "1");
                    return;
                }
                else if (double.Parse(value) < 0.1)
                {
                    SetProperty(ref _distance, "0.1");
                    return;
                }
                else
                {
                    SetProperty(ref _distance, value);
                }
            }
        }

        private string _distance = "1";

        /// <summary>
        /// 运行旋转角度
        /// </summary>
        public string Angle
        {
            get => _angle;
            set
            {
                if (double.Parse(value) > 1)
                {
                    SetProperty(ref _angle, "1");
                    return;
                }
                else if (double.Parse(value) < 0.01)
                {
                    SetProperty(ref _angle, "0.01");
                    return;
                }
                else
                {
                    SetProperty(ref _angle, value);

                }
            }
        }

        private string _angle = "1";

        /// <summary>
        /// 当前坐标系："世界坐标系", "关节坐标系", "工具坐标系"
        /// </summary>
        public string CoordinateSystem
        {
            get => _coordinateSystem;
            set => SetProperty(ref _coordinateSystem, value);
        }

        /// <summary>
        /// Written only by the polling loop. The jog handlers switch the robot's coordinate system
        /// themselves and never read this value.
        /// </summary>
        private string _coordinateSystem = "世界坐标系";

        /// <summary>
        /// 当前移动方式："Manual" 或 "Inch"
        /// </summary>
        public string MovementMode
        {
            get => _movementMode;
            set => SetProperty(ref _movementMode, value);
        }
        /// <summary>
        /// Each jog handler compares this literally: "Manual" sends move mode 1, "Inch" sends mode
        /// 2, and any other value sends no move.
        /// </summary>
        private string _movementMode = "Manual";

        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                SetProperty(ref _isRunning, value);
            }
        }
        private bool _isRunning = false;

        /// <summary>
        /// 运行状态
        /// </summary>
        public RobotStatus CurrentRunState
        {
            get => _runState;
            set
            {
                SetProperty(ref _runState, value);
                // Keeps IsRunning in step with the state; only RobotStatus.Running makes it true.
                IsRunning = value == RobotStatus.Running;
            }
        }
        private RobotStatus _runState = RobotStatus.Stopped;

        /// <summary>
        /// 测试轴的坐标系
        /// </summary>
        public int LeftAxisID
        {
            get => _leftAxisID;
            set => SetProperty(ref _leftAxisID, value);
        }
        /// <summary>
        /// The axis number for each jog direction comes from the settings file in
        /// GetRobotRefValues. The paired direction string is passed unchanged to
        /// RobotManager.MoveBendPoint.
        /// </summary>
        private int _leftAxisID;

        private string LeftMoveDirection;

        public int RightAxisID
        {
            get => _rightAxisID;
            set => SetProperty(ref _rightAxisID, value);
        }
        private int _rightAxisID;

        private string RightMoveDirection;

        public int UpAxisID
        {
            get => _upAxisID;
            set => SetProperty(ref _upAxisID, value);
        }
        private int _upAxisID;

        private string UpMoveDirection;

        public int DownAxisID
        {
            get => _downAxisID;
            set => SetProperty(ref _downAxisID, value);
        }
        private int _downAxisID;

        private string DownMoveDirection;

        #endregion

        #region 机器人运行速度
        public int RobotSpeed
        {
            get => _robotSpeed;
            set
            {
                // The setter clamps to 0 to 10, which is wider than the validation bounds below.
                // So a value of 1 is stored but reported as an error while RobotSpeed_RangeMin is
                // 2.
                if (value > 10)
                {
                    SetProperty(ref _robotSpeed, 10);
                    return;
                }
                if (value < 0)
                {
                    SetProperty(ref _robotSpeed, 0);
                    return;
                }
                SetProperty(ref _robotSpeed, value);
            }
        }

        /// <summary>
        /// 运行速度错误信息：
        /// </summary>
        public string this[string columnName]
        {
            // IDataErrorInfo lookup. Only RobotSpeed is checked, against the bounds loaded from
            // settings; every other property returns null, meaning valid.
            get
            {
                // 验证RobotSpeed属性
                if (columnName == nameof(RobotSpeed))
                {
                    if (RobotSpeed < RobotSpeed_RangeMin || RobotSpeed > RobotSpeed_RangeMax)
                    {
                        return $"速度必须在 {RobotSpeed_RangeMin} 到 {RobotSpeed_RangeMax} 之间";
                    }
                }
                return null;
            }
        }
        public string Error => null;
        /// <summary>
        /// These defaults of 10 and 2 hold only until the constructor overwrites them from the
        /// settings file.
        /// </summary>
        private int RobotSpeed_RangeMax = 10;
        private int RobotSpeed_RangeMin = 2;
        #endregion

        #region Command
        /// <summary>
        /// 命令集合绑定;
        /// </summary>
        public System.Windows.Input.ICommand CloseCommand
        {
            get;
            private set;
        }
        public System.Windows.Input.ICommand AutoCommand
        {
            get;
            private set;
        }
        public System.Windows.Input.ICommand StepCommand
        {
            get;
            private set;
        }
        public System.Windows.Input.ICommand StopCommand
        {
            get;
            private set;
        }
        public System.Windows.Input.ICommand JointCommand
        {
            get;
            private set;
        }
        public System.Windows.Input.ICommand EnableCommand
        {
            get;
            private set;
        }
        public System.Windows.Input.ICommand EmergencyStopCommand
        {
            get;
            private set;
        }
        #endregion
        #region Command 新增命令绑定
        // 基座方向命令
        public DelegateCommand PreviewMouseDownRotateClockwiseCommand { get; }
        public DelegateCommand PreviewMouseUpRotateClockwiseCommand { get; }
        public DelegateCommand PreviewMouseDownRotateUnclockwiseCommand { get; }
        public DelegateCommand PreviewMouseUpRotateUnclockwiseCommand { get; }
        // === 步长命令 ===
        public System.Windows.Input.ICommand DistanceCommand { get; private set; }

        // === 方向按钮命令 ===
        public System.Windows.Input.ICommand PreviewMouseDown_LeftCommand { get; private set; }
        public System.Windows.Input.ICommand PreviewMouseUp_LeftCommand { get; private set; }
        public System.Windows.Input.ICommand PreviewMouseDown_UpCommand { get; private set; }
        public System.Windows.Input.ICommand PreviewMouseUp_UPCommand { get; private set; }
        public System.Windows.Input.ICommand PreviewMouseDown_DownCommand { get; private set; }
        public System.Windows.Input.ICommand PreviewMouseUp_DownCommand { get; private set; }
        public System.Windows.Input.ICommand PreviewMouseDown_RightCommand { get; private set; }
        public System.Windows.Input.ICommand PreviewMouseUp_RightCommand { get; private set; }

        // === 左右切换命令 ===
        public System.Windows.Input.ICommand StepUpCommand { get; private set; }
        public System.Windows.Input.ICommand ToggleModeCommand { get; private set; }

        // === 示教器操作 ===
        public System.Windows.Input.ICommand OpenRobotInstructionCommand { get; private set; }
        public System.Windows.Input.ICommand ToggleStepModeCommand { get; private set; }

        public ICommand PointInstructionCommand { get; private set; }
        #endregion
        /// <summary>
        /// Raised by OnClose so the Prism dialog service closes the dialog with ButtonResult.OK.
        /// </summary>
        public event Action<IDialogResult> RequestClose;
        public string Title => string.Empty;


        #region Custom Fill

        private readonly object _lock = new object();
        private int _robotSpeed = 3;
        IDialogService _dialogService;
        private readonly RobotManager _robotManager;
        private readonly IFileManager<TheApp> _theAppManager;
        /// <summary>
        /// Deserializes the virtual IO file from JSON into a collection of Analog entries.
        /// </summary>
        private IOutInStream<ObservableCollection<Analog>> _analogStream = new JsonIOStream<ObservableCollection<Analog>>();

        private CancellationTokenSource _fingerCompensationCts;
        private Task _fingerCompensationTask;
        #endregion

        #region API Area

        public RobotBasicOperationViewModel(IContainerProvider provider, IDialogService dialogService) : base(provider)
        {
            _dialogService = dialogService;
            _robotManager = provider.Resolve<RobotManager>();
            _theAppManager = provider.Resolve<IFileManager<TheApp>>();
            _fingerCompensationCts = new CancellationTokenSource();


            InitializationCommand();
            PreviewMouseDownRotateClockwiseCommand = new DelegateCommand(OnPreviewMouseDownRotateClockwiseCommand);
            PreviewMouseUpRotateClockwiseCommand = new DelegateCommand(OnPreviewMouseUpRotateClockwiseCommand);
            PreviewMouseDownRotateUnclockwiseCommand = new DelegateCommand(OnPreviewMouseDownRotateUnclockwiseCommand);
            PreviewMouseUpRotateUnclockwiseCommand = new DelegateCommand(OnPreviewMouseUpRotateUnclockwiseCommand);

            // Runs once per instance, so the axis mapping and speed bounds are set before any jog
            // command can run.
            GetRobotRefValues();
        }


        /// <summary>
        /// Can-execute predicate of ToggleStepModeCommand. The step/continuous switch is disabled
        /// while RobotManager reports the program as Running.
        /// </summary>
        private bool canExecute()
        {
            if (_robotManager.GetProgramState() == RobotStatus.Running)
            { return false; }
            return true;
        }


        #region 光纤补偿部分
        /// <summary>
        /// 获取机器人光纤数值
        /// </summary>
        /// <returns></returns>
        private async Task CheckFingerCompensationAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The loop ends on cancellation. Task.Delay then throws
                // OperationCanceledException, which the outer catch absorbs so the task completes
                // without an error.
                while (!cancellationToken.IsCancellationRequested)
                {

                    await Task.Delay(150, cancellationToken);

                    // Each tick calls GetRobotState. If it throws, for example when RobActualValue
                    // holds fewer than two values, the loop waits a further second. That delay
                    // doesn't take the token, so a cancel is noticed only after it ends.
                    try
                    {
                        // 获取光纤传感器值
                        GetRobotState();
                    }
                    catch (Exception)
                    {
                        // 避免错误频繁触发
                        await Task.Delay(1000);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // 正常取消，无需处理
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 读取the.app中存储的机器人调试值
        /// </summary>
        private void GetRobotRefValues()
        {
            // Only the first entry is used. If the import yields an empty list, list[0] throws and
            // construction fails.
            List<TheApp> list = _theAppManager.Import(); // 读取 the.app  文件

            ReferenceValue1 = list[0]._sensorReference1;
            ReferenceValue2 = list[0]._sensorReference2;
            UpAxisID = list[0]._upMoveCoordinate;
            UpMoveDirection = list[0]._upMoveDirection;
            DownAxisID = list[0]._downMoveCoordinate;
            DownMoveDirection = list[0]._downMoveDirection;
            LeftAxisID = list[0]._leftMoveCoordinate;
            LeftMoveDirection = list[0]._leftMoveDirection;
            RightAxisID = list[0]._rightMoveCoordinate;
            RightMoveDirection = list[0]._rightMoveDirection;

            // Replaces the bounds the indexer validates against. RobotSpeed itself is neither
            // re-clamped nor re-validated here.
            RobotSpeed_RangeMax = list[0]._robotSpeed_RangeMax;
            RobotSpeed_RangeMin = list[0]._robotSpeed_RangeMin;
        }



        #endregion

        /// <summary>
        /// 机器人示教运行；
        /// </summary>
        private void OnPointInstructionCommand()
        {
            // Teaching runs only after the user confirms. "BendingPoint" is the point name handed
            // to RobotManager.
            bool result = MessageShow(MessageBoxStyle.Confirm, "是否要进行点动示教?");

            if (result)
            {
                _robotManager.TeachBendPoint("BendingPoint");
            }


        }
        #region 机器人手动移动指令 
        private void OnPreviewMouseDown_UpCommand()
        {
            // Every press and release re-selects the world coordinate system and re-sends the
            // current speed. This way a joint-coordinate switch made by a rotate button doesn't
            // carry over into linear jogging.
            _robotManager.SystemCoordSwitch("世界坐标系");
            _robotManager.SetGlobalSpeed(RobotSpeed);
            if (MovementMode == "Manual")
            {
                // In Manual mode (1) the press sends flag true. In Inch mode (2) the press sends
                // one move with the step from GetDistanceValue.
                MoveBendPoint(1, UpAxisID, UpMoveDirection, GetDistanceValue(), true);
            }
            else if (MovementMode == "Inch")
            {
                MoveBendPoint(2, UpAxisID, UpMoveDirection, GetDistanceValue(), true);
            }
        }
        private void OnPreviewMouseUp_UPCommand()
        {
            _robotManager.SystemCoordSwitch("世界坐标系");
            _robotManager.SetGlobalSpeed(RobotSpeed);
            // The release sends flag false only in Manual mode; releasing in Inch mode sends
            // nothing.
            if (MovementMode == "Manual")
            {
                MoveBendPoint(1, UpAxisID, UpMoveDirection, GetDistanceValue(), false);
            }
        }



        /// <summary>
        /// Same press/release pattern as the Up handlers, using the axis number and direction
        /// string loaded for Down. Left and Right below follow it too.
        /// </summary>
        private void OnPreviewMouseDown_DownCommand()
        {
            _robotManager.SystemCoordSwitch("世界坐标系");
            _robotManager.SetGlobalSpeed(RobotSpeed);
            if (MovementMode == "Manual")
            {
                MoveBendPoint(1, DownAxisID, DownMoveDirection, GetDistanceValue(), true);
            }
            else if (MovementMode == "Inch")
            {
                MoveBendPoint(2, DownAxisID, DownMoveDirection, GetDistanceValue(), true);
            }
        }
        private void OnPreviewMouseUp_DownCommand()
        {
            _robotManager.SystemCoordSwitch("世界坐标系");
            _robotManager.SetGlobalSpeed(RobotSpeed);
            if (MovementMode == "Manual")
            {
                MoveBendPoint(1, DownAxisID, DownMoveDirection, GetDistanceValue(), false);
            }
        }
        public void OnPreviewMouseDown_LeftCommand()
        {
            _robotManager.SystemCoordSwitch("世界坐标系");
            _robotManager.SetGlobalSpeed(RobotSpeed);
            if (MovementMode == "Manual")
            {
                MoveBendPoint(1, LeftAxisID, LeftMoveDirection, GetDistanceValue(), true);
            }
            else if (MovementMode == "Inch")
            {
                MoveBendPoint(2, LeftAxisID, LeftMoveDirection, GetDistanceValue(), true);
            }
        }


        private void OnPreviewMouseUp_LeftCommand()
        {
            _robotManager.SystemCoordSwitch("世界坐标系");
            _robotManager.SetGlobalSpeed(RobotSpeed);
            if (MovementMode == "Manual")
            {
                MoveBendPoint(1, LeftAxisID, LeftMoveDirection, GetDistanceValue(), false);
            }
        }

        private void OnPreviewMouseDown_RightCommand()
        {

            _robotManager.SystemCoordSwitch("世界坐标系");
            _robotManager.SetGlobalSpeed(RobotSpeed);
            if (MovementMode == "Manual")
            {
                MoveBendPoint(1, RightAxisID, RightMoveDirection, GetDistanceValue(), true);
            }
            else if (MovementMode == "Inch")
            {
                MoveBendPoint(2, RightAxisID, RightMoveDirection, GetDistanceValue(), true);
            }
        }
        private void OnPreviewMouseUp_RightCommand()
        {
            _robotManager.SystemCoordSwitch("世界坐标系");
            _robotManager.SetGlobalSpeed(RobotSpeed);
            if (MovementMode == "Manual")
            {
                MoveBendPoint(1, RightAxisID, RightMoveDirection, GetDistanceValue(), false);
            }
        }
        // 基座方向实现方法
        public void OnPreviewMouseDownRotateClockwiseCommand()
        {
            // Rotation switches to the joint coordinate system and takes its step from Angle, not
            // Distance. The Clockwise pair passes "+", the Unclockwise pair passes "-".
            _robotManager.SystemCoordSwitch("关节坐标系");
            _robotManager.SetGlobalSpeed(RobotSpeed);
            // Joint 5 is a fixed number in all four rotate handlers, not read from settings.
            int baseJointAxis = 5;  // 基座关节轴号
            if (MovementMode == "Manual")
            {
                MoveBendPoint(1, baseJointAxis, "+", Convert.ToDouble(Angle), true);
            }
            else if (MovementMode == "Inch")
            {
                MoveBendPoint(2, baseJointAxis, "+", Convert.ToDouble(Angle), true);
            }
        }
        public void OnPreviewMouseUpRotateClockwiseCommand()
        {
            _robotManager.SystemCoordSwitch("关节坐标系");
            _robotManager.SetGlobalSpeed(RobotSpeed);
            int baseJointAxis = 5;  // 基座关节轴号
            if (MovementMode == "Manual")
            {
                MoveBendPoint(1, baseJointAxis, "+", Convert.ToDouble(Angle), false);
            }
        }
        public void OnPreviewMouseDownRotateUnclockwiseCommand()
        {
            _robotManager.SystemCoordSwitch("关节坐标系");
            _robotManager.SetGlobalSpeed(RobotSpeed);
            int baseJointAxis = 5;  // 基座关节轴号
            if (MovementMode == "Manual")
            {
                MoveBendPoint(1, baseJointAxis, "-", Convert.ToDouble(Angle), true);
            }
            else if (MovementMode == "Inch")
            {
                MoveBendPoint(2, baseJointAxis, "-", Convert.ToDouble(Angle), true);
            }
        }
        public void OnPreviewMouseUpRotateUnclockwiseCommand()
        {
            _robotManager.SystemCoordSwitch("关节坐标系");
            _robotManager.SetGlobalSpeed(RobotSpeed);
            int baseJointAxis = 5;  // 基座关节轴号
            if (MovementMode == "Manual")
            {
                MoveBendPoint(1, baseJointAxis, "-", Convert.ToDouble(Angle), false);
            }
        }

        #endregion

        #region 机器人运行指令
        private void GetRobotState()
        {
            // This runs on the polling task every 150 ms and sets bound properties from off the UI
            // thread. Only Manual counts as manual; Remote and any other mode show automatic.
            RobotRunMode robotMode = _robotManager.RobRunMode;
            switch (robotMode)
            {
                case RobotRunMode.Manual:
                    IsManualMode = true;  //运行模式 true = 手动, false = 自动
                    break;
                case RobotRunMode.Remote:
                    IsManualMode = false;
                    break;
                default:
                    IsManualMode = false;
                    break;
            }
            MotionMode motionMode = _robotManager.RobMotionMode;
            // sustain sets IsContinuousMode to true; step and any other value set it to false.
            switch (motionMode)
            {
                case MotionMode.step:
                    IsContinuousMode = false;  //运行模式 true=单步, false=连续
                    break;
                case MotionMode.sustain:
                    IsContinuousMode = true;
                    break;
                default:
                    IsContinuousMode = false;
                    break;
            }

            ServoState servoState = _robotManager.RobServoState;
            // An unrecognised servo state leaves IsRobotEnable at its last value.
            switch (servoState)
            {
                case ServoState.ServoOn:
                    IsRobotEnable = true;   // 机器人使能状态 true=启动, false=禁用
                    break;
                case ServoState.ServoOff:
                    IsRobotEnable = false;
                    break;
                default:
                    break;
            }

            string currentCoordinate = _robotManager.CurrSysCoord;
            // RobotManager reports coordinate names without the trailing 系, and they are mapped to
            // display names, including 用户坐标系. Any other string leaves CoordinateSystem unchanged.
            switch (currentCoordinate)
            {
                case "关节坐标":
                    CoordinateSystem = "关节坐标系";    //示教模块当前坐标系  "世界坐标系", "关节坐标系", "工具坐标系"
                    break;
                case "世界坐标":
                    CoordinateSystem = "世界坐标系";
                    break;
                case "工具坐标":
                    CoordinateSystem = "工具坐标系";
                    break;
                case "用户坐标":
                    CoordinateSystem = "用户坐标系";
                    break;
                case "错误":
                    CoordinateSystem = "错误";
                    break;
                default:
                    break;
            }
            // Needs at least two readings. With fewer, the indexer throws and the polling loop
            // backs off.
            List<double> actualValue = _robotManager.RobActualValue;
            ActualValue1 = (actualValue[0]).ToString();
            ActualValue2 = (actualValue[1]).ToString();

        }


        public void OnDialogOpened(IDialogParameters parameters)
        {
            // A new token source is made for each opening, because OnDialogClosed disposes and
            // nulls the previous one. The task is stored but nothing awaits it.
            _fingerCompensationCts = new CancellationTokenSource();
            _fingerCompensationTask = CheckFingerCompensationAsync(_fingerCompensationCts.Token);
            // 添加IO读取

            var obTableVirtualInputAnalog = AnalogImport("VirtualInputAnalogs");
            // Only entries named sensor1 and sensor2 are used, to set the two IO indices. A
            // missing or unreadable file gives an empty collection, so the defaults 1 and 2
            // remain.
            AnalysisIOSetting(obTableVirtualInputAnalog);
        }

        /// <summary>
        /// 关闭机器人示教运行
        /// </summary>
        private void OnClose()
        {
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
        }
        /// <summary>
        /// 机器人模式切换
        /// </summary>
        private void OnToggleMode()
        {
            // 手动转自动
            if (IsManualMode)
            {
                // Sends the opposite of the polled mode: 1 when currently manual, 0 otherwise.
                // IsManualMode isn't set here; it changes only when the next poll reads the robot
                // back.
                _robotManager.RobotRunModeChange(1);
            }
            else
            {
                _robotManager.RobotRunModeChange(0);
            }
        }

        private void OnToggleStepMode()
        {
            // Same read-back pattern: continuous switches to step, and anything else switches to
            // sustain.
            if (IsContinuousMode)
            {
                _robotManager.RobotRuningchange(MotionMode.step);
            }
            else
            {
                _robotManager.RobotRuningchange(MotionMode.sustain);
            }
        }

        /// <summary>
        /// 机械手工作使能切换
        /// </summary>
        private void OnEnable()
        {
            // The servo is turned off when the last poll saw it enabled and turned on otherwise.
            // IsRobotEnable follows on the next poll.
            if (IsRobotEnable)
            {
                _robotManager.SetServoOn(false);
            }
            else
            {
                _robotManager.SetServoOn(true);
            }
        }

        private void OnStop()
        {
            _robotManager.ProgStop();
            // Setting Stopped also clears IsRunning through the CurrentRunState setter.
            CurrentRunState = RobotStatus.Stopped;
        }

        private void OnJoint()
        {
        }

        private void OnEmergencyStop()
        {
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
            // Cancel has to come before Dispose, since cancelling a disposed source throws
            // ObjectDisposedException. The null checks make a second close harmless.
            _fingerCompensationCts?.Cancel();
            _fingerCompensationCts?.Dispose();
            _fingerCompensationCts = null;
        }

        //↓非框架函数

        /// <summary>
        /// 初始化Command
        /// </summary>
        private void InitializationCommand()
        {
            #region 命令绑定方法寄存器
            CloseCommand = new DelegateCommand(OnClose);
            ToggleModeCommand = new DelegateCommand(OnToggleMode);
            // The only command here with a can-execute predicate.
            ToggleStepModeCommand = new DelegateCommand(OnToggleStepMode, canExecute);
            StopCommand = new DelegateCommand(OnStop);
            JointCommand = new DelegateCommand(OnJoint);
            EnableCommand = new DelegateCommand(OnEnable);
            EmergencyStopCommand = new DelegateCommand(OnEmergencyStop);
            PointInstructionCommand = new DelegateCommand(OnPointInstructionCommand);
            #endregion
            #region 打开指令控制器
            this.OpenRobotInstructionCommand = new DelegateCommand(() =>
            {
                // Opens the instruction dialog non-modally, by its registered name and with no
                // parameters. Its result is ignored.
                _dialogService.Show("RobotInstruction", null, result =>
                    {

                    });
            });
            #endregion
            #region 方向控制指令

            PreviewMouseDown_LeftCommand = new DelegateCommand(OnPreviewMouseDown_LeftCommand);
            PreviewMouseUp_LeftCommand = new DelegateCommand(OnPreviewMouseUp_LeftCommand);
            PreviewMouseDown_UpCommand = new DelegateCommand(OnPreviewMouseDown_UpCommand);
            PreviewMouseUp_UPCommand = new DelegateCommand(OnPreviewMouseUp_UPCommand);
            PreviewMouseDown_DownCommand = new DelegateCommand(OnPreviewMouseDown_DownCommand);
            PreviewMouseUp_DownCommand = new DelegateCommand(OnPreviewMouseUp_DownCommand);
            PreviewMouseDown_RightCommand = new DelegateCommand(OnPreviewMouseDown_RightCommand);
            PreviewMouseUp_RightCommand = new DelegateCommand(OnPreviewMouseUp_RightCommand);
            #endregion
        }

        /// <summary>
        /// 将距离值转为数字型
        /// </summary>
        /// <returns></returns>
        private double GetDistanceValue()
        {

            // The Distance setter keeps this text between 0.1 and 1. 10.0 is returned only when
            // the text fails to parse.
            if (double.TryParse(Distance, out double result))
            {
                return result;
            }
            return 10.0;
        }
        private void MoveBendPoint(int modechange, int axisId, string motionDirection, double distance, bool flag)
        {
            // Pass-through to RobotManager. modechange is 1 or 2, chosen from MovementMode, and
            // flag is true on press and false on release.
            _robotManager.MoveBendPoint(modechange, axisId, motionDirection, distance, flag);

        }
        #region 虚拟IO读取
        private ObservableCollection<Analog> AnalogImport(string fileName)
        {
            try
            {
                // The path is built by plain string concatenation onto BaseDirectory, and the call
                // from OnDialogOpened reads VirtualInputAnalogs.io from the Monitor folder.
                var ioFilePath = AppDomain.CurrentDomain.BaseDirectory + "Monitor";
                return _analogStream.Import(new FileInfo(Path.Combine(ioFilePath, fileName + ".io")));
            }
            catch (Exception)
            {
                // Any read or parse failure gives an empty collection, so AnalysisIOSetting
                // changes nothing.
                return new ObservableCollection<Analog>();
            }
        }
        #endregion
        #region 解析IO端口信息至物料的相关端口信息;
        public void AnalysisIOSetting(ObservableCollection<Analog> VirtualInputAnalogs)
        {
            for (int i = 0; i < VirtualInputAnalogs.Count; i++)
            {
                // If a name appears twice, the later entry overwrites the earlier one.
                switch (VirtualInputAnalogs[i].Name)
                {
                    case "sensor1":
                        _actualValue1_IO = VirtualInputAnalogs[i].Index;
                        break;
                    case "sensor2":
                        _actualValue2_IO = VirtualInputAnalogs[i].Index;
                        break;
                    default:

                        break;

                }
            }
        }
        /// <summary>
        /// Default indices, kept when the IO file has no sensor1 or sensor2 entry.
        /// </summary>
        private int _actualValue1_IO = 1;
        private int _actualValue2_IO = 2;
        #endregion
        #endregion
        #endregion






    }
}
