/*
 * View model for the system settings page. It loads a persisted TheApp record through
 * IFileManager<TheApp> during construction, copies the first record's fields into bindable
 * properties, and copies the edits back and saves the whole list when the user navigates away. The
 * theApp list is the state shared between loading, OnNavigatedFrom and UpdateTheApp, and only its
 * element 0 is read or written. Changing the language takes a separate path: it applies the
 * language at once and saves through a freshly imported list. LocalIp is the one value read from
 * the machine's network adapters instead of from the stored record.
 */
using Ixdelia.BendMaster.Infrastructure.Attributes;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Ixdelia.BendMaster.UI.Components;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.SystemSettings.ViewModels
{
    public class SystemSettingsViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// The constructor always overwrites this initializer with the stored RobotIP, even when
        /// the stored value is null, so the literal never reaches the view.
        /// </summary>
        private string _robotIp = "192.168.60.63";
        /// <summary>
        /// 机器人IP
        /// </summary>
        public string RobotIP
        {
            get { return _robotIp; }
            set { SetProperty(ref _robotIp, value); }
        }

        private double _sensorReference1;
        /// <summary>
        /// 原点子劲光栅位置
        /// </summary>
        public double SensorReference1
        {
            get { return _sensorReference1; }
            set { SetProperty(ref _sensorReference1, value); }
        }
        private double _sensorReference2;
        /// <summary>
        ///参考光栅位置
        /// </summary>
        public double SensorReference2
        {
            get { return _sensorReference2; }
            set { SetProperty(ref _sensorReference2, value); }
        }
        /// <summary>
        /// Each of the four moves (up, down, left, right) pairs an int coordinate with a string
        /// pose. Each value maps one-to-one onto the same-named field of theApp[0], both when
        /// loading and when saving.
        /// </summary>
        private int _upMoveCoordinate;
        /// <summary>
        /// 向上移动机器人坐标
        /// </summary>
        public int UpMoveCoordinate
        {
            get { return _upMoveCoordinate; }
            set { SetProperty(ref _upMoveCoordinate, value); }
        }
        private string _upMoveDirection;
        /// <summary>
        /// 向上移动机器人姿态
        /// </summary>
        public string UpMoveDirection
        {
            get { return _upMoveDirection; }
            set { SetProperty(ref _upMoveDirection, value); }
        }
        private int _downMoveCoordinate;
        /// <summary>
        /// 向下移动机器人坐标
        /// </summary>
        public int DownMoveCoordinate
        {
            get { return _downMoveCoordinate; }
            set { SetProperty(ref _downMoveCoordinate, value); }
        }
        private string _downMoveDirection;
        /// <summary>
        /// 向下移动机器人姿态
        /// </summary>
        public string DownMoveDirection
        {
            get { return _downMoveDirection; }
            set { SetProperty(ref _downMoveDirection, value); }
        }
        private int _leftMoveCoordinate;
        /// <summary>
        /// 向左移动机器人坐标
        /// </summary>
        public int LeftMoveCoordinate
        {
            get { return _leftMoveCoordinate; }
            set { SetProperty(ref _leftMoveCoordinate, value); }
        }
        private string _leftMoveDirection;
        /// <summary>
        /// 向左移动机器人姿态
        /// </summary>
        public string LeftMoveDirection
        {
            get { return _leftMoveDirection; }
            set { SetProperty(ref _leftMoveDirection, value); }
        }
        private int _rightMoveCoordinate;
        /// <summary>
        /// 向右移动机器人坐标
        /// </summary>
        public int RightMoveCoordinate
        {
            get { return _rightMoveCoordinate; }
            set { SetProperty(ref _rightMoveCoordinate, value); }
        }
        private string _rightMoveDirection;
        /// <summary>
        /// 向右移动机器人姿态
        /// </summary>
        public string RightMoveDirection
        {
            get { return _rightMoveDirection; }
            set { SetProperty(ref _rightMoveDirection, value); }
        }
        /// <summary>
        /// The setters do not compare Min and Max, so a Min larger than Max is kept and saved as
        /// entered. The same holds for the Y, Z and robot speed ranges.
        /// </summary>
        private double _xRangeMin;
        /// <summary>
        /// X轴范围最小值
        /// </summary>
        public double XRangeMin
        {
            get { return _xRangeMin; }
            set { SetProperty(ref _xRangeMin, value); }
        }
        private double _xRangeMax;
        /// <summary>
        /// X轴范围最大值
        /// </summary>
        public double XRangeMax
        {
            get { return _xRangeMax; }
            set { SetProperty(ref _xRangeMax, value); }
        }
        private double _yRangeMin;
        /// <summary>
        /// Y轴范围最小值
        /// </summary>
        public double YRangeMin
        {
            get { return _yRangeMin; }
            set { SetProperty(ref _yRangeMin, value); }
        }
        private double _yRangeMax;
        /// <summary>
        /// Y轴范围最大值
        /// </summary>
        public double YRangeMax
        {
            get { return _yRangeMax; }
            set { SetProperty(ref _yRangeMax, value); }
        }
        private double _zRangeMin;
        /// <summary>
        /// Z轴范围最小值
        /// </summary>
        public double ZRangeMin
        {
            get { return _zRangeMin; }
            set { SetProperty(ref _zRangeMin, value); }
        }
        private double _zRangeMax;
        /// <summary>
        /// Z轴范围最大值
        /// </summary>
        public double ZRangeMax
        {
            get { return _zRangeMax; }
            set { SetProperty(ref _zRangeMax, value); }
        }

        /// <summary>
        /// A1 through A7 are copied to and from _a1 through _a7 of theApp[0], in the same order in
        /// both directions.
        /// </summary>
        private double _a1;
        /// <summary>
        /// X基准点
        /// </summary>
        public double A1
        {
            get { return _a1; }
            set { SetProperty(ref _a1, value); }
        }

        private double _a2;
        /// <summary>
        ///Y基准点
        /// </summary>
        public double A2
        {
            get { return _a2; }
            set { SetProperty(ref _a2, value); }
        }

        private double _a3;

        public double A3
        {
            get { return _a3; }
            set { SetProperty(ref _a3, value); }
        }
        private double _a4;

        public double A4
        {
            get { return _a4; }
            set { SetProperty(ref _a4, value); }
        }
        private double _a5;

        public double A5
        {
            get { return _a5; }
            set { SetProperty(ref _a5, value); }
        }
        private double _a6;

        public double A6
        {
            get { return _a6; }
            set { SetProperty(ref _a6, value); }
        }
        private double _a7;

        public double A7
        {
            get { return _a7; }
            set { SetProperty(ref _a7, value); }
        }
        /// <summary>
        /// Like _robotIp, this default is replaced in the constructor by the stored
        /// _opcuaServerUrl.
        /// </summary>
        private string _opcuaServerUrl = "opc.tcp://localhost:51210/UA/SampleServer";
        /// <summary>
        /// OPCUA服务器地址
        /// </summary>
        public string OpcuaServerUrl
        {
            get { return _opcuaServerUrl; }
            set { SetProperty(ref _opcuaServerUrl, value); }
        }

        private double _machineWidth;
        /// <summary>
        /// 机床宽度
        /// </summary>
        public double MachineWidth
        {
            get { return _machineWidth; }
            set { SetProperty(ref _machineWidth, value); }
        }

        private double _toolRef;

        public double ToolRef
        {
            get { return _toolRef; }
            set { SetProperty(ref _toolRef, value); }
        }
        /// <summary>
        /// This value is not taken from the settings record. InitSystemSettingsViewModel fills it
        /// from GetEthernetIPv4, and UpdateTheApp does not write it back, so edits to it are not
        /// saved.
        /// </summary>
        private string _localIp;
        public string LocalIp
        {
            get { return _localIp; }
            set { SetProperty(ref _localIp, value); }
        }

        /// <summary>
        /// Integer speed bounds. They are loaded with Max before Min, but because no setter checks
        /// the other bound, the order has no effect.
        /// </summary>
        private int _robotSpeed_RangeMin;
        /// <summary>
        /// 机器人速度范围最小值
        /// </summary>
        public int RobotSpeed_RangeMin
        {
            get { return _robotSpeed_RangeMin; }
            set { SetProperty(ref _robotSpeed_RangeMin, value); }
        }

        private int _robotSpeed_RangeMax;
        /// <summary>
        /// 机器人速度范围最大值
        /// </summary>
        public int RobotSpeed_RangeMax
        {
            get { return _robotSpeed_RangeMax; }
            set { SetProperty(ref _robotSpeed_RangeMax, value); }
        }

        /// <summary>
        /// The port is kept as a string and is not parsed or range-checked here. The stored
        /// _socketPort replaces this default at construction.
        /// </summary>
        private string _socketPort= "39151";

        public string SocketPort
        {
            get { return _socketPort; }
            set { SetProperty(ref _socketPort, value); }
        }
        /// <summary>
        /// 支持的语言列表
        /// </summary>
        [InitDropDownEnum("Langage", EnumType.Items)]
        public IEnumerable<LangageType> SupportedLanguage => Enum.GetValues(typeof(LangageType)).Cast<LangageType>();
        /// <summary>
        /// Holds the numeric value of a LangageType, converted by a cast in both directions.
        /// Enum.GetValues lists members in ascending value order, so this number equals the item's
        /// position in SupportedLanguage only when the enum values run 0, 1, 2 and so on.
        /// </summary>
        private int _selectedLanguageIndex;
       /// <summary>
       /// 当前语言
       /// </summary>
        [InitDropDownEnum("Langage", EnumType.Index)]
        public int SelectedLanguageIndex
        {
            get { return _selectedLanguageIndex; }
            set { SetProperty(ref _selectedLanguageIndex, value); }
        }

        /// <summary>
        /// 选择语言命令
        /// </summary>
        public ICommand SelectLanguageCommand { get; }

        private IFileManager<TheApp> _theAppManager;
        /// <summary>
        /// Filled by InitSystemSettingsViewModel, edited in place by UpdateTheApp and saved by
        /// OnNavigatedFrom. Any records after element 0 are saved back unchanged.
        /// </summary>
        List<TheApp> theApp;
        /// <summary>
        /// 轴名称
        /// </summary>
        public List<string> AxisNames = new List<string>() { "X", "Y" };
        /// <summary>
        /// The file manager must be resolved before InitSystemSettingsViewModel runs, because that
        /// method imports through it. An exception from Import or from indexing an empty list
        /// therefore escapes the constructor.
        /// </summary>
        public SystemSettingsViewModel(IContainerProvider provider) : base(provider)
        {
            _theAppManager = provider.Resolve<IFileManager<TheApp>>();
            InitSystemSettingsViewModel();
            SelectLanguageCommand = new DelegateCommand<object>(SelectLanguage);
        }
        /// <summary>
        /// Copies every setting from theApp[0] into the bindable properties. An empty list from
        /// Import throws here, so the configuration file must hold at least one record.
        /// </summary>
        public void InitSystemSettingsViewModel()
        {
            theApp = _theAppManager.Import();
            RobotIP = theApp[0].RobotIP;
            SensorReference1 = theApp[0]._sensorReference1;
            SensorReference2 = theApp[0]._sensorReference2;
            UpMoveCoordinate = theApp[0]._upMoveCoordinate;
            UpMoveDirection = theApp[0]._upMoveDirection;
            DownMoveCoordinate = theApp[0]._downMoveCoordinate;
            DownMoveDirection = theApp[0]._downMoveDirection;
            LeftMoveCoordinate = theApp[0]._leftMoveCoordinate;
            LeftMoveDirection = theApp[0]._leftMoveDirection;
            RightMoveCoordinate = theApp[0]._rightMoveCoordinate;
            RightMoveDirection = theApp[0]._rightMoveDirection;
            XRangeMin = theApp[0]._xRangeMin;
            XRangeMax = theApp[0]._xRangeMax;
            YRangeMin = theApp[0]._yRangeMin;
            YRangeMax = theApp[0]._yRangeMax;
            ZRangeMin = theApp[0]._zRangeMin;
            ZRangeMax = theApp[0]._zRangeMax;
            RobotSpeed_RangeMax = theApp[0]._robotSpeed_RangeMax;
            RobotSpeed_RangeMin = theApp[0]._robotSpeed_RangeMin;
            OpcuaServerUrl = theApp[0]._opcuaServerUrl;
            MachineWidth = theApp[0].MachineWidth;
            ToolRef = theApp[0].ToolRef;
            // The local address is read from the network adapters each time this method runs, not
            // from the record.
            LocalIp= GetEthernetIPv4();
            SocketPort= theApp[0]._socketPort;
            A1 = theApp[0]._a1;
            A2 = theApp[0]._a2;
            A3 = theApp[0]._a3;
            A4 = theApp[0]._a4;
            A5 = theApp[0]._a5;
            A6 = theApp[0]._a6;
            A7 = theApp[0]._a7;
            // This only sets the index. The language is not applied through TranslationManager
            // here; that happens only in SelectLanguage.
            SelectedLanguageIndex = (int)theApp[0].CurrentLanguage;
        }
        /// <summary>
        /// 选择语言命令
        /// </summary>
           private void SelectLanguage(object obj)
        {
            // The language is applied first and then persisted. A fresh list is imported instead
            // of using the theApp field, so this save changes only CurrentLanguage in the stored
            // record. Other edits made on the page are not written by this call.
            TranslationManager.UpdateLanguage((LangageType)SelectedLanguageIndex);
            List<TheApp> theApp = _theAppManager.Import();
            theApp[0].CurrentLanguage = (LangageType)SelectedLanguageIndex;
            _theAppManager.Save(theApp);
        }

        /// <summary>
        /// Nothing is reloaded here. Values are read once in the constructor, so a reused instance
        /// shows its in-memory values rather than re-reading the file.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this existing instance for every navigation request
            // to the view instead of creating a new one.
            return true;
        }
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // The edits must be copied into the list first, because Save writes the list exactly
            // as it stands.
            UpdateTheApp();
            _theAppManager.Save(theApp);
        }
        /// <summary>
        /// This mirrors InitSystemSettingsViewModel field by field. LocalIp and
        /// SelectedLanguageIndex are not copied into the record.
        /// </summary>
        private void UpdateTheApp()
        {
            theApp[0].RobotIP = RobotIP;
            theApp[0]._sensorReference1 = SensorReference1;
            theApp[0]._sensorReference2 = SensorReference2;
            theApp[0]._upMoveCoordinate = UpMoveCoordinate;
            theApp[0]._upMoveDirection = UpMoveDirection;
            theApp[0]._downMoveCoordinate = DownMoveCoordinate;
            theApp[0]._downMoveDirection = DownMoveDirection;
            theApp[0]._leftMoveCoordinate = LeftMoveCoordinate;
            theApp[0]._leftMoveDirection = LeftMoveDirection;
            theApp[0]._rightMoveCoordinate = RightMoveCoordinate;
            theApp[0]._rightMoveDirection = RightMoveDirection;
            theApp[0]._xRangeMin = XRangeMin;
            theApp[0]._xRangeMax = XRangeMax;
            theApp[0]._yRangeMin = YRangeMin;
            theApp[0]._yRangeMax = YRangeMax;
            theApp[0]._zRangeMin = ZRangeMin;
            theApp[0]._zRangeMax = ZRangeMax;
            theApp[0]._opcuaServerUrl = OpcuaServerUrl;
            theApp[0].MachineWidth = MachineWidth;
            theApp[0].ToolRef = ToolRef;
            theApp[0]._socketPort = SocketPort;
            theApp[0]._robotSpeed_RangeMax = RobotSpeed_RangeMax;
            theApp[0]._robotSpeed_RangeMin = RobotSpeed_RangeMin;
            theApp[0]._a1 = A1;
            theApp[0]._a2 = A2;
            theApp[0]._a3 = A3;
            theApp[0]._a4 = A4;
            theApp[0]._a5 = A5;
            theApp[0]._a6 = A6;
            theApp[0]._a7 = A7;
        }


        /// <summary>
        /// Walks the adapters in the order NetworkInterface.GetAllNetworkInterfaces returns them
        /// and returns the first IPv4 unicast address of the first adapter that is both of Ethernet
        /// type and up. If none matches, it returns a fixed message text instead of an address, and
        /// that text ends up in LocalIp.
        /// </summary>
        public static string GetEthernetIPv4()
        {
            // 获取所有网络接口
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            // Wireless and loopback adapters fail the type check and are skipped, as is any
            // adapter that is down.
            foreach (NetworkInterface ni in networkInterfaces)
            {
                // 确保该接口是有线网卡且处于活动状态
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet && ni.OperationalStatus == OperationalStatus.Up)
                {
                    // 获取该网卡的 IP 地址信息
                    var ipAddresses = ni.GetIPProperties().UnicastAddresses;

                    // IPv6 entries are skipped. An up Ethernet adapter that has only IPv6
                    // addresses lets the outer loop move on to the next adapter.
                    foreach (var ipAddr in ipAddresses)
                    {
                        // 判断是否为 IPv4 地址
                        if (ipAddr.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            // 返回找到的 IPv4 地址
                            return ipAddr.Address.ToString();
                        }
                    }
                }
            }

            // 如果没有找到有线网卡的 IPv4 地址，返回提示信息
            return "未找到有线网卡的 IPv4 地址";
        }

    }
}
