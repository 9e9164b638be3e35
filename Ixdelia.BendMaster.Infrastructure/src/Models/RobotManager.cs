/*
 * Wraps one controller API object and exposes the robot's state as change-notifying properties,
 * along with commands that other code calls directly. StartRobotMonitor is the polling path. Every
 * 100 ms it reads the connection, alarm, speed, modes, servo, jog frame, analog inputs and joint
 * and Cartesian positions, and stores each in a property whose Prism SetProperty raises
 * PropertyChanged when the value differs. When the link is down, the same loop reconnects using
 * Robot.IPAddress, and a successful ConnectRobot swaps in a new Robot. The other methods map this
 * program's enums and strings to the API's enums, and read or write controller variables and IO
 * points; several pairs share one variable or point. Every call goes through the single shared obj
 * field.
 */
using Ixdelia.BendMaster.UI.Components;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using ObvaZo;
using System.Threading;
using System.Windows;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public class RobotManager : BindableBase
    {
        /// <summary>
        /// api接口对象
        /// </summary>
        public IxdeliaApiForPublic.IxdeliaApi_CLI obj =
             new IxdeliaApiForPublic.IxdeliaApi_CLI(null);

        public RobotManager()
        {

        }

        #region 属性绑定

        /// <summary>
        /// The backing field is public, so assigning it directly skips the change notification that
        /// the Robot setter raises. The monitor's reconnect path reads Robot.IPAddress, so the
        /// address must be set here before the loop can connect.
        /// </summary>
        public Robot _Robot = new Robot();
        /// <summary>
        /// 机器人属性
        /// </summary>
        public Robot Robot
        {
            get => _Robot;
            set => SetProperty(ref _Robot, value);
        }


        public void StartRobotMonitor()
        {
            // Never returns, so the caller has to run it on a thread it can give up. Each pass
            // takes one snapshot of the robot's state and then sleeps.
            while (true)
            {
                // Any exception from the API or a property setter is swallowed. A failing read
                // therefore skips the rest of that pass, and the loop tries again after the pause.
                try
                {

                    //机器人是否连接
                    IsConnected = obj.isConnected();

                    // While disconnected, nothing else is read, so every other property keeps its
                    // last polled value until the link returns.
                    if (IsConnected)
                    {
                        #region 机器人监控

                        //报警ID
                        AlarmID = ErrorId();

                        // With an alarm ID of 0 the text is left as it was, so AlarmStr keeps the
                        // previous alarm message after the alarm clears.
                        if (AlarmID != 0)
                        {
                            //获取到具体的错误代码
                            AlarmStr = ErrorString(AlarmID, "us-EN");
                        }

                        // 机器人速度百分比
                        RobotRunningSpeed = GetGlobalSpeed();

                        //模式
                        RobRunMode = GetRobotRunMode();

                        //单步运动or连续运动
                        RobMotionMode = GetRobotRunning();

                        //机器人上使能状态
                        RobServoState = GetServoOn();

                        //机器人当前坐标系
                        CurrSysCoord = GetSystemCoordSwitch();

                        //机器人额外轴当前值
                        RobActualValue = GetFingerBaseAndCurdata(2);

                        //机器人关节坐标实时位置
                        RobAPos = GetCurApos();

                        //机器人直角坐标实时位置
                        RobCPos = GetCurCpos();

                        #endregion
                    }
                    else
                    {
                        // 连接机器人
                        ConnectRobot(Robot.IPAddress);
                    }
                }
                catch (Exception)
                {
                }
                // The pause follows the connected branch, the reconnect branch and a swallowed
                // exception alike, so a failed reconnect is retried about ten times a second.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// 机器人连接状态
        /// </summary>
        private bool _isConnected = false;
        /// <summary>
        /// 机器人连接状态
        /// </summary>
        public bool IsConnected
        {
            get => _isConnected;
            // Set from isConnected() at the start of every monitor pass, so it can lag the real
            // link state by up to one pass.
            set => SetProperty(ref _isConnected, value);
        }

        /// <summary>
        /// 机器人报警ID
        /// </summary>
        private int _alarmID = 0;
        /// <summary>
        /// 机器人报警ID
        /// </summary>
        public int AlarmID
        {
            get { return _alarmID; }
            set { SetProperty(ref _alarmID, value); }
        }

        /// <summary>
        /// 报警码
        /// </summary>
        private string _alarmStr = "";
        /// <summary>
        /// 报警码内容
        /// </summary>
        public string AlarmStr
        {
            get => _alarmStr;
            set => SetProperty(ref _alarmStr, value);
        }

        /// <summary>
        /// 机器人当前速度
        /// </summary>
        private int _robotRunningSpeed = 0;
        /// <summary>
        /// 机器人当前速度
        /// </summary>
        public int RobotRunningSpeed
        {
            get { return _robotRunningSpeed; }
            set { SetProperty(ref _robotRunningSpeed, value); }
        }

        /// <summary>
        /// 机器人模式选择
        /// </summary>
        private RobotRunMode _robRunMode;
        /// <summary>
        /// 机器人模式选择
        /// </summary>
        public RobotRunMode RobRunMode
        {
            get { return _robRunMode; }
            set { SetProperty(ref _robRunMode, value); }
        }

        /// <summary>
        /// 单步运动or连续运动
        /// </summary>
        private MotionMode _robMotionMode;
        /// <summary>
        /// 单步运动or连续运动
        /// </summary>
        public MotionMode RobMotionMode
        {
            get { return _robMotionMode; }
            set { SetProperty(ref _robMotionMode, value); }
        }
        /// <summary>
        /// 机器人上下使能状态
        /// </summary>
        private ServoState _robServoState;
        /// <summary>
        /// 机器人上下使能状态
        /// </summary>
        public ServoState RobServoState
        {
            get { return _robServoState; }
            set { SetProperty(ref _robServoState, value); }
        }

        /// <summary>
        /// 当前机器人坐标系
        /// </summary>
        private string _currSysCoord = "";
        /// <summary>
        /// 当前机器人坐标系
        /// </summary>
        public string CurrSysCoord
        {
            // Holds one of the labels GetSystemCoordSwitch returns, including "错误" for an unmapped
            // frame.
            get => _currSysCoord;
            set => SetProperty(ref _currSysCoord, value);
        }

        /// <summary>
        /// 机器人额外轴实际值
        /// </summary>
        private List<double> _robActualValue = new List<double>();
        /// <summary>
        /// 机器人额外轴实际值
        /// </summary>
        public List<double> RobActualValue
        {
            get => _robActualValue;
            // SetProperty compares lists by reference. Every pass stores a freshly built list from
            // GetFingerBaseAndCurdata, so this raises a change each pass even when the values are
            // equal.
            set => SetProperty(ref _robActualValue, value);
        }

        /// <summary>
        /// 机器人关节坐标实时位置
        /// </summary>
        private List<double> _robAPos = new List<double>();
        /// <summary>
        /// 机器人关节坐标实时位置
        /// </summary>
        public List<double> RobAPos
        {
            get => _robAPos;
            set => SetProperty(ref _robAPos, value);
        }

        /// <summary>
        /// 机器人直角坐标实时位置
        /// </summary>
        private List<double> _robCPos = new List<double>();
        /// <summary>
        /// 机器人直角坐标实时位置
        /// </summary>
        public List<double> RobCPos
        {
            get => _robCPos;
            set => SetProperty(ref _robCPos, value);
        }
        #endregion

        /// <summary>
        /// 连接机器人
        /// </summary>
        /// <param name="RobotIP">机器人IP</param>
        /// <returns>是否连接成功</returns>
        public bool ConnectRobot(string RobotIP)
        {
            // On success, Robot is replaced by a new instance whose only set member is this
            // address, which raises the Robot change notification. On failure, Robot keeps its old
            // value, so the monitor loop keeps retrying the same address.
            var result = obj.connectToServer(RobotIP, true);

            // 如果连接成功
            if (result)
            {
                // 保存机器
                Robot = new Robot
                {
                    IPAddress = RobotIP,
                };
            }

            return result;
        }

        /// <summary>
        /// 清空报警
        /// </summary>
        public void ClearError()
        {
            // Only sends the clear request; call CheckClearError afterwards to read the
            // controller's answer.
            obj.E_ClearError();
        }

        /// <summary>
        /// 判断报警是否成功
        /// </summary>
        public bool CheckClearError()
        {
            return obj.E_CheckClearError();
        }

        public int ErrorId()
        {
            // Returns the raw ID; the monitor treats 0 as "no alarm" and only then skips the text
            // lookup.
            return obj.E_GetErrorId();
        }

        public string ErrorString(int ErrorId, string Language)
        {
            // The language tag is passed through unchanged; the monitor passes "us-EN".
            return obj.E_GetErrorString(ErrorId, Language);
        }

        /// <summary>
        /// 机器人上下伺服使能
        /// </summary>
        /// <param name="isOn"></param>
        public bool SetServoOn(bool isOn)
        {
            // true requests servo on and false servo off; the bool returned is the API's own
            // result.
            return obj.E_SetServoOn(isOn);
        }

        #region IO查看赋值
        /// <summary>
        /// 获取当前坐标系信息
        /// </summary>
        public string GetSystemCoordSwitch()
        {
            // Maps the API's jog frame to a Chinese label for display. These labels lack the
            // trailing 系 that SystemCoordSwitch expects, so they cannot be passed back to it
            // unchanged. Any frame not listed gives "错误".
            string currSystemCoord = null;
            E_CoordType_CLI Coord;
            Coord = obj.E_GetJogCoord();
            if (Coord == E_CoordType_CLI.axisCoord)
            {
                currSystemCoord = "关节坐标";
            }
            else if (Coord == E_CoordType_CLI.worldCoord)
            {
                currSystemCoord = "世界坐标";
            }
            else if (Coord == E_CoordType_CLI.toolCoord)
            {
                currSystemCoord = "工具坐标";
            }
            else if (Coord == E_CoordType_CLI.usrCoord)
            {
                currSystemCoord = "用户坐标";
            }
            else
            {
                currSystemCoord = "错误";
            }
            return currSystemCoord;
        }

        /// <summary>
        /// 定时查看额外轴的位置和手指当前值
        /// </summary>
        /// <returns></returns>
        public List<double> GetFingerBaseAndCurdata(int FingerCurIO)
        {
            // Reads two analog inputs starting at the given index into a new list. The list holds
            // whatever the API adds and stays empty if it adds nothing.
            List<double> IOValue = new List<double>();
            obj.E_GetIOValue(FingerCurIO, E_IOType_CLI.AI, 2, ref IOValue);
            return IOValue;
        }
        /// <summary>
        /// 查看DI信号
        /// </summary>
        /// <returns></returns>
        public List<double> DICheck(int count)
        {
            // This reader and the six below differ only in IO type. Each starts at index 1, reads
            // count points into a fresh list and returns it, empty if the API adds nothing.
            List<double> IOValue = new List<double>();
            obj.E_GetIOValue(1, E_IOType_CLI.DI, count, ref IOValue);
            return IOValue;
        }
        /// <summary>
        /// 查看DO信号
        /// </summary>
        /// <returns></returns>
        public List<double> DOCheck(int count)
        {
            List<double> IOValue = new List<double>();
            obj.E_GetIOValue(1, E_IOType_CLI.DO, count, ref IOValue);
            return IOValue;
        }
        /// <summary>
        /// 查看AI信号
        /// </summary>
        /// <returns></returns>
        public List<double> AICheck(int count)
        {
            List<double> IOValue = new List<double>();
            obj.E_GetIOValue(1, E_IOType_CLI.AI, count, ref IOValue);
            return IOValue;
        }

        /// <summary>
        /// 查看仿真AI信号
        /// </summary>
        /// <returns></returns>
        public List<double> SimAICheck(int count)
        {
            List<double> IOValue = new List<double>();
            obj.E_GetIOValue(1, E_IOType_CLI.SIM_AI, count, ref IOValue);
            return IOValue;
        }

        /// <summary>
        /// 查看仿真AO信号
        /// </summary>
        /// <returns></returns>
        public List<double> SImAOCheck(int count)
        {
            List<double> IOValue = new List<double>();
            obj.E_GetIOValue(1, E_IOType_CLI.SIM_AO, count, ref IOValue);
            return IOValue;
        }
        /// <summary>
        /// 查看仿真DI信号
        /// </summary>
        /// <returns></returns>
        public List<double> SimDICheck(int count)
        {
            List<double> IOValue = new List<double>();
            obj.E_GetIOValue(1, E_IOType_CLI.SIM_DI, count, ref IOValue);
            return IOValue;
        }

        /// <summary>
        /// 查看仿真DO信号
        /// </summary>
        /// <returns></returns>
        public List<double> SimDOCheck(int count)
        {
            List<double> IOValue = new List<double>();
            obj.E_GetIOValue(1, E_IOType_CLI.SIM_DO, count, ref IOValue);
            return IOValue;
        }

        /// <summary>
        /// 设置IO信号
        /// </summary>
        /// <param name="IOIndex">IO信号的起始地址</param>
        /// <param name="IOType">IO类型</param>
        /// <param name="dataIn">设定值</param>
        /// <returns></returns>
        public bool SetIOValue(int IOIndex, string IOType, List<double> dataIn)
        {
            // A type string not listed here falls back to digital input (DI). Matching is
            // case-sensitive.
            E_IOType_CLI EIOType = E_IOType_CLI.DI;
            switch (IOType)
            {
                case "DI":
                    EIOType = E_IOType_CLI.DI;
                    break;
                case "DO":
                    EIOType = E_IOType_CLI.DO;
                    break;
                case "AI":
                    EIOType = E_IOType_CLI.AI;
                    break;
                case "SimDI":
                    EIOType = E_IOType_CLI.SIM_DI;
                    break;
                case "SimDO":
                    EIOType = E_IOType_CLI.SIM_DO;
                    break;
                case "SimAI":
                    EIOType = E_IOType_CLI.SIM_AI;
                    break;
                case "SimAO":
                    EIOType = E_IOType_CLI.SIM_AO;
                    break;
            }
            //set the robot IO value
            return obj.E_SetIOValue(IOIndex, EIOType, dataIn);
        }

        /// <summary>
        /// 程序动作结束控制方式
        /// </summary>
        public void RobotProgramEndStop()
        {
            // Writes 1 to simulated digital output 10, the same point ReadCycleStop reads back.
            List<double> dataIn = new List<double> { 1 };
            obj.E_SetIOValue(10, E_IOType_CLI.SIM_DO, dataIn);
        }

        /// <summary>
        /// 判断是否到达剪切位置
        /// </summary>
        /// <returns></returns>
        public List<double> ReadCycleStop()
        {
            List<double> IOValue = new List<double>();
            // Reads that one point; it holds 1 once RobotProgramEndStop has written it, until
            // something else changes it.
            obj.E_GetIOValue(10, E_IOType_CLI.SIM_DO, 1, ref IOValue);
            return IOValue;
        }

        #endregion

        #region 程序加载，切换位置，速度，坐标系

        /// <summary>
        /// 加载工程中的程序
        /// </summary>
        /// <param name="Program">程序名称</param>
        /// <param name="Project">工程名称Project</param>
        /// <returns></returns>
        public string LoadControllerProgram(string Program, string Project)
        {
            var program = Program;
            var project = "AMainNew";
            // The result is a Chinese status message rather than a bool: the success text when
            // E_LoadProgame returns true, otherwise text asking the user to check the program
            // name.
            string message = null;
            if (program == null && project == null)
            {
                message = "程序名称为空";
            }
            else if (obj.E_LoadProgame(program, project) == true)
            {
                message = "加载程序成功";
            }
            else
            {
                message = "加载程序失败，请检查程序名称是否正确";
            }
            return message;
        }

        /// <summary>
        /// 机器人模式切换
        /// </summary>
        /// <param name="SystemModeChoose">机器人手动模式，自动模式或自动内部模式</param>
        public void RobotRunModeChange(int SystemModeChoose)
        {
            // 0 selects manual, 1 auto and 2 remote. Any other number sends nothing and leaves the
            // mode as it was.
            switch (SystemModeChoose)
            {
                case 0:
                    obj.E_SetSysMode(E_SysModeType_CLI.manualMode);
                    break;
                case 1:
                    obj.E_SetSysMode(E_SysModeType_CLI.autoMode);
                    break;
                case 2:
                    obj.E_SetSysMode(E_SysModeType_CLI.remoteMode);
                    break;
            }

        }

        /// <summary>
        /// 机器人切换连续和单步运动
        /// </summary>
        /// <param name="motionMode">连续运动or点动运动</param>
        public void RobotRuningchange(MotionMode motionMode)
        {
            // Anything other than sustain, including Unknown, falls back to step mode.
            switch (motionMode)
            {
                case MotionMode.step:
                    obj.E_SetRunMode(E_RunModeType_CLI.step);
                    break;
                case MotionMode.sustain:
                    obj.E_SetRunMode(E_RunModeType_CLI.sustain);
                    break;
                default:
                    obj.E_SetRunMode(E_RunModeType_CLI.step);
                    break;
            }
        }

        /// <summary>
        /// 机器人启动
        /// </summary>
        public void ProgRun()
        {
            obj.E_ProgRun();
        }

        /// <summary>
        /// 机器人停止
        /// </summary>
        public void ProgStop()
        {
            obj.E_ProgStop();
        }

        /// <summary>
        /// 读取物料制弯完成标志变量
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string ReadSingleProgRunTimeFlag(string name)
        {
            string RunTimeFlag = string.Empty;

            // Reads the fixed variable "WorkPieceTime", the flag that GetSingleProgRunTime and
            // SetWorkPieceProcessTimeRead set back to "false". The text stays empty if the API
            // does not fill it.
            obj.E_GetVarValue(E_VarType_CLI.OtherType, "WorkPieceTime", E_ScopeType_CLI.local, ref RunTimeFlag);

            return RunTimeFlag;
        }
        /// <summary>
        /// 使用此方法获取制弯时间，同时将物料加工完成标志变量为false
        /// </summary>
        /// <param name="name">变量的名称</param>
        /// <returns></returns>

        public string GetSingleProgRunTime(string name)
        {
            string RunTime = string.Empty;
            // Reads "WorkPieceProcessTime" before clearing "WorkPieceTime" to "false", so the time
            // is captured before the finished flag is reset. GetRemainingBlankNumber is what
            // resets "WorkPieceProcessTime" itself.
            obj.E_GetVarValue(E_VarType_CLI.OtherType, "WorkPieceProcessTime", E_ScopeType_CLI.local, ref RunTime);
            obj.E_SetVarValue(E_VarType_CLI.OtherType, "WorkPieceTime", "false", E_ScopeType_CLI.local);
            return RunTime;
        }

        /// <summary>
        /// 读取那条线还是空白的标志
        /// </summary>
        /// <param name="name">变量名称</param>
        /// <returns></returns>
        public string GetRemainingBlankFlag(string name = "WorkPieceRead")
        {
            string BlankFlag = string.Empty;
            // With the default name, this reads the same "WorkPieceRead" variable that
            // ReadPickFlag and SetReadPickFlag use when given that name.
            obj.E_GetVarValue(E_VarType_CLI.OtherType, name, E_ScopeType_CLI.local, ref BlankFlag);
            return BlankFlag;
        }

        /// <summary>
        /// Pulls the integer between the marker "INT$$" and the next comma, e.g. "a,INT$$12,b"
        /// gives 12. Null or empty input, a missing marker, no comma after it, or text int.TryParse
        /// rejects all give -1, so a real value of -1 looks the same as a failure.
        /// </summary>
        public int ExtractIntFromString(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return -1;
            }

            int intMarkerIndex = input.IndexOf("INT$$");
            if (intMarkerIndex == -1)
            {
                return -1;
            }

            // For "INT$$12,x" the marker sits at 0, so startIndex is 5 and commaIndex is 7, giving
            // Substring(5, 2) = "12".
            int startIndex = intMarkerIndex + "INT$$".Length;
            int commaIndex = input.IndexOf(",", startIndex);
            if (commaIndex == -1)
            {
                return -1;
            }

            string intValueStr = input.Substring(startIndex, commaIndex - startIndex);
            if (int.TryParse(intValueStr, out int result))
            {
                return result;
            }

            return -1;
        }

        /// <summary>
        /// Splits on every comma and parses the field at index 2, e.g. "a,b,3.5" gives 3.5. Fewer
        /// than three fields, null, empty or an unparsable field all give -1. double.TryParse here
        /// follows the current culture's number format.
        /// </summary>
        public double ExtractSecondNumberAsDouble(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return -1;
            }

            string[] parts2 = input.Split(',');
            if (parts2.Length < 3)
            {
                return -1;
            }

            // 尝试将字符串转换为double
            if (double.TryParse(parts2[2], out double result))
            {
                return result;
            }

            return -1;
        }

        /// <summary>
        /// 机械手进行“读料”--机器人存储各料框状态的标志抓取每次抓取后的料框状态
        /// </summary>
        /// <param name="name1">“Pick”机器人当前要去取的料区码垛状态，可能值为</param>
        /// <param name="name2">“Picked”机器人当前要去取的料区码垛状态，可能值为</param>
        /// <returns></returns>
        public List<int> GetRemainingBlankNumber(string name1 = "Pick", string name2 = "Picked")
        {
            // Reads both named variables, then writes "false" to "WorkPieceProcessTime" as a side
            // effect before parsing. The result always has two entries in the order [Pick,
            // Picked], each -1 when its text has no "INT$$n," part.
            List<int> BlankNumber = new List<int>();
            string Pick = string.Empty;
            string Picked = string.Empty;
            obj.E_GetVarValue(E_VarType_CLI.OtherType, name1, E_ScopeType_CLI.local, ref Pick);
            obj.E_GetVarValue(E_VarType_CLI.OtherType, name2, E_ScopeType_CLI.local, ref Picked);
            obj.E_SetVarValue(E_VarType_CLI.OtherType, "WorkPieceProcessTime", "false", E_ScopeType_CLI.local);

            BlankNumber.Add(ExtractIntFromString(Pick));
            BlankNumber.Add(ExtractIntFromString(Picked));

            return BlankNumber;
        }
        /// <summary>
        /// 手指随动位移补偿(设置手指随动位移补偿)
        /// </summary>
        /// <param name="finger1IO">1#手指补偿IO地址</param>
        /// <param name="finger2IO">#2手指补偿IO地址</param>
        public void FingerCompensation(List<double> fingerCompensate, int finger1IO, int finger2IO)
        {
            // Writes the whole list in one call to simulated analog inputs starting at finger1IO.
            obj.E_SetIOValue(finger1IO, E_IOType_CLI.SIM_AI, fingerCompensate);
        }

        /// <summary>
        /// 获取手指当前补偿值
        /// </summary>
        /// <returns></returns>
        public List<double> GetFingerCompensation()
        {
            List<double> IOValue = new List<double>();
            // Reads two analog inputs starting at index 1, one below the index 2 the monitor reads
            // through GetFingerBaseAndCurdata.
            obj.E_GetIOValue(1, E_IOType_CLI.AI, 2, ref IOValue);
            return IOValue;
        }

        /// <summary>
        /// 金属材料偏移量设置
        /// </summary>
        /// <param name="IOIndex">地址</param>
        /// <param name="MetalOffset">偏移值</param>
        /// <returns></returns>
        public bool SetMetalOffset(int IOIndex, List<double> MetalOffset)
        {
            // Writes the list to simulated analog inputs starting at IOIndex and returns the API's
            // result.
            return obj.E_SetIOValue(IOIndex, E_IOType_CLI.SIM_AI, MetalOffset);
        }

        /// <summary>
        /// 当前程序状态
        /// </summary>
        /// <returns></returns>
        public string CurProgramRunStatus()
        {
            // Returns the text form of whatever status value the API reports.
            return obj.E_GetCurProgramRunStatus().ToString();
        }


        /// <summary>
        /// 获取当前运行的机器人程序名字
        /// </summary>
        public string GetCurProgramName()
        {
            E_ROB_PROGNAME_CLI RobProgName = new E_ROB_PROGNAME_CLI();
            // The struct is filled through ref; only its exeprogramName member is returned, as a
            // string.
            obj.E_GetCurProgramName(ref RobProgName);
            return RobProgName.exeprogramName.ToString();
        }

        /// <summary>
        /// 机器人速度设定
        /// </summary>
        /// <param name="speed">机器人速度</param>
        public void SetGlobalSpeed(int speed)
        {
            // MovHomePont(List) also calls this to set speed 20 before its move.
            obj.E_SetGlobalSpeed(speed);
        }

        /// <summary>
        /// 机器人系统坐标切换
        /// </summary>
        /// <param name="Coord">坐标系名称</param>
        public void SystemCoordSwitch(string Coord)
        {
            // Only these three exact labels switch the jog frame. Any other string, including the
            // labels GetSystemCoordSwitch returns, leaves the frame unchanged.
            if (Coord == "世界坐标系")
            {
                obj.E_SetJogCoord(E_CoordType_CLI.worldCoord);
            }
            else if (Coord == "工具坐标系")
            {
                obj.E_SetJogCoord(E_CoordType_CLI.toolCoord);
            }
            else if (Coord == "关节坐标系")
            {
                obj.E_SetJogCoord(E_CoordType_CLI.axisCoord);
            }
        }

        /// <summary>
        /// 关节运动和微动
        /// </summary>
        /// <param name="modechange">点动or微动</param>
        /// <param name="axisId">机器人坐标的轴数</param>
        /// <param name="MotionDistention">机器人运动方向</param>
        /// <param name="Distance">机器人微动位移量</param>
        /// <param name="flag">机器人点动一直运动</param>
        /// <returns></returns>
        public bool MoveBendPoint(int modechange, int axisId, string MotionDistention, double Distance, bool flag)
        {
            // The direction starts as negative, so any string other than "+" moves in the negative
            // direction.
            E_DistentionType_CLI BendingMoveDirection = E_DistentionType_CLI.negative;
            bool result = false;
            //运动方向
            if (MotionDistention == "+")
            {
                BendingMoveDirection = E_DistentionType_CLI.forward;
            }
            else if (MotionDistention == "-")
            {
                BendingMoveDirection = E_DistentionType_CLI.negative;
            }
            // 运行模式 点动
            if (modechange == 1)
            {
                // modechange 1 jogs and 2 micro-moves by Distance; any other value sends no
                // command and returns false.
                result = obj.E_JogMotion(axisId, BendingMoveDirection, flag);
            }
            // 运行模式 微动
            else if (modechange == 2)
            {
                result = obj.E_JogMicroMotion(axisId, BendingMoveDirection, Distance, flag);
            }
            return result;
        }

        /// <summary>
        /// 示教点位置
        /// </summary>
        /// <param name="BendingPoint">当前要示教的点位位置</param>
        /// <returns></returns>
        public bool TeachBendPoint(string BendingPoint)
        {
            return obj.E_TeachPoint(BendingPoint, (E_ScopeType_CLI)3);
        }

        public int MovHomePont()
        {
            // Only the job ID of the returned joint-move job is passed back to the caller.
            var Id = obj.E_MovJ("t_g.HomePoint", "", "Rel", "t_s.C200", "", "t_s.WOrld", "", null, 5.0, true);
            return Id.m_jobID;
        }

        /// <summary>
        /// 上料位置重置
        /// </summary>
        /// <param name="Picked"></param>
        /// <param name="Pick"></param>
        /// <param name="Pick_Area_Flag"></param>
        /// <param name="PickArea"></param>
        public void ResetPickNum(string Picked, string Pick, string Pick_Area_Flag, string PickArea, string AFirstPick, string BFirstPick, string CFirstPick, string DFirstPick)
        {
            // Zeroes Picked and Pick, stores PickArea in the area variable, then sets all four
            // first-pick flags to "true". ResetMaterialPick makes the same first three writes
            // without touching the flags.
            obj.E_SetVarValue(E_VarType_CLI.intType, Picked, "0", E_ScopeType_CLI.local);
            obj.E_SetVarValue(E_VarType_CLI.intType, Pick, "0", E_ScopeType_CLI.local);
            obj.E_SetVarValue(E_VarType_CLI.intType, Pick_Area_Flag, PickArea, E_ScopeType_CLI.local);
            obj.E_SetVarValue(E_VarType_CLI.OtherType, AFirstPick, "true", E_ScopeType_CLI.local);
            obj.E_SetVarValue(E_VarType_CLI.OtherType, BFirstPick, "true", E_ScopeType_CLI.local);
            obj.E_SetVarValue(E_VarType_CLI.OtherType, CFirstPick, "true", E_ScopeType_CLI.local);
            obj.E_SetVarValue(E_VarType_CLI.OtherType, DFirstPick, "true", E_ScopeType_CLI.local);
        }

        /// <summary>
        /// 获取弯曲偏移值
        /// </summary>
        /// <param name="BendingOffsetFlag"></param>
        /// <returns></returns>
        public string GetingBendingOffsetSendFlag(string BendingOffsetFlag)
        {
            string BendingOffsetSendFlag = "";
            // GetingBendingOffsetSendFlag and BendingOffsetSendFlag make this same read, and
            // SetingBendingOffsetSendFlag writes "true" to the same variable.
            obj.E_GetVarValue(E_VarType_CLI.OtherType, BendingOffsetFlag, E_ScopeType_CLI.local, ref BendingOffsetSendFlag);
            return BendingOffsetSendFlag;
        }

        /// <summary>
        /// 弯曲偏置传输
        /// </summary>
        /// <param name="BendingOffsetFlag"></param>
        /// <returns></returns>
        public void SetingBendingOffsetSendFlag(string BendingOffsetFlag)
        {
            // After this write, both reader methods return "true" until something else changes the
            // variable.
            obj.E_SetVarValue(E_VarType_CLI.OtherType, BendingOffsetFlag, "true", E_ScopeType_CLI.local);
        }


        /// <summary>
        /// 获取所有返回值
        /// </summary>
        /// <param name="Pick"></param>
        /// <param name="Picked"></param>
        /// <param name="RobTOSysPickArea"></param>
        /// <returns></returns>
        public List<string> GetRobReturnData(string Pick, string Picked, string RobTOSysPickArea)
        {
            // The result order is fixed: Pick, Picked, then pick area. An entry stays null if the
            // API leaves its value unset.
            string PickValue = null; string PickedValue = null; string PickAreaValue = null;
            List<string> RobReturnData = new List<string>();
            obj.E_GetVarValue(E_VarType_CLI.intType, Pick, E_ScopeType_CLI.local, ref PickValue);
            obj.E_GetVarValue(E_VarType_CLI.intType, Picked, E_ScopeType_CLI.local, ref PickedValue);
            obj.E_GetVarValue(E_VarType_CLI.intType, RobTOSysPickArea, E_ScopeType_CLI.local, ref PickAreaValue);
            RobReturnData.AddRange(new List<string>() { PickValue, PickedValue, PickAreaValue });
            return RobReturnData;
        }


        /// <summary>
        /// 弯曲偏置状态【已经完成传输】
        /// </summary>
        /// <param name="BendingOffsetFlag"></param>
        /// <returns></returns>
        public string BendingOffsetSendFlag(string BendingOffsetFlag)
        {
            string BendingOffsetSendFlag = "";
            obj.E_GetVarValue(E_VarType_CLI.OtherType, BendingOffsetFlag, E_ScopeType_CLI.local, ref BendingOffsetSendFlag);
            return BendingOffsetSendFlag;
        }



        /// <summary>
        /// 机械手读取料框空白数量
        /// </summary>
        /// <param name="ABlankNumber">A空白料框数量</param>
        /// <param name="BBLankNumber">B空白料框数量</param>
        /// <param name="CBlankNumber">C空白料框数量</param>
        /// <param name="DBlankNumber">D空白料框数量</param>
        /// <param name="ABlankIO">ABlankIO地址</param>
        /// <param name="BBlankIO">ABlankIO地址</param>
        /// <param name="CBlankIO">ABlankIO地址</param>
        /// <param name="DBlankIO">ABlankIO地址</param>
        /// <param name="ABlankSpace">A区域空白侧厚度</param>
        /// <param name="BBlankSpace">B区域空白侧厚度</param>
        /// <param name="CBlankSpace">C区域空白侧厚度</param>
        /// <param name="DBlankSpace">D区域空白侧厚度</param>
        /// <param name="ABlabkSpaceIO">A空白侧IO文件</param>
        /// <param name="BBlabkSpaceIO">B空白侧IO文件</param>
        /// <param name="CBlabkSpaceIO">C空白侧IO文件</param>
        /// <param name="DBlabkSpaceIO">D空白侧IO文件</param>
        public void BlankNumber(double ABlankNumber, double BBLankNumber, double CBlankNumber, double DBlankNumber,
                                int ABlankIO, int BBlankIO, int CBlankIO, int DBlankIO, double ABlankSpace,
                                double BBlankSpace, double CBlankSpace, double DBlankSpace, int ABlabkSpaceIO, int BBlabkSpaceIO,
                                int CBlabkSpaceIO, int DBlabkSpaceIO)
        {

            // The four counts go out in one write starting at ABlankIO, and the four thicknesses
            // in one write starting at ABlabkSpaceIO, each in area order A, B, C, D.
            List<double> numberList = new List<double> { ABlankNumber, BBLankNumber, CBlankNumber, DBlankNumber }; //将任意数存放至列表
            List<double> spaceList = new List<double> { ABlankSpace, BBlankSpace, CBlankSpace, DBlankSpace }; //将任意数存放至列表

            //发送空白数量
            obj.E_SetIOValue(ABlankIO, E_IOType_CLI.SIM_AI, numberList);
            //发送空白侧厚度
            obj.E_SetIOValue(ABlabkSpaceIO, E_IOType_CLI.SIM_AI, spaceList);

        }

        /// <summary>
        /// 获取取料标志
        /// </summary>
        /// <param name="WorkPieceRead"></param>
        /// <returns></returns>
        public string ReadPickFlag(string WorkPieceRead)
        {
            string BlankFlag = null;
            // Returns null if the API leaves the value unset; SetReadPickFlag writes "false" to
            // the same variable.
            obj.E_GetVarValue(E_VarType_CLI.OtherType, WorkPieceRead, E_ScopeType_CLI.local, ref BlankFlag);
            return BlankFlag;
        }

        /// <summary>
        /// 发送取料标志
        /// </summary>
        /// <param name="WorkPieceRead"></param>
        public void SetReadPickFlag(string WorkPieceRead)
        {
            obj.E_SetVarValue(E_VarType_CLI.OtherType, WorkPieceRead, "false", E_ScopeType_CLI.local);

        }

        /// <summary>
        /// 机器人传输制弯时间
        /// </summary>
        /// <param name="WorkPieceProcessTime"></param>
        /// <returns></returns>
        public double WorkPieceProcessTime(string WorkPieceProcessTime)
        {
            string time = null;
            double oldTime = 0;
            obj.E_GetVarValue(E_VarType_CLI.OtherType, WorkPieceProcessTime, E_ScopeType_CLI.local, ref time);
            // Any text that is not a number in the current culture, such as "false", falls back
            // to 0, and so does null.
            if (time != null)
                double.TryParse(time, out oldTime);
            return oldTime;
        }

        /// <summary>
        /// 机器人传输制弯时间是否发送传输
        /// </summary>
        /// <param name="WorkPieceTime"></param>
        /// <returns></returns>
        public string GetWorkPieceProcessTimeRead(string WorkPieceTime)
        {
            string WorkPieceProcessTimeRead = null;
            // Reads the flag that SetWorkPieceProcessTimeRead clears to "false".
            obj.E_GetVarValue(E_VarType_CLI.OtherType, WorkPieceTime, E_ScopeType_CLI.local, ref WorkPieceProcessTimeRead);
            return WorkPieceProcessTimeRead;
        }

        /// <summary>
        /// 制弯时间取消已发送状态
        /// </summary>
        /// <param name="WorkPieceTime"></param>
        public void SetWorkPieceProcessTimeRead(string WorkPieceTime)
        {
            obj.E_SetVarValue(E_VarType_CLI.OtherType, WorkPieceTime, "false", E_ScopeType_CLI.local);
        }

        #endregion

        #region 机器人状态
        /// <summary>
        /// 机器人的上下伺服状态
        /// </summary>
        /// <returns></returns>
        public ServoState GetServoOn()
        {
            // ServoOn and ServoOff map one to one; every other API value gives UnknownStatus.
            ServoState currentServoState = ServoState.UnknownStatus;
            var servo = obj.E_GetServoOn();
            if (servo == E_ServoStatusType_CLI.ServoOn)
            {
                currentServoState = ServoState.ServoOn;
            }
            else if (servo == E_ServoStatusType_CLI.ServoOff)
            {
                currentServoState = ServoState.ServoOff;
            }
            else
            {
                currentServoState = ServoState.UnknownStatus;
            }
            return currentServoState;
        }
        /// <summary>
        /// 机器人模式状态
        /// </summary>
        /// <returns></returns>
        public RobotRunMode GetRobotRunMode()
        {
            // mutil and any value not listed both leave the result as Unknown.
            RobotRunMode RobRunMode = RobotRunMode.Unknown;
            var robmode = obj.E_GetSysMode();
            if (robmode == E_SysModeType_CLI.manualMode)
            {
                RobRunMode = RobotRunMode.Manual;
            }
            else if (robmode == E_SysModeType_CLI.autoMode)
            {
                RobRunMode = RobotRunMode.Auto;
            }
            else if (robmode == E_SysModeType_CLI.remoteMode)
            {
                RobRunMode = RobotRunMode.Remote;
            }
            else if (robmode == E_SysModeType_CLI.mutil)
            {
                RobRunMode = RobotRunMode.Unknown;
            }
            return RobRunMode;
        }

        /// <summary>
        /// 机器人单步运动还是连续运动
        /// </summary>
        /// <returns></returns>
        public MotionMode GetRobotRunning()
        {
            //构造一个返回结果
            MotionMode MotionMode = MotionMode.Unknown;
            // step and sustain map directly; any other API value gives Unknown.
            var RobRun = obj.E_GetCurRunMode();
            if (RobRun == E_RunModeType_CLI.step)
            {
                MotionMode = MotionMode.step;
            }
            else if (RobRun == E_RunModeType_CLI.sustain)
            {
                MotionMode = MotionMode.sustain;
            }
            else
            {
                MotionMode = MotionMode.Unknown;
            }
            return MotionMode;
        }

        /// <summary>
        /// 获取当前机器人位置-关节坐标
        /// </summary>
        /// <returns></returns>
        public List<double> GetCurApos()
        {
            E_ROB_POS_CLI robotPos = new E_ROB_POS_CLI();
            // The monitor stores this joint posValue list in RobAPos, and IsHomePoint compares its
            // first six entries.
            robotPos = obj.E_GetCurJPos();
            return robotPos.posValue;
        }

        /// <summary>
        /// 获取当前机器人位置-世界坐标
        /// </summary>
        /// <returns></returns>
        public List<double> GetCurCpos()
        {
            E_ROB_POS_CLI robotPos = new E_ROB_POS_CLI();
            // The monitor stores this world-frame posValue list in RobCPos, and IsSafeArea checks
            // its first three entries.
            robotPos = obj.E_GetCurWPos();
            return robotPos.posValue;
        }
        /// <summary>
        /// 机器人折弯完成检测
        /// </summary>
        /// <returns></returns>
        public List<double> BrakeBendingStep()
        {
            List<double> IOValue = new List<double>();
            // Reads one value from simulated analog output 3.
            obj.E_GetIOValue(3, E_IOType_CLI.SIM_AO, 1, ref IOValue);
            return IOValue;
        }
        /// <summary>
        /// 机器人程序状态
        /// </summary>
        /// <returns></returns>
        public RobotStatus GetProgramState()
        {
            List<double> IOValue = new List<double> { };
            // Reads digital output 1. A first value of exactly 1 means Stopped, any other value
            // means Running, and an empty read gives UnknownStatus.
            obj.E_GetIOValue(1, E_IOType_CLI.DO, 1, ref IOValue);
            if (IOValue.Count > 0)
            {
                if (IOValue[0] == 1)
                {
                    //程序运行结束
                    return RobotStatus.Stopped;
                }
                else
                {
                    //程序正在运行中
                    return RobotStatus.Running;
                }
            }

            return RobotStatus.UnknownStatus;
        }

        /// <summary>
        /// 获取机器人速度
        /// </summary>
        public int GetGlobalSpeed()
        {
            // The first read is discarded and the next three must match exactly. Example: 50, 50,
            // 50 returns 50, while 50, 50, 49 shows the message and returns -1.
            obj.E_GetGlobalSpeed();
            int s1 = obj.E_GetGlobalSpeed();
            int s2 = obj.E_GetGlobalSpeed();
            int s3 = obj.E_GetGlobalSpeed();
            if (s1 == s2 && s2 == s3)
                return s1;

            // MessageBox.Show blocks the calling thread until the box is closed. When this runs
            // inside StartRobotMonitor, polling halts until then, and RobotRunningSpeed is then
            // set to -1.
            MessageBox.Show("机器人速度读取不稳定，请重试");
            return -1;
        }

        /// <summary>
        /// 机器人急停判断
        /// </summary>
        /// <returns></returns>
        public List<double> IsBendingLimitStop()
        {
            List<double> IOValue = new List<double>();
            // Reads one value from simulated digital output 1.
            obj.E_GetIOValue(1, E_IOType_CLI.SIM_DO, 1, ref IOValue);
            return IOValue;
        }

        /// <summary>
        /// 取消配料的占用
        /// </summary>
        /// <param name="Picked"></param>
        /// <param name="Pick"></param>
        /// <param name="Pick_Area_Flag"></param>
        /// <param name="PickArea"></param>
        public void ResetMaterialPick(string Picked, string Pick, string Pick_Area_Flag, string PickArea)
        {
            // These are the same three writes that open ResetPickNum.
            obj.E_SetVarValue(E_VarType_CLI.intType, Picked, "0", E_ScopeType_CLI.local);
            obj.E_SetVarValue(E_VarType_CLI.intType, Pick, "0", E_ScopeType_CLI.local);
            obj.E_SetVarValue(E_VarType_CLI.intType, Pick_Area_Flag, PickArea, E_ScopeType_CLI.local);
        }

        /// <summary>
        /// 判断机器人当前位置是否在Home位置
        /// </summary>
        /// <param name="HomePoint"></param>
        /// <returns></returns>
        public bool IsHomePoint(List<double> HomePoint)
        {
            // Checks the first six joints; each must be within 4 of HomePoint. Example: current 10
            // against home 13 differs by 3 and passes, while 18 differs by 8 and returns false at
            // once. Both lists need at least six entries or the indexing throws.
            bool BHomePoint = false;
            List<double> CurApos = GetCurApos();
            for (int i = 0; i < 6; i++)
            {
                if (Math.Abs(CurApos[i] - HomePoint[i]) <= 4)
                {
                    BHomePoint = true;
                }
                else
                {
                    BHomePoint = false;
                    break;
                }
            }
            return BHomePoint;
        }

        /// <summary>
        /// 机器人关节运动到Home位置
        /// </summary>
        /// <param name="homPos">Home点关节坐标</param>
        /// <returns>运动任务ID</returns>
        public int MovHomePont(List<double> homPos)
        {
            E_ROB_POS_CLI PosTemp = new E_ROB_POS_CLI();

            // posType 0 marks joint values, and posCfg gets seven zero entries.
            PosTemp.posType = 0; //0为关节坐标
            PosTemp.posCfg.AddRange(new int[7]);

            // posValue always gets 16 entries: the home values first, then zeros. A six-joint home
            // list is padded with ten zeros, and entries past the sixteenth are ignored.
            for (int i = 0; i < 16; i++)
            {
                if (homPos.Count - 1 >= i)
                {
                    PosTemp.posValue.Add(homPos[i]);
                }
                else
                {
                    PosTemp.posValue.Add(0);
                }
            }

            // 关节运动设置关节运动速度
            E_ROB_SPEED_CLI m_speedTemp = new E_ROB_SPEED_CLI();

            // The move's own speed and zone go in with the E_MovJ2 call, apart from the global
            // speed of 20 set below.
            m_speedTemp.m_Per = 100;
            m_speedTemp.m_Tcp = 1000;
            m_speedTemp.m_ori = 360;            //工具姿态变化速度,单位:度/s
            m_speedTemp.m_exj_l = 360;          //外部轴-直线速度,单位:mm/s
            m_speedTemp.m_exj_r = 180;          //外部轴-旋转速度,单位:度/s

            // 区域信息
            E_ROB_ZONE_CLI zoneTemp = new E_ROB_ZONE_CLI();
            zoneTemp.m_ZoneType = 0;
            zoneTemp.m_Per = 20;
            zoneTemp.m_dis = 20;
            zoneTemp.m_vConst = 0;

            // 切换系统模式
            obj.E_SetSysMode((E_SysModeType_CLI)5);
            // 使能点动
            obj.E_SetJogEnable(true);
            // 上伺服
            obj.E_SetServoOn(true);
            // 权限获取
            obj.E_AcquirePermit();
            // 开始运动
            obj.E_MotionStart();
            // 设置速度
            SetGlobalSpeed(20);
            // 等待10ms
            Thread.Sleep(10);
            // 执行运动
            var jobId = obj.E_MovJ2(PosTemp, m_speedTemp, zoneTemp, 0, 0, 0, null, 0, true);

            obj.E_GetCurMovCmdSts();

            // Every call runs the full setup first: system mode, jog enable, servo-on request,
            // permit, motion start, global speed 20 and a 10 ms pause. Calling this therefore also
            // leaves the global speed at 20.
            return jobId.m_jobID;
        }

        /// <summary>
        /// 判断机器人当前位置是否在安全区域内
        /// </summary>
        /// <param name="homPosLimt">各方向的上下限</param>
        /// <returns></returns>
        public bool IsSafeArea(List<double> homPosLimt)
        {
            // homPosLimt holds [low, high] pairs for the first three Cartesian values at indices
            // 0–1, 2–3 and 4–5. A value equal to a limit counts as outside, so with limits 0 and
            // 100, x = 100 gives false. This needs six limits and three position entries.
            bool BSafeArea = true;
            List<double> CurCpos = GetCurCpos();
            for (int i = 0; i < 3; i++)
            {
                if (homPosLimt[i * 2] >= CurCpos[i] || homPosLimt[i * 2 + 1] <= CurCpos[i])
                {
                    BSafeArea = false;
                    break;
                }
            }
            return BSafeArea;
        }

    }
    #endregion

}
