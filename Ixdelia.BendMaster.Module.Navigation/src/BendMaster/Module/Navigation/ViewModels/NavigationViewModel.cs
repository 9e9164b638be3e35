/*
 * Backs the shell's navigation bar. It switches the main content region between four views and
 * drives the window's minimize, maximize and close buttons. Once loaded, it checks software
 * registration. From construction on, a background loop polls the bending machine and the robot
 * for alarms. Each poll is diffed against the previous one; new alarms are stored through the
 * order repository, and additions and removals are applied to CurrentAlarms on the UI dispatcher.
 * The alarm popup and the loop share the onPopupAlarm flag: while the popup is open, the loop
 * publishes CurrentAlarmChangedEvent with the changes instead of reopening it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Events;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.Repositories;
using Ixdelia.BendMaster.Infrastructure.StaticMethods;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Ixdelia.BendMaster.UI.Components;
using Ixdelia.BendMaster.UI.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Ixdelia.BendMaster.Module.Navigation.ViewModels
{
    public class NavigationViewModel : DetailPageViewModelBase
    {
        private readonly IRegionManager _regionManager;
        private readonly IThemeManager _themeManager;
        private readonly RobotManager _robotManager;
        private readonly IBendingMachine _bendingMachineService;
        private readonly IDialogService _dialogService;
        private readonly OrderRepository _orderRepository;

        private readonly IFileManager<TheApp> _theAppManager;
        private readonly List<TheApp> theApp;

        /// <summary>
        /// Add and Del lists hold one poll's diff result for each source, and the old lists hold
        /// the previous poll's snapshot. Only the polling loop reads or writes them.
        /// </summary>
        private List<AlarmParameter> e300TAddList = new List<AlarmParameter>();
        private List<AlarmParameter> e300TDelList = new List<AlarmParameter>();
        private List<AlarmParameter> robotAddList = new List<AlarmParameter>();
        private List<AlarmParameter> robotDelList = new List<AlarmParameter>();
        private List<AlarmParameter> oldE300TAlarms = new List<AlarmParameter>();
        private List<AlarmParameter> oldRobotAlarms = new List<AlarmParameter>();

        /// <summary>
        /// True from opening the alarm popup until its close callback runs. The polling loop reads
        /// it from a worker thread to choose between reopening the popup and publishing changes.
        /// </summary>
        private bool onPopupAlarm = false;
        private ObservableCollection<AlarmParameter> _alarms = new ObservableCollection<AlarmParameter>();

        public DelegateCommand<string> NavigateCommand { get; private set; }
        public DelegateCommand SwitchThemeCommand { get; private set; }
        public DelegateCommand MinimizeWindowCommand { get; private set; }
        public DelegateCommand MaximizeWindowCommand { get; private set; }
        public DelegateCommand CloseWindowCommand { get; private set; }
        public DelegateCommand NavigateToProductionCommand { get; private set; }
        public DelegateCommand NavigateToProductionStatsCommand { get; private set; }
        public DelegateCommand NavigateToStatusMonitorCommand { get; private set; }
        public DelegateCommand NavigateToSystemSettingsCommand { get; private set; }
        public DelegateCommand NavigateToNewProductCommand { get; private set; }
        private bool _hasNewProduct;
        public bool HasNewProduct
        {
            get { return _hasNewProduct; }
            set { SetProperty(ref _hasNewProduct, value); }
        }

        private bool _hasAlarms;
        public bool HasAlarms
        {
            get { return _hasAlarms; }
            set { SetProperty(ref _hasAlarms, value); }
        }


        public DelegateCommand ShowAlarmPopupCommand { get; private set; }

        public NavigationViewModel(IRegionManager regionManager,
            IThemeManager themeManager,
            IDialogService dialogService,
            OrderRepository orderRepository,
            IContainerProvider provider,
            RobotManager robotManager,
            IBendingMachine bendingMachine) : base(provider)
        {
            _regionManager = regionManager;
            _themeManager = themeManager;
            _robotManager = robotManager;
            _bendingMachineService = bendingMachine;
            _dialogService = dialogService;
            _orderRepository = orderRepository;

            // The settings are read once here. CloseWindow later uses the first entry's product
            // name, so the imported list needs at least one item.
            _theAppManager = provider.Resolve<IFileManager<TheApp>>();
            theApp = _theAppManager.Import();

            SwitchThemeCommand = new DelegateCommand(SwitchTheme);
            MinimizeWindowCommand = new DelegateCommand(MinimizeWindow);
            MaximizeWindowCommand = new DelegateCommand(MaximizeWindow);
            CloseWindowCommand = new DelegateCommand(CloseWindow);
            NavigateToProductionCommand = new DelegateCommand(NavigateToProduction);
            NavigateToProductionStatsCommand = new DelegateCommand(NavigateToProductionStats);
            NavigateToStatusMonitorCommand = new DelegateCommand(NavigateToStatusMonitor);
            NavigateToSystemSettingsCommand = new DelegateCommand(NavigateToSystemSettings);
            ShowAlarmPopupCommand = new DelegateCommand(OnShowAlarmPopup);

            // Marks the production tab as selected without requesting navigation, so the region's
            // first content is not set here.
            IsProductionSelected = true;
            // Starts the endless polling loop as soon as the view model is built, before its view
            // loads.
            InitAlarmMonitor();
        }
        /// <summary>
        /// Runs the registration check off the UI thread so it does not hold up loading. Any dialog
        /// it needs is marshalled back through the dispatcher.
        /// </summary>
        protected override void LoadedMethod()
        {
            Task.Run(() =>
            {
                StartSoftWareResgisterCheck();
            });
        }
        private void StartSoftWareResgisterCheck()
        {

            // When verification fails, the license dialog opens on the UI thread. On OK, only a
            // message asking for a restart and a config reload is shown; registration is not
            // verified again here.
            if (!SoftWareRegisterMethod.VerifyRegister())
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dialogService.ShowDialog("RegisterLicenseInputView", null, (arg) =>
                    {
                        if (arg.Result == ButtonResult.OK)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                MessageShow(MessageBoxStyle.Success, "注册成功，请重启软件并重新加载配置!");
                            });
                        }
                    });
                });
            }
        }
        
        #region 系统报警
        private void InitAlarmMonitor()
        {
            // ReadAlarmInfo loops forever, so this task keeps one thread-pool thread busy for the
            // application's lifetime.
            Task.Run(() =>
            {
                ReadAlarmInfo();
            });
        }

        /// <summary>
        /// 读报警信息
        /// </summary>
        private async void ReadAlarmInfo()
        {
            while (true)
            {
                // Clearing first means a source skipped this round, such as a disconnected robot,
                // contributes no changes.
                e300TAddList?.Clear();
                e300TDelList?.Clear();
                robotAddList?.Clear();
                robotDelList?.Clear();

                // Alarms are matched by AlarmId against the last snapshot. For example, old {1, 2}
                // and reported {2, 3} give add {3} and delete {1}, while alarm 2 is left
                // untouched. Each lookup is a linear scan.
                if (_bendingMachineService.Alarms.Count > 0)
                {
                    e300TAddList = _bendingMachineService.Alarms.Where(s => oldE300TAlarms.FirstOrDefault(x => x.AlarmId == s.AlarmId) == null).ToList();
                    e300TDelList = oldE300TAlarms.Where(s => _bendingMachineService.Alarms.FirstOrDefault(x => x.AlarmId == s.AlarmId) == null).ToList();
                }
                else
                {
                    // With no alarms reported, every machine alarm shown after the last poll is
                    // scheduled for removal.
                    e300TDelList = oldE300TAlarms;
                }

                // The robot exposes one current alarm number, with 0 meaning none. While it is
                // disconnected, both robot lists stay empty, so robot alarms already shown remain.
                if (_robotManager.IsConnected)
                {
                    int alarmID = _robotManager.AlarmID;//报警号
                    if (alarmID != 0)
                    {
                        string message = _robotManager.AlarmStr;//报警内容
                        AlarmParameter alarm = new AlarmParameter();
                        alarm.AlarmId = alarmID;
                        // Level and text come from the mapper by ID. The controller's own text is
                        // used only when the mapper returns no message for that ID.
                        alarm.AlarmLevel = RobotAlarmMapper.Instance.GetLevel(alarmID);
                        alarm.Device = UI.Components.DeviceType.Robot;
                        alarm.NameKey = RobotAlarmMapper.Instance.GetMessage(alarmID) == null ?
                            message :
                            RobotAlarmMapper.Instance.GetMessage(alarmID);
                        alarm.DateTime = DateTime.Now;

                        // In both branches every other old robot alarm is dropped, so at most one
                        // robot alarm stays shown. The new one is added only when its ID is not
                        // already present.
                        if (oldRobotAlarms.FirstOrDefault(s => s.AlarmId == alarmID) == null)
                        {
                            robotAddList.Add(alarm);
                            robotDelList = oldRobotAlarms.Where(s => s.AlarmId != alarmID).ToList();
                        }
                        else
                        {
                            robotDelList = oldRobotAlarms.Where(s => s.AlarmId != alarmID).ToList();
                        }
                    }
                    else
                    {
                        robotDelList = oldRobotAlarms;
                    }

                }
                // Only newly appeared alarms are persisted, so an alarm that stays active across
                // polls is stored once.
                foreach (var item in e300TAddList)
                {
                    _orderRepository.AddAlarmParameter(item);
                }
                foreach (var item in robotAddList)
                {
                    _orderRepository.AddAlarmParameter(item);
                }

                // CurrentAlarms is bound to the UI, so it is changed on the dispatcher. The delete
                // lists hold instances from the previous snapshot, which were taken from
                // CurrentAlarms itself, so Remove finds them.
                Application.Current.Dispatcher.Invoke(() =>
                {
                CurrentAlarms.AddRange(e300TAddList);
                CurrentAlarms.AddRange(robotAddList);

                foreach (var item in e300TDelList)
                {
                    CurrentAlarms.Remove(item);
                }
                foreach (var item in robotDelList)
                {
                    CurrentAlarms.Remove(item);
                }
                });


                // The snapshot is rebuilt from the displayed collection after the changes, so the
                // next poll diffs against what is actually shown.
                oldE300TAlarms = CurrentAlarms.Where(a => a.Device == DeviceType.E300t).ToList();
                oldRobotAlarms = CurrentAlarms.Where(a => a.Device == DeviceType.Robot).ToList();

                HasAlarms = CurrentAlarms.Count > 0;
                // With alarms present and no popup open, the popup opens only if this poll found
                // something new. While the popup is open, the combined add and delete lists are
                // published instead.
                if (CurrentAlarms.Count > 0)
                {
                    if (!onPopupAlarm)
                    {
                        if (e300TAddList.Count > 0 || robotAddList.Count > 0)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ShowAlarmPopupCommand.Execute();
                            });
                        }
                    }
                    else
                    {
                        List<AlarmParameter> addList = new List<AlarmParameter>();
                        addList.AddRange(e300TAddList);
                        addList.AddRange(robotAddList);
                        List<AlarmParameter> delList = new List<AlarmParameter>();
                        delList.AddRange(e300TDelList);
                        delList.AddRange(robotDelList);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            EventAggregator?.GetEvent<CurrentAlarmChangedEvent>().Publish(new Tuple<List<AlarmParameter>, List<AlarmParameter>>(addList, delList));
                        });
                    }
                }
                else if (onPopupAlarm)
                {
                    // A pair of nulls tells listeners that no alarms remain while the popup is
                    // still open.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        EventAggregator?.GetEvent<CurrentAlarmChangedEvent>().Publish(new Tuple<List<AlarmParameter>, List<AlarmParameter>>(null, null));
                    });
                }
                else
                {
                    // With no alarms and no popup, the collection is cleared outright.
                    Application.Current.Dispatcher.Invoke(() => CurrentAlarms.Clear());
                }

                // Blocks the worker thread for 100 ms, so the loop polls about ten times a second.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// 单击系统报警
        /// </summary>
        private void OnShowAlarmPopup()
        {
            var parm = new DialogParameters();
            List<AlarmParameter> currentAlarms = new List<AlarmParameter>();
            foreach (var item in CurrentAlarms)
            {
                currentAlarms.Add(item);
            }
            DialogParameters parm1 = new DialogParameters();
            // The popup receives a copy of CurrentAlarms, so later edits by the loop do not change
            // its list. The loop sends those edits through CurrentAlarmChangedEvent instead.
            parm1.Add("CurrentAlarms", new List<AlarmParameter>(CurrentAlarms));
            Application.Current.Dispatcher.Invoke(() =>
            {
                _dialogService.Show("AlarmPopup", parm1, (result) =>
                {
                    onPopupAlarm = false;
                });
            });

            // Set after Show returns, since Show does not wait for the dialog to close. The close
            // callback resets the flag so the next new alarm reopens the popup.
            onPopupAlarm = true;
        }

        /// <summary>
        /// Bound by the view and edited by the polling loop through the dispatcher. Replacing the
        /// instance through the setter would detach the loop's snapshots from it.
        /// </summary>
        public ObservableCollection<AlarmParameter> CurrentAlarms
        {
            get { return _alarms; }
            set { SetProperty(ref _alarms, value); }
        }
        #endregion

        private bool _isProductionSelected;
        public bool IsProductionSelected
        {
            get => _isProductionSelected;
            set => SetProperty(ref _isProductionSelected, value);
        }

        private bool _isProductionStatsSelected;
        public bool IsProductionStatsSelected
        {
            get => _isProductionStatsSelected;
            set => SetProperty(ref _isProductionStatsSelected, value);
        }

        private bool _isStatusMonitorSelected;
        public bool IsStatusMonitorSelected
        {
            get => _isStatusMonitorSelected;
            set => SetProperty(ref _isStatusMonitorSelected, value);
        }

        private bool _isSystemSettingsSelected;
        public bool IsSystemSettingsSelected
        {
            get => _isSystemSettingsSelected;
            set => SetProperty(ref _isSystemSettingsSelected, value);
        }

        public void SwitchTheme()
        {
            // Always applies the dark theme; a second call does not switch back.
            _themeManager.UpdateTheme(ThemeType.Dark);
        }

        /// <summary>
        /// Each navigate method leaves exactly one selection flag true, which keeps a single tab
        /// highlighted. All four target ContentRegion.
        /// </summary>
        private void NavigateToProduction()
        {
            IsProductionSelected = true;
            IsProductionStatsSelected = false;
            IsStatusMonitorSelected = false;
            IsSystemSettingsSelected = false;
            _regionManager.RequestNavigate("ContentRegion", "ProductionView");
        }
        private void NavigateToProductionStats()
        {
            IsProductionSelected = false;
            IsProductionStatsSelected = true;
            IsStatusMonitorSelected = false;
            IsSystemSettingsSelected = false;
            _regionManager.RequestNavigate("ContentRegion", "ProductionStatsView");
        }

        private void NavigateToStatusMonitor()
        {
            IsProductionSelected = false;
            IsProductionStatsSelected = false;
            IsStatusMonitorSelected = true;
            IsSystemSettingsSelected = false;
            _regionManager.RequestNavigate("ContentRegion", "StatusMonitorView");
        }

        private void NavigateToSystemSettings()
        {
            IsProductionSelected = false;
            IsProductionStatsSelected = false;
            IsStatusMonitorSelected = false;
            IsSystemSettingsSelected = true;
            _regionManager.RequestNavigate("ContentRegion", "SystemSettingsView");
        }

        private void MaximizeWindow()
        {
            // Toggles the main window between maximized and normal.
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
                SystemCommands.RestoreWindow(Application.Current.MainWindow);
            else
                SystemCommands.MaximizeWindow(Application.Current.MainWindow);
        }

        private void MinimizeWindow()
        {
            SystemCommands.MinimizeWindow(Application.Current.MainWindow);
        }

        private void CloseWindow()
        {
            // Stops the robot and the machine program before closing the window. The machine
            // program is identified by the product name read at construction.
            _robotManager.ProgStop();
            _bendingMachineService.StopProgram(theApp[0].CurrentProductName);
            SystemCommands.CloseWindow(Application.Current.MainWindow);
        }
    }
}
