/*
 * Runs the production screen for a cell in which a robot feeds plates to a bending machine. On
 * construction it reads the IO name map and the current product, loads the bending-machine program
 * and the robot controller program, and fills the four plate zones (indices 0 to 3, shown as A to
 * D) from the order repository. It then starts a background thread that polls the robot every 300
 * ms. Each pass syncs speed, cycle-stop state, finger compensation and program state, updates zone
 * counts after each pick, switches the robot to the next zone that still has plates, and counts
 * finished pieces into the current order. The start and stop commands coordinate both devices, and
 * the product, material and order dialogs replace the product, plate list and order that the loop
 * reads. Edits to the current product's steps are sent to the bending machine, and the product is
 * saved after each edit.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Events;
using Ixdelia.BendMaster.Infrastructure.ExternalServices;
using Ixdelia.BendMaster.Infrastructure.FileManager;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.Repositories;
using Ixdelia.BendMaster.Infrastructure.StaticMethods;
using Ixdelia.BendMaster.Infrastructure.Utils;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Ixdelia.BendMaster.UI.Components;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Ixdelia.BendMaster.Module.Production.ViewModels
{
    public class ProductionViewModel : DetailPageViewModelBase
    {
        /// <summary>
        /// Product loaded on the bending machine. FirstLoad, the product management dialog and the
        /// material dialog replace or edit it, and the polling thread reads its Thickness, ZoneData
        /// sizes and RobotSteps on every pass.
        /// </summary>
        private Product _currentProduct;
        public Product CurrentE300TProduct
        {
            get => _currentProduct;
            set => SetProperty(ref _currentProduct, value);
        }

        /// <summary>
        /// Order whose ProducedQuantity the polling loop increments. It is always fetched by the
        /// current product's OrderNumber, so changing the product or confirming the order dialog
        /// re-reads it.
        /// </summary>
        private Order _currentOrder;
        public Order CurrentOrder
        {
            get =>_currentOrder;
            set => SetProperty(ref _currentOrder, value);
        }

        /// <summary>
        /// Picture of the pick-up area. LoadRetrievalAreaImage sets it from a per-program PNG and
        /// sets it to null when that file is absent.
        /// </summary>
        private BitmapImage _retrievalAreaImage;
        public BitmapImage RetrievalAreaImage
        {
            get => _retrievalAreaImage;
            set => SetProperty(ref _retrievalAreaImage, value);
        }

        private int _singlePieceTime;
        public int SinglePieceTime
        {
            get { return _singlePieceTime; }
            // Setting the single-piece time in seconds also derives pieces per hour by integer
            // division: 45 s gives 3600 / 45 = 80, and 7 s gives 514 because the remainder is
            // dropped. A time of zero gives 0 instead of dividing by zero.
            set 
            {
                SetProperty(ref _singlePieceTime, value);
                AverageCycleTime = value == 0 ? 0 : 3600/value;
            }
        }

        private int _averageCycleTime;
        public int AverageCycleTime
        {
            get { return _averageCycleTime; }
            set
            {
                SetProperty(ref _averageCycleTime, value);
            }
        }

        /// <summary>
        /// IsReadCycleEnable and ReadCycle mirror the robot's cycle-stop flag on every poll. A
        /// first value of 0 gives true and an empty string; a value of 1, an empty array or a
        /// failed read gives false and "1".
        /// </summary>
        private bool _isReadCycleEnable;
        public bool IsReadCycleEnable
        {
            get { return _isReadCycleEnable; }
            set
            {
                SetProperty(ref _isReadCycleEnable, value);
            }
        }
        private string _readCycle;
        public string ReadCycle
        {
            get { return _readCycle; }
            set
            {
                SetProperty(ref _readCycle, value);
            }
        }

        /// <summary>
        /// Remaining plates per zone. FirstLoad, the material dialog and each pick report from the
        /// robot write them, and GetRestPlateCount maps a zone index 0 to 3 onto these four
        /// properties.
        /// </summary>
        private int _aAreaRestPlateCount;
        public int AAreaRestPlateCount
        {
            get => _aAreaRestPlateCount;
            set => SetProperty(ref _aAreaRestPlateCount, value);
        }

        private int _bAreaRestPlateCount;
        public int BAreaRestPlateCount
        {
            get => _bAreaRestPlateCount;
            set => SetProperty(ref _bAreaRestPlateCount, value);
        }

        private int _cAreaRestPlateCount;
        public int CAreaRestPlateCount
        {
            get => _cAreaRestPlateCount;
            set => SetProperty(ref _cAreaRestPlateCount, value);
        }

        private int _dAreaRestPlateCount;
        public int DAreaRestPlateCount
        {
            get => _dAreaRestPlateCount;
            set => SetProperty(ref _dAreaRestPlateCount, value);
        }
        /// <summary>
        /// Configured plate count per zone, copied from the product's ZoneData in FirstLoad and
        /// after the material dialog. The pick loop never changes these, so they stay the starting
        /// totals while the rest counts fall.
        /// </summary>
        private int _aAreaPlateCount;
        public int AAreaPlateCount
        {
            get => _aAreaPlateCount;
            set => SetProperty(ref _aAreaPlateCount, value);
        }

        private int _bAreaPlateCount;
        public int BAreaPlateCount
        {
            get => _bAreaPlateCount;
            set => SetProperty(ref _bAreaPlateCount, value);
        }

        private int _cAreaPlateCount;
        public int CAreaPlateCount
        {
            get => _cAreaPlateCount;
            set => SetProperty(ref _cAreaPlateCount, value);
        }

        private int _dAreaPlateCount;
        public int DAreaPlateCount
        {
            get => _dAreaPlateCount;
            set => SetProperty(ref _dAreaPlateCount, value);
        }

        private string _alarmInfo;
        public string RobotAlarmInfo
        {
            get => _alarmInfo;
            set
            {
                // SetProperty runs only for a distinct value, so polling the same alarm text again
                // raises no change notification.
                if (_alarmInfo != value)
                {
                    SetProperty(ref _alarmInfo, value);
                }
            }
        }

        private string _e300tAlarmInfo;
        public string E300tAlarmInfo
        {
            get => _e300tAlarmInfo;
            set
            {
                if (value != _e300tAlarmInfo)
                {
                    SetProperty(ref _e300tAlarmInfo, value);
                }
            }
        }

        /// <summary>
        /// Refreshed from GetProgramState on every pass of the polling thread. When it is Running,
        /// the loop sends finger compensation for the robot's current bending step.
        /// </summary>
        private RobotStatus _robotState;
        public RobotStatus RobotState
        {
            get => _robotState;
            set => SetProperty(ref _robotState, value);
        }

        /// <summary>
        /// _lock guards _robotSpeed. The getter, the setter and the polling thread's
        /// read-compare-write block all take it; because .NET monitors are re-entrant, the thread
        /// can set RobotSpeed while already holding it.
        /// </summary>
        private int _robotSpeed;
        private readonly object _lock = new object();
        /// <summary>
        /// One property serves two directions. A value read from the robot is stored without being
        /// sent back, while a user change is stored and pushed with SetGlobalSpeed.
        /// </summary>
        public int RobotSpeed
        {
            get
            {
                lock (_lock)
                {
                    return _robotSpeed;
                }
            }
            set
            {
                lock (_lock)
                {
                    if (_robotSpeed != value)
                    {
                        // changeFromRead is raised by the polling thread just before it assigns
                        // the robot's speed. Such a value is stored and the flag is cleared. A
                        // user-entered 0 is ignored, so the speed keeps its previous value. Any
                        // other user value, for example 50, is stored and sent to the robot.
                        if (changeFromRead || value == 0)
                        {
                            if (changeFromRead)
                            {
                                SetProperty(ref _robotSpeed, value);
                                changeFromRead = false;
                            }
                            
                        }
                        else
                        {
                            SetProperty(ref _robotSpeed, value);
                            _robotManager.SetGlobalSpeed(_robotSpeed);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Robot step shown in the robot step pager. Only the step held here has
        /// OnRobotStepPropertyChanged attached, so edits to it save the product.
        /// </summary>
        private RobotStep _robotCurrentStep;
        public RobotStep RobotCurrentStep
        {
            get { return _robotCurrentStep; }
            set 
            {
                // The old step is detached before the replacement, so a step that is no longer
                // shown stops triggering saves, and a step shown again is not subscribed twice.
                if (_robotCurrentStep != null)
                {
                    _robotCurrentStep.PropertyChanged -= OnRobotStepPropertyChanged;
                }

                SetProperty(ref _robotCurrentStep, value);

                if (_robotCurrentStep != null)
                {
                    _robotCurrentStep.PropertyChanged += OnRobotStepPropertyChanged;
                }
            }
        }
        /// <summary>
        /// The robot steps shown here come from the product's RobotSteps list, so saving the whole
        /// product persists an edit made to one of them.
        /// </summary>
        private void OnRobotStepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 每当RobotStep中的属性发生变更时，调用这个方法
            // 保存当前的机器人步骤数据
            if (CurrentE300TProduct != null)
            {
                _productManager.Save(CurrentE300TProduct);
            }
        }

        /// <summary>
        /// Start-button state. A successful start and a running bending machine set it to false.
        /// Stop, a zero cycle-stop flag, and a stopped bending machine while the robot is not
        /// running set it to true.
        /// </summary>
        private bool _startButtonEnabled;
        public bool StartButtonEnabled
        {
            get { return _startButtonEnabled; }
            set { SetProperty(ref _startButtonEnabled, value); }
        }

        /// <summary>
        /// Finger compensation values are overwritten on each poll with elements 0 and 1 of
        /// GetFingerCompensation's result.
        /// </summary>
        private double _finger1Compensation;
        public double Finger1Compensation
        {
            get { return _finger1Compensation; }
            set { SetProperty(ref _finger1Compensation, value); }
        }

        private double _finger2Compensation;
        public double Finger2Compensation
        {
            get { return _finger2Compensation; }
            set { SetProperty(ref _finger2Compensation, value); }
        }

        private Step _e300TCurrentStep;
        public Step E300TCurrentStep
        {
            get { return _e300TCurrentStep; }
            set
            {
                SetProperty(ref _e300TCurrentStep, value);
            }
        }
        /// <summary>
        /// IO indices filled by AnalysisIOSetting by matching names in VirtualInputAnalogs.io. An
        /// index stays 0 when its name is missing or the file cannot be read.
        /// </summary>
        private int LeftFingerCompensation_IO;
        private int RightFingerCompensation_IO;
        private int Offset_X_IO;
        private int Offset_Y_IO;
        private int _selectedStepIndex;
        private int _selectedRobotStepIndex;
        /// <summary>
        /// Stays true until a start succeeds. While it is true, OnStart checks the home position
        /// and sends the plate setup to the robot. Choosing a product in the product management
        /// dialog sets it back to true.
        /// </summary>
        private bool _firstRun = true;
        public int SelectedStepIndex
        {
            get { return _selectedStepIndex; }
            set 
            { 
                SetProperty(ref _selectedStepIndex, value); 
            }
        }
        public int SelectedRobotStepIndex
        {
            get { return _selectedRobotStepIndex; }
            set 
            { 
                SetProperty(ref _selectedRobotStepIndex, value); 
            }
        }
        public bool FirstRun
        {
            get { return _firstRun; }
            set
            {
                SetProperty(ref _firstRun, value);
            }
        }
        private RobotStep _selectedRobotStep;
        public RobotStep SelectedRobotItem
        {
            get => _selectedRobotStep;
            set =>SetProperty(ref _selectedRobotStep , value);
        }

        /// <summary>
        /// Page numbers are 1-based. OnE300tPropertyChanged copies the bending machine's
        /// CurrentStepIndex into both of them, so the two pagers follow the machine.
        /// </summary>
        private int _e300tCurrentSelectedPage;
        public int E300tCurrentSelectedPage
        {
            get { return _e300tCurrentSelectedPage; }
            set
            {
                SetProperty(ref _e300tCurrentSelectedPage, value);
            }
        }
        private int _robotCurrentSelectedPage;
        public int RobotCurrentSelectedPage
        {
            get { return _robotCurrentSelectedPage; }
            set
            {
                SetProperty(ref _robotCurrentSelectedPage, value);
            }
        }

        /// <summary>
        /// Status text for the bending machine. MachinePause sets no text, so the previous status
        /// stays shown.
        /// </summary>
        private string _bendMachineStatus;
        public string BendMachineStatus
        {
            get { return _bendMachineStatus; }
            set
            {
                SetProperty(ref _bendMachineStatus, value);
            }
        }

        /// <summary>
        /// The constructor builds each command it assigns with no can-execute predicate, so the
        /// command itself never disables the button. Start availability is carried separately by
        /// StartButtonEnabled.
        /// </summary>
        public DelegateCommand StartCommand { get; }
        public DelegateCommand PauseCommand { get; }
        public DelegateCommand ResumeCommand { get; }
        public DelegateCommand StopCommand { get; }
        public DelegateCommand ClearAlarmCommand { get; }
        public DelegateCommand OpenProductManagementCommand { get; }
        public DelegateCommand OpenRobotBasicOperationCommand { get; }
        public DelegateCommand OpenMaterialPickingCommand { get; }

        public DelegateCommand DelayedStopCommand { get; }
        public DelegateCommand OpenProductDetialInfoCommand { get; }

        /// <summary>
        /// 选中的步骤改变命令
        /// </summary>
        public ICommand SelectedStepChangedCommand { get; }
        public ICommand SelectedRobotStepChangedCommand { get; }

        /// <summary>
        /// 机器人选中的步骤改变事件
        /// </summary>
        public event Action RequestScrollToSelectedStepItem;
        public event Action RequestScrollToSelectedRobotStepItem;
        /// <summary>
        /// Services assigned once in the constructor. The polling thread and every command handler
        /// call _robotManager and _bendingMachineService.
        /// </summary>
        public RobotManager _robotManager { get; set; }
        public IBendingMachine _bendingMachineService { get; set; }
        public IDialogService _dialogService { get; set; }

        /// <summary>
        /// Order matters here. Services and files are set up first, then commands and events. The
        /// IO map and FirstLoad run before the polling thread starts, so the thread finds the IO
        /// indices and plate list already filled.
        /// </summary>
        public ProductionViewModel(IContainerProvider provider,
                                   RobotManager robotManager,
                                   IBendingMachine bendingMachineService,
                                   TcpServer tcpServer,
                                   OrderRepository orderRepository,
                                   IFileManager<TheApp> theAppManager,
                                   IFileManager<Product> productManager) : base(provider)
        {
            _robotManager = robotManager;
            _bendingMachineService = bendingMachineService;
            _dialogService = provider.Resolve<IDialogService>();
            _orderRepository = orderRepository;
            _theAppManager = theAppManager;
            // Only element 0 of the imported list is read, for the current product name and the
            // seven home-axis values, so the file must hold at least one entry.
            theApp = _theAppManager.Import();
            _tcpServer = tcpServer;
            _productManager = productManager;
            _analogStream = new JsonIOStream<ObservableCollection<Analog>>();
            // The path is built by plain concatenation with no separator, so the Monitor folder
            // lies directly inside BaseDirectory only when BaseDirectory ends with a separator.
            IOSettingFilePath = AppDomain.CurrentDomain.BaseDirectory + "Monitor";
            // The list starts empty. FirstLoad or the material dialog fills it, and the polling
            // loop and OnStart index entries 0 to 3.
            CurrentPlateSetting = new List<MaterialPickingData>();

            StartCommand = new DelegateCommand(OnStart);
            StopCommand = new DelegateCommand(OnStop);
            ClearAlarmCommand = new DelegateCommand(OnClearAlarm);
            OpenProductManagementCommand = new DelegateCommand(OnOpenProductManagement);
            OpenRobotBasicOperationCommand = new DelegateCommand(OnOpenRobotBasicOperation);
            OpenMaterialPickingCommand = new DelegateCommand(OnOpenMaterialPicking);
            DelayedStopCommand = new DelegateCommand(OnProgramEndStop);
            OpenProductDetialInfoCommand = new DelegateCommand(OpenProductDetialInfo);

            // Losing the robot connection stops production through OnRobotManagerPropertyChanged.
            // The bending machine is watched only when its service implements
            // INotifyPropertyChanged.
            _robotManager.PropertyChanged += OnRobotManagerPropertyChanged;
            if (_bendingMachineService is INotifyPropertyChanged machine)
            {
                machine.PropertyChanged += OnE300tPropertyChanged;
            }
            // Products pushed over TCP are only saved to the product file and flagged on the
            // server; they are not loaded here.
            _tcpServer.OnProductReceived += OnNewProductReceived;

            // 加载IO映射
            AnalysisIOSetting(AnalogImport("VirtualInputAnalogs"));
            // Loads the product named in the app settings. If that name is null or a check fails,
            // the plate list stays empty and the zone counts stay 0.
            FirstLoad();
            // The pick loop also counts finished pieces, so ProductionCounter is not started.
            RefreshRemainPlaneThread = new Thread(CheckMaterialAsync) { IsBackground = true };
            // As a background thread it does not keep the process alive at exit. Its loop has no
            // exit condition, so it runs for the life of the process.
            RefreshRemainPlaneThread.Start();
        }
        // 这个方法用于切换到产品详细信息页面
        private void OpenProductDetialInfo()
        {
            try
            {
                // The dialog needs a loaded product, so with none it shows "no product loaded" and
                // returns without opening anything.
                DialogParameters dialogParameters = new DialogParameters();
                if (CurrentE300TProduct != null)
                {
                    dialogParameters.Add("CurrentSelectedProduct", CurrentE300TProduct);
                }
                else
                {
                    MessageShow(MessageBoxStyle.Fail, "当前未加载任何产品!");
                    return;
                }
                // The dialog is not modal. On OK the order is fetched again by the product's order
                // number, so order edits made in the dialog show up here.
                dialogService.Show("ProductOrderSettingDialog", dialogParameters, new Action<IDialogResult>(arg =>
                {
                    if (arg.Result == ButtonResult.OK)
                    {
                        //订单设置
                        CurrentOrder = _orderRepository.GetByOrderNumber(CurrentE300TProduct.OrderNumber);
                    }
                }));
            }
            catch (Exception ex)
            {

            }
        }
        private void OnRobotManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to IsConnected are handled. A drop in the connection runs the normal
            // stop path for the robot and the bending machine.
            if (e.PropertyName == nameof(RobotManager.IsConnected))
            {
                CheckDevicesReady();

                if(!_robotManager.IsConnected)
                {
                    OnStop();
                }
            }
        }
        private void OnE300tPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_bendingMachineService.MachineStatus))
            {
                // The start button is enabled for every status except MachineRun, including
                // Unknown and MachinePause.
                StartButtonEnabled = _bendingMachineService.MachineStatus == BendingMachineStatus.MachineRun ? false : true;
                CheckDevicesReady();
                switch (_bendingMachineService.MachineStatus)
                {
                    case BendingMachineStatus.MachinePause:
                        break;
                    case BendingMachineStatus.MachineRun:
                        BendMachineStatus = "运行";
                        break;
                    case BendingMachineStatus.MachineStop:
                        BendMachineStatus = "停止";
                        break;
                    case BendingMachineStatus.Unknown:
                        BendMachineStatus = "未知";
                        break;
                }
            }
            else if (e.PropertyName == nameof(IBendingMachine.CurrentStepIndex))
            {
                E300tCurrentSelectedPage = _bendingMachineService.CurrentStepIndex;
                RobotCurrentSelectedPage = _bendingMachineService.CurrentStepIndex;
            }
        }

        /// <summary>
        /// Sets _hasLoaded to true once, the first time the robot is connected. The assignment is
        /// made on the UI dispatcher, and _loadLock keeps two callers from both passing the check.
        /// Nothing in this class sets it back to false, and the polling loop counts pieces only
        /// after it is set.
        /// </summary>
        private void CheckDevicesReady()
        {
            if (_robotManager.IsConnected)
            {
                lock (_loadLock)
                {
                    if (!_hasLoaded)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            _hasLoaded = true;
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Loads the product named in theApp[0] onto both devices. It loads the bending program,
        /// merges the machine's running steps into the stored product, and positions both pagers on
        /// step 1. It then reloads the order, restores the zone counts from the repository, saves
        /// the product and loads the robot controller program.
        /// </summary>
        public void FirstLoad()
        {
            if (theApp[0].CurrentProductName == null)
            {
                return;
            }
            // Loading is refused when the machine's status is null or MachineRun, so a running
            // part is never switched.
            if (_bendingMachineService != null)//启动折弯机的加载程序
            {
                if (_bendingMachineService.MachineStatus == null)
                {
                    MessageShow(MessageBoxStyle.Warn, "不能获取E300T的状态");
                    return;
                }
                if (_bendingMachineService.MachineStatus == BendingMachineStatus.MachineRun)
                {
                    MessageShow(MessageBoxStyle.Warn, "请先停止E300T再切换工件");
                    return;
                }
            }
            // GetProgramInfo fills this through ref with step data for the program.
            // OPCUAProductConverter then merges that data into the stored product.
            string runningSteps = "";
            //载入折弯机程序
            var ret2 = _bendingMachineService.LoadProgram(theApp[0].CurrentProductName);
            _bendingMachineService.GetProgramInfo(theApp[0].CurrentProductName, ref runningSteps);
            // The result of LoadProgram is checked only after GetProgramInfo has been called.
            if (!ret2)
            {
                MessageShow(MessageBoxStyle.Fail, "没有找到对应的程序");
                return;
            }
            // The stored product is matched by ProgramName equal to the configured product name.
            // The first match is used and duplicates are ignored.
            CurrentE300TProduct = _productManager.Import().FirstOrDefault(x => x.ProgramName == theApp[0].CurrentProductName);      
            if (CurrentE300TProduct == null)
            {
                MessageShow(MessageBoxStyle.Fail, "未找到折弯机程序！");
                return;
            };
            CurrentE300TProduct = OPCUAProductConverter.ConvertToProduct(runningSteps, CurrentE300TProduct);
            // Step 1 is shown in both pagers and sent to the machine with SetBendIndex(1), so
            // display and machine start on the same bend.
            E300TCurrentStep = CurrentE300TProduct?.Steps[0];
            RobotCurrentStep = CurrentE300TProduct?.RobotSteps[0];
            E300tCurrentSelectedPage = 1;
            RobotCurrentSelectedPage = 1;
            _bendingMachineService.SetBendIndex(1);
            CurrentOrder = _orderRepository.GetByOrderNumber(CurrentE300TProduct.OrderNumber);
            // Re-arms the one-time end-of-order stop in the polling loop for the newly loaded
            // order.
            isReachOrder = false;
            // Attaches the step handler, so later edits to this product's steps are sent to the
            // bending machine.
            SubscribeToProductSteps(CurrentE300TProduct);

            // 加载图片
            LoadRetrievalAreaImage();


            // The loop fills as many zones as the repository returns counts. Indices 0 to 3 are
            // read right after, so ZoneData needs at least four entries.
            CurrentPlateSetting?.Clear();
            var plateCount =_orderRepository.GetRemainingPlateCount();
            for (int i = 0; i < plateCount.Count; i++)
            {
                CurrentE300TProduct.ZoneData[i].RestPlateCount = plateCount[i];
                // Stacking height is count times (rounded thickness plus gap), less one gap. With
                // 5 plates, a thickness of 2.004 rounded to 2.0 and a gap of 3, it gives 4 × 5 + 2
                // = 22.
                CurrentE300TProduct.ZoneData[i].ZHeight = (plateCount[i] - 1) * (Math.Round(CurrentE300TProduct.Thickness, 2) + CurrentE300TProduct.ZoneData[i].HInterval) + Math.Round(CurrentE300TProduct.Thickness, 2);
                CurrentPlateSetting.Add(CurrentE300TProduct.ZoneData[i]);
            }

            AAreaRestPlateCount = CurrentE300TProduct.ZoneData[0].RestPlateCount;
            BAreaRestPlateCount = CurrentE300TProduct.ZoneData[1].RestPlateCount;
            CAreaRestPlateCount = CurrentE300TProduct.ZoneData[2].RestPlateCount;
            DAreaRestPlateCount = CurrentE300TProduct.ZoneData[3].RestPlateCount;
            AAreaPlateCount = CurrentE300TProduct.ZoneData[0].PlateCount;
            BAreaPlateCount = CurrentE300TProduct.ZoneData[1].PlateCount;
            CAreaPlateCount = CurrentE300TProduct.ZoneData[2].PlateCount;
            DAreaPlateCount = CurrentE300TProduct.ZoneData[3].PlateCount;
            // Saving here persists the merged steps and the restored zone counts in the product
            // file.
            _productManager.Save(CurrentE300TProduct);
            // Loads the product's robot program with the entry routine "AMainNew". The production
            // counter is reset afterwards.
            _robotManager.LoadControllerProgram(CurrentE300TProduct.RobotProgramName, "AMainNew");
            _totalProducedCount = 0;

        }

        // 加载取料区图片的方法
        private void LoadRetrievalAreaImage()
        {
            string imageDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images");
            // The image is looked up as Images/<ProgramName>_RetrievalArea.png under the
            // application folder.
            string imageFileName = CurrentE300TProduct.ProgramName + "_RetrievalArea.png";
            string imagePath = Path.Combine(imageDirectory, imageFileName);

            if (File.Exists(imagePath))
            {
                BitmapImage newImage = new BitmapImage();
                // FileShare.ReadWrite lets the file be opened while another process has it open
                // for writing.
                using (FileStream fs = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    newImage.BeginInit();
                    // OnLoad decodes the whole image during EndInit, so the stream can be closed
                    // when the using block ends without emptying the bitmap.
                    newImage.CacheOption = BitmapCacheOption.OnLoad;
                    newImage.StreamSource = fs;
                    newImage.EndInit();
                }
                // A frozen bitmap can be used from threads other than the one that created it.
                newImage.Freeze();
                // Setting null first raises one change for null and a second for the new image.
                RetrievalAreaImage = null;
                RetrievalAreaImage = newImage;
            }
            else
            {
                RetrievalAreaImage = null;
            }
        }

        private bool canExecute()
        {
            var readCycleRet = _robotManager.ReadCycleStop();
            if (readCycleRet == null || readCycleRet.Count() == 0 || readCycleRet[0] == 1)
            {
                return false; // 机器人通讯异常
            }
            if (readCycleRet[0] == 0)
            {
                return true;
            }
            else
            {
                //机器人循环停止为失效
                return false;
            }
        }
        /// <summary>
        /// Sends the robot's end-of-program stop. The polling loop uses the same call once the
        /// order quantity is reached.
        /// </summary>
        void OnProgramEndStop()
        {
            //程序尾停止
            _robotManager.RobotProgramEndStop();
        }
        bool CanOpenProductManagement() => RobotState != RobotStatus.Running;
        /// <summary>
        /// Clears the robot error and resets the bending machine alarm, passing an empty string to
        /// ResetAlarm.
        /// </summary>
        private void OnClearAlarm()
        {
            _robotManager.ClearError();
            _bendingMachineService.ResetAlarm("");
        }
        /// <summary>
        /// Reads &lt;fileName&gt;.io from the Monitor folder as JSON. Any exception returns an
        /// empty collection, so every IO index then stays 0.
        /// </summary>
        ObservableCollection<Analog> AnalogImport(string fileName)
        {
            try
            {
                return _analogStream.Import(new FileInfo(Path.Combine(IOSettingFilePath, fileName + ".io")));
            }
            catch (Exception)
            {
                return new ObservableCollection<Analog>();
            }
        }
        /// <summary>
        /// Maps analog channel names to their indices. Names that are not listed are ignored, and
        /// when a name repeats, the last entry wins.
        /// </summary>
        public void AnalysisIOSetting(ObservableCollection<Analog> VirtualInputAnalogs)
        {
            // First pass: the two finger compensation channels and the X and Y offsets used by the
            // pick loop.
            for (int i = 0; i < VirtualInputAnalogs.Count; i++)
            {
                switch (VirtualInputAnalogs[i].Name)
                {
                    case "左挡指补偿量":
                        LeftFingerCompensation_IO = VirtualInputAnalogs[i].Index;
                        break;
                    case "右挡指补偿量":
                        RightFingerCompensation_IO = VirtualInputAnalogs[i].Index;
                        break;
                    case "X轴偏移量":
                        Offset_X_IO = VirtualInputAnalogs[i].Index;
                        break;
                    case "Y轴偏移量":
                        Offset_Y_IO = VirtualInputAnalogs[i].Index;
                        break;
                }
            }
            // Second pass: plate count and gap per zone, used by OnStart's BlankNumber call. The X
            // and Y offset names match here too, so Offset_PlaneX_IO gets the same index as
            // Offset_X_IO.
            for(int i = 0; i < VirtualInputAnalogs.Count; i++)
            {
                switch (VirtualInputAnalogs[i].Name)
                {
                    case "A区板料数":
                        AZone_PlateCount_IO = VirtualInputAnalogs[i].Index;
                        break;
                    case "B区板料数":
                        BZone_PlateCount_IO = VirtualInputAnalogs[i].Index;
                        break;
                    case "C区板料数":
                        CZone_PlateCount_IO = VirtualInputAnalogs[i].Index;
                        break;
                    case "D区板料数":
                        DZone_PlateCount_IO = VirtualInputAnalogs[i].Index;
                        break;
                    case "A区板料间距":
                        AZone_PlateGap_IO = VirtualInputAnalogs[i].Index;
                        break;
                    case "B区板料间距":
                        BZone_PlateGap_IO = VirtualInputAnalogs[i].Index;
                        break;
                    case "C区板料间距":
                        CZone_PlateGap_IO = VirtualInputAnalogs[i].Index;
                        break;
                    case "D区板料间距":
                        DZone_PlateGap_IO = VirtualInputAnalogs[i].Index;
                        break;
                    case "X轴偏移量":
                        Offset_PlaneX_IO = VirtualInputAnalogs[i].Index;
                        break;
                    case "Y轴偏移量":
                        Offset_PlaneY_IO = VirtualInputAnalogs[i].Index;
                        break;
                }
            }
        }
        private async Task CheckFingerCompensationAsync()
        {
            while (true)
            {
                await Task.Delay(100);
                if (!_robotManager.IsConnected) continue;
                var fingerCompensation = _robotManager.GetFingerCompensation();
                Finger1Compensation = fingerCompensation[0];
                Finger2Compensation = fingerCompensation[1];

                RobotState = _robotManager.GetProgramState();
                if (RobotState == RobotStatus.Running)
                {
                    //刹车指令
                    var BrakeBendingSend = _robotManager.BrakeBendingStep();
                    if (BrakeBendingSend.Count > 0)
                    {
                        int currentRobotStepIndex = Convert.ToInt32(BrakeBendingSend[0]);
                        if (currentRobotStepIndex != lastRobotStepIndex && currentRobotStepIndex <= CurrentE300TProduct?.RobotSteps?.Count)
                        {
                            var fingerLines = new List<double>();
                            fingerLines.Add(CurrentE300TProduct.RobotSteps[currentRobotStepIndex - 1].X1);
                            fingerLines.Add(CurrentE300TProduct.RobotSteps[currentRobotStepIndex - 1].X2);
                            _robotManager.FingerCompensation(fingerLines, LeftFingerCompensation_IO, RightFingerCompensation_IO);
                            _robotManager.SetingBendingOffsetSendFlag("BendingOffsetSendFlag");
                        }
                    }
                }
                else
                {
                    if (_bendingMachineService.MachineStatus == BendingMachineStatus.MachineStop)
                    {
                        StartButtonEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Polling body of the background thread, run every 300 ms. It handles connection loss,
        /// speed sync, the cycle-stop flag and pick reports with zone switching. Once _hasLoaded is
        /// set, it also does piece counting and the order end-stop. It then reads finger
        /// compensation and program state. An exception ends the current pass only, and the loop
        /// resumes after the next sleep.
        /// </summary>
        private void CheckMaterialAsync()
        {
            while (true)
            {
                Thread.Sleep(300);
                try
                {
                    // 只在已经连接的情况下发送命令
                    if (_robotManager?.IsConnected == false)
                    {
                        // lastState makes the "robot communication error" box appear once per loss
                        // of connection, not on every pass. lastState starts false, so a robot
                        // that has never connected shows no box.
                        if (lastState == true)
                        {
                            lastState = false;
                            DialogParameters parm = new DialogParameters();
                            parm.Add("Notifi", new NotificationContent()
                            {
                                MessageStyle = MessageBoxStyle.Fail,
                                Message = "机器人通讯异常！"
                            });
                            // Dialogs must be opened on the UI thread, so the box is shown through
                            // the dispatcher from this background thread.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                dialogService.Show("SelfMessageBox", parm, new Action<IDialogResult>(arg =>
                                {
                                }));
                            });
                        }
                        continue;
                    }
                    // A connected pass re-arms the message, so the next disconnect shows the box
                    // again.
                    lastState = true;
                    lock (_lock)
                    {
                        // Reading and comparing under _lock keeps the flag and the assignment
                        // together. The setter sees changeFromRead and stores the robot's value
                        // without sending it back.
                        int robotSpeed = _robotManager.RobotRunningSpeed;
                        if (RobotSpeed != robotSpeed)
                        {
                            // 标记改变来源
                            changeFromRead = true;
                            RobotSpeed = robotSpeed;
                        }
                    }

                    // 2. 读取机器人取放循环停止标志
                    var readCycleRet = _robotManager.ReadCycleStop();
                    // A failed read, an empty result or a first value of 1 all mean the cycle-stop
                    // state is not cleared. A 0 clears it and also enables the start button.
                    if (readCycleRet == null || readCycleRet.Count() == 0 || readCycleRet[0] == 1)
                    {
                        ReadCycle = "1";
                        IsReadCycleEnable = false;
                    }
                    else if (readCycleRet[0] == 0)
                    {
                        ReadCycle = "";
                        IsReadCycleEnable = true;
                        StartButtonEnabled = true;
                    }
                    // The robot's work-piece-read flag is compared with a literal flag string.
                    // Only an exact match means a new pick report is waiting.
                    if (_robotManager.ReadPickFlag("WorkPieceRead") == "BOOL$$true,false,")
                    {
                        // The report must hold three non-empty strings. Element 0 carries the
                        // remaining plate count and element 2 the zone number.
                        var ret = _robotManager.GetRobReturnData("Pick", "Picked", "RobTOSysPickArea");
                        if (ret?.Count == 3 && ret[0] != "" && ret[1] != "" && ret[2] != "")
                        {
                            int restPlateCount = _robotManager.ExtractIntFromString(ret[0]);
                            // The robot numbers zones from 1 and the lists here from 0, so zone 2
                            // becomes index 1 (B). Numbers outside 1 to 4 match no case, but the
                            // counts are still saved and the zone scan below still runs.
                            int areaIndex = _robotManager.ExtractIntFromString(ret[2]) - 1;
                            switch (areaIndex)
                            {
                                case 0: // A区
                                    AAreaRestPlateCount = restPlateCount;
                                    CurrentPlateSetting[0].RestPlateCount = restPlateCount;
                                    // Height of the remaining stack, with an empty zone set to 0.
                                    // With 3 plates, a gap of 3 and a thickness of 2.0, it gives 3
                                    // × 5 − 3 = 12.
                                    CurrentPlateSetting[0].ZHeight = restPlateCount == 0 ? 0 :
                                        restPlateCount * (CurrentPlateSetting[0].HInterval + Math.Round(CurrentE300TProduct.Thickness, 2)) - CurrentPlateSetting[0].HInterval;
                                    break;
                                case 1: // B区
                                    BAreaRestPlateCount = restPlateCount;
                                    CurrentPlateSetting[1].RestPlateCount = restPlateCount;
                                    CurrentPlateSetting[1].ZHeight = restPlateCount == 0 ? 0 :
                                        restPlateCount * (CurrentPlateSetting[1].HInterval + Math.Round(CurrentE300TProduct.Thickness, 2)) - CurrentPlateSetting[1].HInterval;
                                    break;
                                case 2: // C区
                                    CAreaRestPlateCount = restPlateCount;
                                    CurrentPlateSetting[2].RestPlateCount = restPlateCount;
                                    CurrentPlateSetting[2].ZHeight = restPlateCount == 0 ? 0 :
                                        restPlateCount * (CurrentPlateSetting[2].HInterval + Math.Round(CurrentE300TProduct.Thickness, 2)) - CurrentPlateSetting[2].HInterval;
                                    break;
                                case 3: // D区
                                    DAreaRestPlateCount = restPlateCount;
                                    CurrentPlateSetting[3].RestPlateCount = restPlateCount;
                                    CurrentPlateSetting[3].ZHeight = restPlateCount == 0 ? 0 :
                                        restPlateCount * (CurrentPlateSetting[3].HInterval + Math.Round(CurrentE300TProduct.Thickness, 2)) - CurrentPlateSetting[3].HInterval;
                                    break;
                            }
                            //一取完
                            _orderRepository.UpdateRemainingPlateCount(
                                AAreaRestPlateCount,
                                BAreaRestPlateCount,
                                CAreaRestPlateCount,
                                DAreaRestPlateCount
                            );
                            // Scans neighbouring zones in order to find where the robot should
                            // pick next, after the four rest counts have been written to the order
                            // repository.
                            for (int i = 0; i < CurrentPlateSetting.Count - 1; i++)
                            {
                                var currentCount = GetRestPlateCount(i);
                                var nextCount = GetRestPlateCount(i + 1);
                                // When zone i is empty and zone i+1 still has plates, the robot
                                // gets zone i+1's offset and 1-based zone number. For example, A =
                                // 0 and B = 7 gives i = 0, B's offset and zone "2". When zone i
                                // has plates, only the read flag is re-armed. When both are empty,
                                // the scan moves on.
                                if (currentCount == 0 && nextCount != 0)
                                {
                                    //当前料区为空
                                    var metalOffset = new List<double>() { CurrentPlateSetting[i + 1].XOffset, CurrentPlateSetting[i + 1].YOffset };
                                    _robotManager.SetMetalOffset(Offset_X_IO, metalOffset);
                                    // This count was written in the same switch as the property,
                                    // so for a non-zero nextCount it is non-zero as well.
                                    if (CurrentPlateSetting[i + 1].RestPlateCount == 0)
                                    {
                                        break;
                                    }
                                    // i+1 is the next zone's 0-based index, so i+2 is its 1-based
                                    // number, the same numbering the robot reports.
                                    areaIndex = i + 2;
                                    var currentArea = areaIndex.ToString();
                                    _robotManager.ResetMaterialPick("Picked", "Pick", "Pick_Area_Flag", currentArea);
                                    _robotManager.SetReadPickFlag("WorkPieceRead");
                                    break;
                                }
                                else if (currentCount != 0)
                                {
                                    //当前料区还有料或者最后的料区为空了
                                    _robotManager.SetReadPickFlag("WorkPieceRead");
                                    break;
                                }

                            }
                        }
                    }
                    // Counting waits until CheckDevicesReady has seen a robot connection.
                    if (_hasLoaded)
                    {
                        var singleProgRunTimeFlag = "WorkPieceTime";
                        // Returns the robot's work-piece-time flag, which is compared with the
                        // same literal flag string as the pick flag.
                        var timeFlag = _robotManager.ReadSingleProgRunTimeFlag(singleProgRunTimeFlag);
                        Console.WriteLine("timeFlag:" + timeFlag);
                        if (timeFlag == "BOOL$$true,false,")
                        {
                            // The robot's run-time text is parsed to a double, and Convert.ToInt32
                            // rounds it to whole seconds. The SinglePieceTime setter then updates
                            // the hourly rate.
                            SinglePieceTime = Convert.ToInt32(_robotManager.ExtractSecondNumberAsDouble(
                                                    _robotManager.GetSingleProgRunTime("WorkPieceProcessTime")));
                            _totalProducedCount++;
                            CurrentOrder.ProducedQuantity++;
                            // The finished date is stamped only when the count equals the order
                            // quantity exactly, at the moment it is reached.
                            if (CurrentOrder.ProducedQuantity == CurrentOrder.OrderQuantity)
                            {
                                CurrentOrder.FinishedDate = DateTime.Now;
                            }
                            _orderRepository.Update(CurrentOrder);
                        }

                        // isReachOrder limits the end-of-program stop to one send per order.
                        // FirstLoad and a product change clear it again.
                        if (!isReachOrder && CurrentOrder != null && CurrentOrder.ProducedQuantity == CurrentOrder.OrderQuantity)
                        {
                            _robotManager.RobotProgramEndStop();
                            isReachOrder = true;
                        }
                    }

                    // Only elements 0 and 1 are read, so the result needs at least two values.
                    var fingerCompensation = _robotManager.GetFingerCompensation();
                    Finger1Compensation = fingerCompensation[0];
                    Finger2Compensation = fingerCompensation[1];

                    RobotState = _robotManager.GetProgramState();
                    if (RobotState == RobotStatus.Running)
                    {
                        //刹车指令
                        var BrakeBendingSend = _robotManager.BrakeBendingStep();
                        // The robot reports its current bending step as a 1-based number. Step 3
                        // reads RobotSteps[2]; a number larger than the step count is skipped.
                        if (BrakeBendingSend.Count > 0)
                        {
                            int currentRobotStepIndex = Convert.ToInt32(BrakeBendingSend[0]);
                            if (currentRobotStepIndex != lastRobotStepIndex && currentRobotStepIndex <= CurrentE300TProduct?.RobotSteps?.Count)
                            {
                                var fingerLines = new List<double>();
                                // X1 and X2 of that robot step are sent as the two finger lines
                                // with their compensation IO indices, followed by a send flag for
                                // the robot.
                                fingerLines.Add(CurrentE300TProduct.RobotSteps[currentRobotStepIndex - 1].X1);
                                fingerLines.Add(CurrentE300TProduct.RobotSteps[currentRobotStepIndex - 1].X2);
                                _robotManager.FingerCompensation(fingerLines, LeftFingerCompensation_IO, RightFingerCompensation_IO);
                                _robotManager.SetingBendingOffsetSendFlag("BendingOffsetSendFlag");
                            }
                        }
                    }
                    else
                    {
                        // When the robot is not running and the bending machine has stopped, the
                        // start button is enabled again.
                        if (_bendingMachineService.MachineStatus == BendingMachineStatus.MachineStop)
                        {
                            StartButtonEnabled = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        private void ProductionCounter()
        {
            while (true)
            {
                try
                {
                    if (!_robotManager.IsConnected)
                    {
                        Thread.Sleep(150);
                        continue;
                    }

                    // 检查工件时间标志
                    var singleProgRunTimeFlag = "WorkPieceTime";
                    if (_robotManager.ReadSingleProgRunTimeFlag(singleProgRunTimeFlag) == "BOOL$$true,false,")
                    {
                        // 更新单件生产时间
                        SinglePieceTime = Convert.ToInt32(_robotManager.ExtractSecondNumberAsDouble(
                                            _robotManager.GetSingleProgRunTime("WorkPieceProcessTime")));

                        // 更新计数
                        _totalProducedCount++;
                        CurrentOrder.ProducedQuantity++;

                        if (CurrentOrder.ProducedQuantity == CurrentOrder.OrderQuantity)
                        {
                            CurrentOrder.FinishedDate = DateTime.Now;
                        }

                        // 保存到数据库
                        _orderRepository.Update(CurrentOrder);
                    }

                    // 检查是否达到订单数量，如果是则停止机器人
                    if (!isReachOrder && CurrentOrder.ProducedQuantity == CurrentOrder.OrderQuantity)
                    {
                        _robotManager.RobotProgramEndStop();
                        isReachOrder = true;
                    }
                }
                catch (Exception ex)
                {
                    // 记录异常但继续运行
                    Console.WriteLine($"监控生产进度时出错: {ex.Message}");
                }

                Thread.Sleep(150);
            }
        }
        /// <summary>
        /// Set once the end-of-program stop has been sent for the current order, so the loop does
        /// not send it again.
        /// </summary>
        bool isReachOrder = false;
        // 获取指定料区的剩余料数
        private int GetRestPlateCount(int index)
        {
            // Maps a 0-based zone index to its rest-count property. Any other index counts as
            // empty (0).
            switch (index)
            {
                case 0: return AAreaRestPlateCount;
                case 1: return BAreaRestPlateCount;
                case 2: return CAreaRestPlateCount;
                case 3: return DAreaRestPlateCount;
                default: return 0;
            }
        }
        /// <summary>
        /// The pager passes a boxed int that is 1-based. Page 3 shows Steps[2] and sets bend index
        /// 3 on the machine.
        /// </summary>
        public void HandlePageChange(object newPageIndex)
        {
            if (CurrentE300TProduct?.Steps.Count > 0)
            {
                E300TCurrentStep = CurrentE300TProduct?.Steps[(int)newPageIndex - 1];
                _bendingMachineService.SetBendIndex((int)newPageIndex);
            }
        }
        /// <summary>
        /// Same 1-based paging for robot steps. The bending machine is not touched.
        /// </summary>
        public void HandleRobotPageChange(object newPageIndex)
        {
            if (CurrentE300TProduct?.RobotSteps != null && CurrentE300TProduct?.RobotSteps?.Count != 0)
            {
                RobotCurrentStep = CurrentE300TProduct.RobotSteps[(int)newPageIndex - 1];
            }
        }
        /// <summary>
        /// IO indices used by OnStart: the plate offsets, and the plate count and gap of each zone
        /// sent with BlankNumber.
        /// </summary>
        int Offset_PlaneX_IO;
        int Offset_PlaneY_IO;
        int AZone_PlateCount_IO;
        int BZone_PlateCount_IO;
        int CZone_PlateCount_IO;
        int DZone_PlateCount_IO;
        int AZone_PlateGap_IO;
        int BZone_PlateGap_IO;
        int CZone_PlateGap_IO;
        int DZone_PlateGap_IO;
        /// <summary>
        /// Set by the polling thread under _lock just before it assigns RobotSpeed. The setter
        /// clears it after storing that value.
        /// </summary>
        private bool changeFromRead;
        /// <summary>
        /// Connection state seen on the previous poll, used to show the disconnect message once.
        /// </summary>
        private bool lastState;

        /// <summary>
        /// Start sequence. It checks the order and plates, switches the robot on in sustain and run
        /// mode 1, and checks home and sends plate setup on the first run. It then starts the robot
        /// program, waits for it to run and starts or checks the bending machine. Exceptions are
        /// only written to the console.
        /// </summary>
        private void OnStart()
        {
            try
            {
                // 前置检查
                if (!CheckMaterialBeforeStart())
                {
                    return;
                }
                // The servo is switched on and the motion and run mode are set before the home
                // check, so these calls are made even when the check then refuses to start.
                _robotManager.SetServoOn(true);
                _robotManager.RobotRuningchange(MotionMode.sustain);
                _robotManager.RobotRunModeChange(1); // 将机器人设置为单周模式

                // The seven home-axis values are read as strings from the app settings and
                // converted to double for IsHomePoint.
                var HomeAxis = new List<double>();
                HomeAxis.Add(Convert.ToDouble(theApp[0]._a1));
                HomeAxis.Add(Convert.ToDouble(theApp[0]._a2));
                HomeAxis.Add(Convert.ToDouble(theApp[0]._a3));
                HomeAxis.Add(Convert.ToDouble(theApp[0]._a4));
                HomeAxis.Add(Convert.ToDouble(theApp[0]._a5));
                HomeAxis.Add(Convert.ToDouble(theApp[0]._a6));
                HomeAxis.Add(Convert.ToDouble(theApp[0]._a7));
                if (FirstRun)
                {
                    if (!_robotManager.IsHomePoint(HomeAxis))
                    {
                        MessageShow(MessageBoxStyle.Warn, "机器人不在Home点位置，请先回到Home点");
                        return;
                    }
                }
                if (FirstRun)
                {
                    // BlankNumber sends the four zone rest counts to their count IO indices and
                    // the four gaps (HInterval) to their gap IO indices. It reads
                    // CurrentPlateSetting[0] to [3], so the list must hold four entries.
                    _robotManager.BlankNumber(CurrentPlateSetting[0].RestPlateCount, CurrentPlateSetting[1].RestPlateCount, CurrentPlateSetting[2].RestPlateCount, CurrentPlateSetting[3].RestPlateCount,
                        AZone_PlateCount_IO, BZone_PlateCount_IO, CZone_PlateCount_IO, DZone_PlateCount_IO,
                        CurrentPlateSetting[0].HInterval, CurrentPlateSetting[1].HInterval, CurrentPlateSetting[2].HInterval, CurrentPlateSetting[3].HInterval,
                        AZone_PlateGap_IO, BZone_PlateGap_IO, CZone_PlateGap_IO, DZone_PlateGap_IO);
                    // "A" remains only when no zone has plates. Otherwise the first zone with
                    // plates has its offset sent and gives its 1-based number; for example, A = 0
                    // and B = 12 gives "2".
                    var currentArea = "A";
                    for (int i = 0; i < CurrentPlateSetting.Count; i++)
                    {
                        if (CurrentPlateSetting[i].RestPlateCount != 0)
                        {
                            var metalOffset = new List<double>() { CurrentPlateSetting[i].XOffset, CurrentPlateSetting[i].YOffset };
                            _robotManager.SetMetalOffset(Offset_PlaneX_IO, metalOffset);
                            if (i == 0)
                            {
                                currentArea = "1";
                                break;
                            }
                            else if (i == 1)
                            {
                                currentArea = "2";
                                break;
                            }
                            else if (i == 2)
                            {
                                currentArea = "3";
                                break;
                            }
                            else if (i == 3)
                            {
                                currentArea = "4";
                                break;
                            }
                            break;
                        }
                    }
                    // Resets the robot's pick counters for the chosen starting zone and the
                    // first-pick flags of all four zones.
                    _robotManager.ResetPickNum("Picked", "Pick", "Pick_Area_Flag", currentArea,"AFirstPick", "BFirstPick", "CFirstPick", "DFirstPick");
                }
                // A workpiece file named after the robot program is loaded into the station
                // library only when it exists; otherwise this step is skipped.
                if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stations\\shanghai1\\WorkPieces\\", CurrentE300TProduct.RobotProgramName + ".prd")))
                {
                    StationLibrary.LoadPrdWorkpiece(CurrentE300TProduct.RobotProgramName);

                }

                // After ProgRun, the loop below polls the program state every 10 ms. Its counter
                // steps by 10 up to 1000, so it makes at most 100 polls, about one second, and
                // blocks the calling thread meanwhile.
                _robotManager.ProgRun();

                // 等待机器人启动
                for (int i = 0; _robotManager.GetProgramState() != RobotStatus.Running && i < 1000; i += 10)
                {
                    Thread.Sleep(10);
                }
                // A robot that is not running after the wait is stopped again, and nothing is
                // started on the bending machine.
                if (_robotManager.GetProgramState() != RobotStatus.Running)
                {
                    // 机器人启动失败
                    _robotManager.ProgStop();
                    MessageShow(MessageBoxStyle.Warn, "机器人启动失败!");
                    return;
                }
                // A stopped machine starts the product's ProgramName; if that fails, OnStop stops
                // both devices. A machine already running must be on the product's
                // BendProgramName, or the start is refused.
                if (_bendingMachineService.MachineStatus != BendingMachineStatus.MachineRun)
                {

                    if (!_bendingMachineService.StartProgram(CurrentE300TProduct.ProgramName))
                    {
                        MessageShow(MessageBoxStyle.Warn, "折弯机启动失败，请检查软件状态与程序参数!");
                        OnStop();
                        return;
                    }
                }
                else
                {
                    if (_bendingMachineService.CurrentProgram != CurrentE300TProduct.BendProgramName)
                    {
                        // The robot started above is stopped again; the bending machine keeps
                        // running its other program.
                        _robotManager.ProgStop();
                        MessageShow(MessageBoxStyle.Warn, "折弯机启动失败，折弯机当前正在加工其他产品，请检查!");
                        return;
                    }
                }
                StartButtonEnabled = false;
                // Later starts skip the home check and the plate setup until a product change sets
                // FirstRun back to true.
                FirstRun = false;
            }
            catch (Exception ex)
            {
                // 记录详细错误信息
                Console.WriteLine($"启动生产失败: {ex.Message}");
                Console.WriteLine($"OnStart方法执行失败: {ex}");
            }
        }
        private void OnStop()
        {
            // When the first value of the bending-limit flag is 1, nothing is stopped and the
            // start button keeps its state. An empty result goes on to the normal stop.
            var isBendingLimit = _robotManager.IsBendingLimitStop();
            if (isBendingLimit.Count > 0 && isBendingLimit[0] == 1)
            {
                //若是上下模碰撞停止导致的机器人停止则无法停止折弯机
                return;
            }
            StartButtonEnabled = true;//假如机器人启动成功后突然机器人掉线，则转数据后重新启动
            _robotManager.ProgStop();
            // Without a loaded program name, only the robot is stopped.
            if (CurrentE300TProduct?.ProgramName != null)
            {
                _bendingMachineService.StopProgram(CurrentE300TProduct.ProgramName);
            }
        }

        private void OnOpenProductManagement()
        {
            try
            {
                var parameters = new DialogParameters();

                // An empty name is passed when no product or program name is loaded.
                string curProductName = "";
                if (CurrentE300TProduct != null && CurrentE300TProduct.ProgramName != null && CurrentE300TProduct.ProgramName != "")
                {
                    curProductName = CurrentE300TProduct.ProgramName;
                }
                parameters.Add("CurrentE300TProductName", curProductName);
                // ShowDialog is modal, so the callback runs before this method returns.
                _dialogService.ShowDialog("ProductManagementView", parameters, result =>
                {
                    if (result.Result == ButtonResult.OK)
                    {
                        // The old program name is kept before CurrentE300TProduct is replaced, so
                        // the two can be compared afterwards.
                        string currentProgramName = "";
                        if (CurrentE300TProduct?.ProgramName != null)
                        {
                            currentProgramName = CurrentE300TProduct.ProgramName;
                        }

                        // The dialog returns the chosen product under the key
                        // "CurrentE300TProduct". Without one, nothing changes.
                        Product product = result.Parameters.GetValue<Product>(nameof(CurrentE300TProduct));
                        if (product == null)
                        {
                            return;
                        }

                        // 载入当前选择的产品
                        E300tCurrentSelectedPage = 1;//必须在WindowSelectedIndex=E300tCurrentSelectedPage前赋值，因为WindowSelectedIndex的赋值依赖于这个属性
                        CurrentE300TProduct = product;
                        E300tCurrentSelectedPage = 1;
                        E300TCurrentStep = CurrentE300TProduct?.Steps[0];//只是为了显示
                        // The order is looked up by the new product's order number, replacing the
                        // previous order.
                        CurrentOrder = _orderRepository.GetByOrderNumber(CurrentE300TProduct.OrderNumber);
                        // Re-arms the end-stop check for the newly chosen order, as the first load does.
                        isReachOrder = false;
                        // Attaches the step handler to the new product's steps, so edits to them
                        // reach the bending machine.
                        SubscribeToProductSteps(CurrentE300TProduct);
                        _productManager.Save(CurrentE300TProduct);
                        LoadRetrievalAreaImage();

                        // A product with no robot steps gets one empty RobotStep per bending step.
                        // This lets the robot pager and RobotSteps[0] below work.
                        if (CurrentE300TProduct.RobotSteps == null || CurrentE300TProduct.RobotSteps.Count == 0)
                        {
                            CurrentE300TProduct.RobotSteps = new ObservableCollection<RobotStep>();

                            for (int i = 0; i < CurrentE300TProduct.Steps.Count; i++)
                            {
                                CurrentE300TProduct.RobotSteps.Add(new RobotStep());
                            }
                        }
                        RobotCurrentStep = CurrentE300TProduct.RobotSteps[0];

                        RobotCurrentSelectedPage = 1;

                        // Makes the next start check the home position again and send the new
                        // product's plate setup.
                        FirstRun = true;

                        _bendingMachineService.SetBendIndex(1);

                        // A different program name prompts the user to set the pick-up data again
                        // through the material dialog.
                        if (CurrentE300TProduct.ProgramName != currentProgramName)
                        {
                            MessageShow(MessageBoxStyle.Tip, "产品已更换，请重新设置取料信息!", null, 0);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Attaches OnStepPropertyChanged to every current step, and through CollectionChanged to
        /// steps added later. Steps removed from the list are detached.
        /// </summary>
        private void SubscribeToProductSteps(Product product)
        {
            foreach (var step in product.Steps)
            {
                step.PropertyChanged += OnStepPropertyChanged;
            }

            product.Steps.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (Step newStep in e.NewItems)
                    {
                        newStep.PropertyChanged += OnStepPropertyChanged;
                    }
                }
                if (e.OldItems != null)
                {
                    foreach (Step oldStep in e.OldItems)
                    {
                        oldStep.PropertyChanged -= OnStepPropertyChanged;
                    }
                }
            };
        }

        /// <summary>
        /// Sends an edited step value to the bending machine and then saves the product. The
        /// machine is first moved to the edited step's index, because the Modify calls act on the
        /// current bend.
        /// </summary>
        private void OnStepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var changedStep = sender as Step;
            if (_bendingMachineService.CurrentStepIndex != changedStep.Index)
            {
                _bendingMachineService.SetBendIndex(changedStep.Index);
            }
            if (e.PropertyName == nameof(Step.AngleCompensate1))
            {
                _bendingMachineService.ModifyAlpha_1(Convert.ToDouble(changedStep.AngleCompensate1.Value));
                // An edit to the first angle compensation is sent as alpha 1 and also copied into
                // the second compensation value.
                changedStep.AngleCompensate2.Value = changedStep.AngleCompensate1.Value;
            }
            else if (e.PropertyName == nameof(Step.AngleCompensate2))
            {
                _bendingMachineService.ModifyAlpha_2(Convert.ToDouble(changedStep.AngleCompensate2.Value));
            }
            else if (e.PropertyName == nameof(Step.RTarget))
            {
                _bendingMachineService.ModifyRTarget(Convert.ToDouble(changedStep.RTarget.Value));
            }
            else if (e.PropertyName == nameof(Step.X_Targte))
            {
                _bendingMachineService.ModifyXTarget(Convert.ToDouble(changedStep.X_Targte.Value));
            }
            // Every property change saves the product, including properties with no machine call
            // above.
            _productManager.Save(CurrentE300TProduct);
        }
        bool CanStart() => RobotState != RobotStatus.Running;
        /// <summary>
        /// Shared state for the handlers and the polling thread. CurrentPlateSetting holds the zone
        /// settings in order 0 to 3, and theApp holds the settings list of which only element 0 is
        /// used.
        /// </summary>
        private readonly OrderRepository _orderRepository;
        private List<MaterialPickingData> CurrentPlateSetting;
        private IFileManager<TheApp> _theAppManager;
        private List<TheApp> theApp;
        private TcpServer _tcpServer;
        private IFileManager<Product> _productManager;
        /// <summary>
        /// Read on every poll and set only by CheckDevicesReady, under _loadLock, on the UI thread.
        /// </summary>
        private bool _hasLoaded;
        private readonly object _loadLock = new object();
        private string IOSettingFilePath;
        private int lastRobotStepIndex;
        private IOutInStream<ObservableCollection<Analog>> _analogStream;
        private DateTime _productionStartTime;
        /// <summary>
        /// Reset to 0 by FirstLoad and incremented once per finished piece by the polling loop.
        /// </summary>
        private int _totalProducedCount;
        private Thread RefreshRemainPlaneThread;
        private Thread RefreshWprkPiecePlateThread;
        private void OnOpenRobotBasicOperation()
        {
            // Opens the robot basic-operation dialog as a non-modal window, with no parameters and
            // an empty callback.
            _dialogService.Show("RobotBasicOperation", null, result =>
            {

            });
        }

        private void OnOpenMaterialPicking()
        {
            // Without a loaded product, the dialog is not opened.
            if (CurrentE300TProduct == null)
            {
                return;
            }

            var parameters = new DialogParameters();
            // The dialog gets the thickness rounded to two decimals, the same rounding used in the
            // stack-height formulas, together with the current zone list.
            parameters.Add("PlateThickness", Math.Round(CurrentE300TProduct.Thickness, 2));//保存料架数据，为上料机器人的运动提供参数
            parameters.Add("PlateSetting", CurrentPlateSetting);
            _dialogService.ShowDialog("MaterialPicking", parameters, result =>
            {
                if (result.Result == ButtonResult.OK)
                {
                    // On OK, the returned list replaces CurrentPlateSetting, which the polling
                    // thread reads, and is copied into the product's ZoneData.
                    CurrentPlateSetting = result.Parameters.GetValue<List<MaterialPickingData>>("PlateSetting");

                    if (CurrentE300TProduct.ZoneData != null)
                    {
                        CurrentE300TProduct.ZoneData.Clear();
                        CurrentE300TProduct.ZoneData.AddRange(CurrentPlateSetting);
                    }

                    // Indices 0 to 3 are read, so the returned list must hold four zones.
                    AAreaRestPlateCount = CurrentE300TProduct.ZoneData[0].RestPlateCount;
                    BAreaRestPlateCount = CurrentE300TProduct.ZoneData[1].RestPlateCount;
                    CAreaRestPlateCount = CurrentE300TProduct.ZoneData[2].RestPlateCount;
                    DAreaRestPlateCount = CurrentE300TProduct.ZoneData[3].RestPlateCount;
                    AAreaPlateCount = CurrentE300TProduct.ZoneData[0].PlateCount;
                    BAreaPlateCount = CurrentE300TProduct.ZoneData[1].PlateCount;
                    CAreaPlateCount = CurrentE300TProduct.ZoneData[2].PlateCount;
                    DAreaPlateCount = CurrentE300TProduct.ZoneData[3].PlateCount;
                    _productManager.Save(CurrentE300TProduct);//配置保存

                    // Stores the new rest counts in the repository as well, so FirstLoad restores
                    // them the next time it runs.
                    _orderRepository.UpdateRemainingPlateCount(AAreaRestPlateCount, BAreaRestPlateCount, CAreaRestPlateCount, DAreaRestPlateCount);
                }
            });
        }

        /// <summary>
        /// Saves a product received over TCP and raises the server's received flag. The loaded
        /// product does not change.
        /// </summary>
        private void OnNewProductReceived(Product product)
        {
            _productManager.Save(product);
            _tcpServer.IsReceivedNewProduct = true;
        }

        private bool CheckMaterialBeforeStart()
        {
            // 检查订单信息(订单未完成会等待工件加工完成再加工下一个)
            if (CurrentOrder == null)
            {
                MessageShow(MessageBoxStyle.Warn, "当前没有订单，请先选择一个订单。");
                return false;
            }


            // 检查板材信息
            if (CurrentPlateSetting == null || CurrentPlateSetting.Count == 0)
            {
                MessageShow(MessageBoxStyle.Warn, "板材库中没有足够的板材，请先添加板材。");
                return false;
            }

            // Starting needs a current order and at least one zone setting. OnStart itself then
            // indexes four zones.
            return true;
        }
    }
}
