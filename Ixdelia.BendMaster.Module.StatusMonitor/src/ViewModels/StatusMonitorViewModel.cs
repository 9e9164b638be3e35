/*
 * Backs a status page that lists user-defined digital and analog I/O points in seven groups:
 * physical and virtual digital inputs and outputs, physical analog inputs, and virtual analog
 * inputs and outputs. It lets the user add, edit, move and delete these points, and it keeps their
 * live values current. Each group is an ObservableCollection that is loaded from, and saved to,
 * its own JSON file under the application's Monitor folder, keyed by the property name. Adding
 * goes through a non-modal dialog whose result comes back as an AddIOParameterEvent, while editing
 * uses a modal dialog whose close callback updates the selected item and rewrites the affected
 * files. While the page is shown, a background loop polls the robot manager every 500 ms and
 * writes each point's value by its 1-based Index, and SetIOValue is called only for virtual
 * digital and analog outputs.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Events;
using Ixdelia.BendMaster.Infrastructure.FileManager;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdelia.BendMaster.Module.StatusMonitor.ViewModels
{
    /// <summary>
    /// Implements INavigationAware so the polling loop runs only between OnNavigatedTo and
    /// OnNavigatedFrom. Because IsNavigationTarget returns true, the region reuses this one
    /// instance, and with it the loaded collections, on every visit.
    /// </summary>
    public class StatusMonitorViewModel : DetailPageViewModelBase, INavigationAware
    {
        /// <summary>
        /// Shared by every add, edit and action dialog below; dialogs are picked by registered view
        /// name, mainly the common MonitorParameterView.
        /// </summary>
        public IDialogService _dialogService;
        /// <summary>
        /// Sole source of live values for the polling loop and sole target of virtual output
        /// writes; the loop queries it only while IsConnected is true.
        /// </summary>
        private readonly RobotManager _robotManager;
        /// <summary>
        /// Both streams serialize a whole collection as JSON, so every save rewrites the full file
        /// for one group rather than a single point.
        /// </summary>
        IOutInStream<ObservableCollection<Digital>> _digitalStream;
        IOutInStream<ObservableCollection<Analog>> _analogStream;
        /// <summary>
        /// Built by appending "Monitor" to BaseDirectory, which normally ends with a directory
        /// separator, so the folder sits beside the executable.
        /// </summary>
        string _basePath;
        /// <summary>
        /// Selects the active group family: 0 physical digital, 1 virtual digital, 2 physical
        /// analog, 3 virtual analog, as the dialog titles and the add handler show.
        /// </summary>
        private int _currentMonitorIndex;

        public int CurrentMonitorIndex
        {
            get { return _currentMonitorIndex; }
            set
            {
                SetProperty(ref _currentMonitorIndex, value);
                // Published on every set, even when the value is unchanged and SetProperty raised
                // no notification, so subscribers always learn the current index.
                EventAggregator.GetEvent<AddIOIndexChangedEvent>().Publish(value);
            }
        }

        private bool _iOParameterEditing;

        /// <summary>
        /// Only EditIOParameterCommand flips this flag and nothing in this class reads it, so its
        /// effect lies with whatever binds to it.
        /// </summary>
        public bool IOParameterEditing
        {
            get { return _iOParameterEditing; }
            set { SetProperty(ref _iOParameterEditing, value); }
        }

        /// <summary>
        /// Loads all seven groups before subscribing to the add event, so any item that arrives
        /// later is appended to the imported collections rather than to the initial empty ones.
        /// </summary>
        public StatusMonitorViewModel(
            IDialogService dialogService,
            RobotManager robotManager,
            IBendingMachine bendingMachine,
            TcpServer tcpServer,
            IContainerProvider provider,
            IFileManager<Product> productManager) : base(provider)
        {
            _dialogService = dialogService;
            _robotManager = robotManager;
            _digitalStream = new JsonIOStream<ObservableCollection<Digital>>();
            _analogStream = new JsonIOStream<ObservableCollection<Analog>>();
            _basePath = AppDomain.CurrentDomain.BaseDirectory + "Monitor";
            // Ensures the folder exists before the imports read from it and before any later save
            // writes into it.
            if (!Directory.Exists(_basePath))
            {
                Directory.CreateDirectory(_basePath);
            }
            //获取配置文件
            PhysicsOutputDigitals = DigitalImport(nameof(PhysicsOutputDigitals));
            // Each file is named after its property through nameof, e.g. VirtualInputDigitals.io.
            // Renaming a property therefore points at a new file and starts that group empty. Any
            // failed import likewise yields an empty collection.
            PhysicsInputDigitals = DigitalImport(nameof(PhysicsInputDigitals));
            VirtualOutputDigitals = DigitalImport(nameof(VirtualOutputDigitals));
            VirtualInputDigitals = DigitalImport(nameof(VirtualInputDigitals));
            PhysicsInputAnalogs = AnalogImport(nameof(PhysicsInputAnalogs));
            VirtualInputAnalogs = AnalogImport(nameof(VirtualInputAnalogs));
            VirtualOutputAnalogs = AnalogImport(nameof(VirtualOutputAnalogs));

            // Receives the item built by the non-modal add dialog. parm must be non-null because
            // GetType is called on it. Only objects whose exact runtime type is Digital or Analog
            // are taken, not subclasses, and the variable of the other type stays a freshly
            // constructed instance.
            EventAggregator.GetEvent<AddIOParameterEvent>().Subscribe((parm) =>
            {
                Digital digital = new Digital();
                Analog analog = new Analog();
                if (parm.GetType() == typeof(Digital))
                {
                    digital = (Digital)parm;
                }
                else if (parm.GetType() == typeof(Analog))
                {
                    analog = (Analog)parm;
                }

                // Routes by the active index, not by the item's type: indices 0 and 1 look only at
                // the digital, and 2 and 3 only at the analog. Example: with index 1, a Digital
                // with IOType Output is appended to VirtualOutputDigitals and that file is
                // rewritten. Index 2 accepts only Input, an IOType matching no branch adds
                // nothing, and Add does not check for an existing point with the same Index.
                switch (CurrentMonitorIndex)
                {
                    case 0:
                        if (digital.IOType == IO.Input)
                        {
                            PhysicsInputDigitals.Add(digital);
                            DigitalSave(PhysicsInputDigitals, nameof(PhysicsInputDigitals));
                            break;
                        }
                        if (digital.IOType == IO.Output)
                        {
                            PhysicsOutputDigitals.Add(digital);
                            DigitalSave(PhysicsOutputDigitals, nameof(PhysicsOutputDigitals));
                            break;
                        }
                        break;

                    case 1:
                        if (digital.IOType == IO.Input)
                        {
                            VirtualInputDigitals.Add(digital);
                            DigitalSave(VirtualInputDigitals, nameof(VirtualInputDigitals));
                            break;
                        }
                        if (digital.IOType == IO.Output)
                        {
                            VirtualOutputDigitals.Add(digital);
                            DigitalSave(VirtualOutputDigitals, nameof(VirtualOutputDigitals));
                            break;
                        }
                        break;

                    case 2:
                        if (analog.IOType == IO.Input)
                        {
                            PhysicsInputAnalogs.Add(analog);
                            AnalogSave(PhysicsInputAnalogs, nameof(PhysicsInputAnalogs));
                            break;
                        }
                        break;

                    case 3:
                        if (analog.IOType == IO.Input)
                        {
                            VirtualInputAnalogs.Add(analog);
                            AnalogSave(VirtualInputAnalogs, nameof(VirtualInputAnalogs));
                            break;
                        }
                        if (analog.IOType == IO.Output)
                        {
                            VirtualOutputAnalogs.Add(analog);
                            AnalogSave(VirtualOutputAnalogs, nameof(VirtualOutputAnalogs));
                            break;
                        }
                        break;
                }
            });
        }

        #region 通过Digital和Analog的IO类型进行监控

        /// <summary>
        /// Selection for the physical digital input list; its edit and delete commands act on
        /// whatever this holds.
        /// </summary>
        private Digital _physicsInputDigitalSelected;

        /// <summary>
        /// Opens the add dialog non-modally, titled for the active index; for an index outside 0 to
        /// 3 no Title is passed. The close callback is empty because the new item returns through
        /// AddIOParameterEvent, handled in the constructor. Like every command here, the getter
        /// builds a new DelegateCommand on each read.
        /// </summary>
        public DelegateCommand AddIOParameterCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    DialogParameters param = new DialogParameters();

                    switch (CurrentMonitorIndex)
                    {
                        case 0:
                            param.Add("Title", TranslationManager.GetTranslation("AddPhysicalDigital"));
                            break;

                        case 1:
                            param.Add("Title", TranslationManager.GetTranslation("AddVirtualDigital"));
                            break;

                        case 2:
                            param.Add("Title", TranslationManager.GetTranslation("AddPhysicalAnalog"));
                            break;

                        case 3:
                            param.Add("Title", TranslationManager.GetTranslation("AddVirtualAnalog"));
                            break;

                        default:
                            break;
                    }

                    _dialogService.Show("MonitorParameterView", param, (arg) => { });
                });
            }
        }

        /// <summary>
        /// Close callback for editing a physical digital input; any result other than OK changes
        /// nothing. On OK it copies Describe and Index onto the selected item. A changed direction
        /// is treated as a move to the output group, so the item is set to Output, appended to
        /// PhysicsOutputDigitals and removed from PhysicsInputDigitals. Both files are rewritten
        /// whether or not a move happened.
        /// </summary>
        private void OnStatusMonitorPhysicsInputParameterClosed(IDialogResult arg)
        {
            if (arg.Result == ButtonResult.OK)
            {
                PhysicsInputDigitalSelected.Name = arg.Parameters.GetValue<string>("Describe");
                PhysicsInputDigitalSelected.Index = arg.Parameters.GetValue<int>("Index");
                IO type = arg.Parameters.GetValue<bool>("IsInput") ? IO.Input : IO.Output;
                if (PhysicsInputDigitalSelected.IOType != type)
                {
                    PhysicsInputDigitalSelected.IOType = IO.Output;
                    PhysicsOutputDigitals.Add(PhysicsInputDigitalSelected);
                    PhysicsInputDigitals.Remove(PhysicsInputDigitalSelected);
                }
                DigitalSave(PhysicsInputDigitals, nameof(PhysicsInputDigitals));
                DigitalSave(PhysicsOutputDigitals, nameof(PhysicsOutputDigitals));
            }
        }

        /// <summary>
        /// Toggles IOParameterEditing and changes no other state.
        /// </summary>
        public DelegateCommand EditIOParameterCommand
        {
            get { return new DelegateCommand(() => { IOParameterEditing = !IOParameterEditing; }); }
        }

        /// <summary>
        /// Must be non-null before EditPhysicsInputDigitalParmCommand runs, because that command
        /// and its callback dereference it.
        /// </summary>
        public Digital PhysicsInputDigitalSelected
        {
            get { return _physicsInputDigitalSelected; }
            set { SetProperty(ref _physicsInputDigitalSelected, value); }
        }

        private Digital _physicsOutputDigitalSelected;

        public Digital PhysicsOutputDigitalSelected
        {
            get { return _physicsOutputDigitalSelected; }
            set { SetProperty(ref _physicsOutputDigitalSelected, value); }
        }

        private ObservableCollection<Digital> physicsInputDigitals = new ObservableCollection<Digital>();

        /// <summary>
        /// The setter raises change notification, so the constructor's reassignment rebinds the
        /// view; the polling loop reads whichever instance is current on each pass.
        /// </summary>
        public ObservableCollection<Digital> PhysicsInputDigitals
        {
            get { return physicsInputDigitals; }
            set { SetProperty(ref physicsInputDigitals, value); }
        }

        private ObservableCollection<Digital> physicsOutputDigitals = new ObservableCollection<Digital>();

        public ObservableCollection<Digital> PhysicsOutputDigitals
        {
            get { return physicsOutputDigitals; }
            set { SetProperty(ref physicsOutputDigitals, value); }
        }

        /// <summary>
        /// Prefills the shared MonitorParameterView with the selected item's Name, Index and
        /// direction, then shows it modally. The command parameter is ignored. The dialog hands
        /// back the same keys, Describe, Index and IsInput, which the close callback reads.
        /// </summary>
        public DelegateCommand<object> EditPhysicsInputDigitalParmCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    DialogParameters param = new DialogParameters();
                    param.Add("Title", TranslationManager.GetTranslation("EditPhysicalDigitalIO"));
                    param.Add("Describe", PhysicsInputDigitalSelected.Name);
                    param.Add("Index", PhysicsInputDigitalSelected.Index);
                    param.Add("IsInput", PhysicsInputDigitalSelected.IOType == IO.Input);
                    _dialogService.ShowDialog("MonitorParameterView", param, (arg) => { OnStatusMonitorPhysicsInputParameterClosed(arg); });
                });
            }
        }

        /// <summary>
        /// Same flow as the input edit command, but it uses the physical output selection and
        /// routes the result to the output close callback.
        /// </summary>
        public DelegateCommand<object> EditPhysicsOutputDigitalParmCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    DialogParameters param = new DialogParameters();
                    param.Add("Title", TranslationManager.GetTranslation("EditPhysicalDigitalIO"));
                    param.Add("Describe", PhysicsOutputDigitalSelected.Name);
                    param.Add("Index", PhysicsOutputDigitalSelected.Index);
                    param.Add("IsInput", PhysicsOutputDigitalSelected.IOType == IO.Input);
                    _dialogService.ShowDialog("MonitorParameterView", param, (arg) => { OnStatusMonitorPhysicsOutputParameterClosed(arg); });
                });
            }
        }

        /// <summary>
        /// Mirror of the input callback: on OK, a changed direction sets IOType to Input and moves
        /// the item from PhysicsOutputDigitals to PhysicsInputDigitals, then both physical digital
        /// files are saved.
        /// </summary>
        private void OnStatusMonitorPhysicsOutputParameterClosed(IDialogResult arg)
        {
            if (arg.Result == ButtonResult.OK)
            {
                PhysicsOutputDigitalSelected.Name = arg.Parameters.GetValue<string>("Describe");
                PhysicsOutputDigitalSelected.Index = arg.Parameters.GetValue<int>("Index");
                IO io = arg.Parameters.GetValue<bool>("IsInput") ? IO.Input : IO.Output;
                if (PhysicsOutputDigitalSelected.IOType != io)
                {
                    PhysicsOutputDigitalSelected.IOType = IO.Input;
                    PhysicsInputDigitals.Add(PhysicsOutputDigitalSelected);
                    PhysicsOutputDigitals.Remove(PhysicsOutputDigitalSelected);
                }
                DigitalSave(PhysicsInputDigitals, nameof(PhysicsInputDigitals));
                DigitalSave(PhysicsOutputDigitals, nameof(PhysicsOutputDigitals));
            }
        }

        /// <summary>
        /// Removes the selection and rewrites only the input file. If the selection is null or not
        /// in the list, Remove returns false and the unchanged list is saved again.
        /// </summary>
        public DelegateCommand<object> DeletePhysicsInputDigitalParmCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    PhysicsInputDigitals.Remove(PhysicsInputDigitalSelected);
                    DigitalSave(PhysicsInputDigitals, nameof(PhysicsInputDigitals));
                });
            }
        }

        /// <summary>
        /// Same as the input delete, but for the physical output list and its file.
        /// </summary>
        public DelegateCommand<object> DeletePhysicsOutputDigitalParmCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    PhysicsOutputDigitals.Remove(PhysicsOutputDigitalSelected);
                    DigitalSave(PhysicsOutputDigitals, nameof(PhysicsOutputDigitals));
                });
            }
        }

        /// <summary>
        /// Set just before the action dialog is shown and cleared only by its close callback, so
        /// this view model opens at most one such non-modal dialog at a time.
        /// </summary>
        bool _isMonitorDialogOpen = false;

        /// <summary>
        /// The first click opens DigitalOutputActionView with the selected output, and later clicks
        /// while it is open open nothing new. Every click, including the first, publishes
        /// OperateDigitalChangedEvent with the current selection, so subscribers follow the
        /// selection while the dialog stays open.
        /// </summary>
        public DelegateCommand ClickPhysicsOutputDigitalParmCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (!_isMonitorDialogOpen)
                    {
                        _isMonitorDialogOpen = true;
                        DialogParameters param = new DialogParameters();
                        param.Add("CurrentDigital", PhysicsOutputDigitalSelected);
                        _dialogService.Show("DigitalOutputActionView", param, (arg) => { OnMonitorDialogClosed(arg); });
                    }
                    EventAggregator.GetEvent<OperateDigitalChangedEvent>().Publish(PhysicsOutputDigitalSelected);
                });
            }
        }

        /// <summary>
        /// Runs on close with any result, so the next click opens a fresh dialog.
        /// </summary>
        private void OnMonitorDialogClosed(IDialogResult arg)
        {
            _isMonitorDialogOpen = false;
        }

        private Digital _virtualInputDigitalSelected;

        /// <summary>
        /// Selection for the virtual digital input list, dereferenced by its edit command and
        /// callback.
        /// </summary>
        public Digital VirtualInputDigitalSelected
        {
            get { return _virtualInputDigitalSelected; }
            set { SetProperty(ref _virtualInputDigitalSelected, value); }
        }

        private Digital _virtualOutputDigitalSelected;

        /// <summary>
        /// Selection for the virtual digital output list; the toggle command reads its Value and
        /// Index, so it must be set before that command runs.
        /// </summary>
        public Digital VirtualOutputDigitalSelected
        {
            get { return _virtualOutputDigitalSelected; }
            set { SetProperty(ref _virtualOutputDigitalSelected, value); }
        }

        private ObservableCollection<Digital> virtualInputDigitals = new ObservableCollection<Digital>();

        public ObservableCollection<Digital> VirtualInputDigitals
        {
            get { return virtualInputDigitals; }
            set { SetProperty(ref virtualInputDigitals, value); }
        }

        private ObservableCollection<Digital> virtualOutputDigitals = new ObservableCollection<Digital>();

        public ObservableCollection<Digital> VirtualOutputDigitals
        {
            get { return virtualOutputDigitals; }
            set { SetProperty(ref virtualOutputDigitals, value); }
        }

        /// <summary>
        /// Edits a virtual digital input through the same MonitorParameterView and keys as the
        /// physical points, differing only in title and close callback.
        /// </summary>
        public DelegateCommand<object> EditVirtualInputDigitalParmCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    DialogParameters param = new DialogParameters();
                    param.Add("Title", TranslationManager.GetTranslation("EditVirtualDigitalIO"));
                    param.Add("Describe", VirtualInputDigitalSelected.Name);
                    param.Add("Index", VirtualInputDigitalSelected.Index);
                    param.Add("IsInput", VirtualInputDigitalSelected.IOType == IO.Input);
                    _dialogService.ShowDialog("MonitorParameterView", param, (arg) => { OnStatusMonitorVirtualInputParameterClosed(arg); });
                });
            }
        }

        /// <summary>
        /// Virtual digital output counterpart of the edit command above, routed to its own close
        /// callback.
        /// </summary>
        public DelegateCommand<object> EditVirtualOutputDigitalParmCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    DialogParameters param = new DialogParameters();
                    param.Add("Title", TranslationManager.GetTranslation("EditVirtualDigitalIO"));
                    param.Add("Describe", VirtualOutputDigitalSelected.Name);
                    param.Add("Index", VirtualOutputDigitalSelected.Index);
                    param.Add("IsInput", VirtualOutputDigitalSelected.IOType == IO.Input);
                    _dialogService.ShowDialog("MonitorParameterView", param, (arg) => { OnStatusMonitorVirtualOutputParameterClosed(arg); });
                });
            }
        }

        /// <summary>
        /// On OK, updates Name and Index. A changed direction moves the item from
        /// VirtualInputDigitals to VirtualOutputDigitals as Output. Both virtual digital files are
        /// rewritten.
        /// </summary>
        private void OnStatusMonitorVirtualInputParameterClosed(IDialogResult arg)
        {
            if (arg.Result == ButtonResult.OK)
            {
                VirtualInputDigitalSelected.Name = arg.Parameters.GetValue<string>("Describe");
                VirtualInputDigitalSelected.Index = arg.Parameters.GetValue<int>("Index");
                IO io = arg.Parameters.GetValue<bool>("IsInput") ? IO.Input : IO.Output;
                if (VirtualInputDigitalSelected.IOType != io)
                {
                    VirtualInputDigitalSelected.IOType = IO.Output;
                    VirtualOutputDigitals.Add(VirtualInputDigitalSelected);
                    VirtualInputDigitals.Remove(VirtualInputDigitalSelected);
                }
                DigitalSave(VirtualInputDigitals, nameof(VirtualInputDigitals));
                DigitalSave(VirtualOutputDigitals, nameof(VirtualOutputDigitals));
            }
        }

        /// <summary>
        /// Mirror of the virtual input callback: a changed direction moves the item into
        /// VirtualInputDigitals as Input, and both files are saved.
        /// </summary>
        private void OnStatusMonitorVirtualOutputParameterClosed(IDialogResult arg)
        {
            if (arg.Result == ButtonResult.OK)
            {
                VirtualOutputDigitalSelected.Name = arg.Parameters.GetValue<string>("Describe");
                VirtualOutputDigitalSelected.Index = arg.Parameters.GetValue<int>("Index");
                IO io = arg.Parameters.GetValue<bool>("IsInput") ? IO.Input : IO.Output;
                if (VirtualOutputDigitalSelected.IOType != io)
                {
                    VirtualOutputDigitalSelected.IOType = IO.Input;
                    VirtualInputDigitals.Add(VirtualOutputDigitalSelected);
                    VirtualOutputDigitals.Remove(VirtualOutputDigitalSelected);
                }
                DigitalSave(VirtualInputDigitals, nameof(VirtualInputDigitals));
                DigitalSave(VirtualOutputDigitals, nameof(VirtualOutputDigitals));
            }
        }

        /// <summary>
        /// Removes the virtual input selection and rewrites only its file; a null or absent
        /// selection just re-saves the list.
        /// </summary>
        public DelegateCommand<object> DeleteVirtualInputDigitalParmCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    VirtualInputDigitals.Remove(VirtualInputDigitalSelected);
                    DigitalSave(VirtualInputDigitals, nameof(VirtualInputDigitals));
                });
            }
        }

        /// <summary>
        /// Removes the virtual output selection and rewrites only its file.
        /// </summary>
        public DelegateCommand<object> DeleteVirtualOutputDigitalParmCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    VirtualOutputDigitals.Remove(VirtualOutputDigitalSelected);
                    DigitalSave(VirtualOutputDigitals, nameof(VirtualOutputDigitals));
                });
            }
        }

        /// <summary>
        /// Toggles a virtual digital output by writing the inverse of its last polled Value to
        /// channel Index on the SimDO target: true writes 0, false writes 1. The displayed Value
        /// changes only when a later poll reads the new state back, about 500 ms later at most.
        /// </summary>
        public DelegateCommand ClickVirtualOutputDigitalParmCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    int value = VirtualOutputDigitalSelected.Value ? 0 : 1;
                    _robotManager.SetIOValue(VirtualOutputDigitalSelected.Index, "SimDO", new List<double>() { value });
                });
            }
        }

        #endregion 通过Digital和Analog的IO类型进行监控

        #region 监控物理输入输出的Analog

        private Analog _physicsInputAnalogSelected;

        /// <summary>
        /// Selection for the physical analog input list, dereferenced by its edit command and
        /// callback.
        /// </summary>
        public Analog PhysicsInputAnalogSelected
        {
            get { return _physicsInputAnalogSelected; }
            set { SetProperty(ref _physicsInputAnalogSelected, value); }
        }

        private ObservableCollection<Analog> physicsInputAnalogs = new ObservableCollection<Analog>();

        public ObservableCollection<Analog> PhysicsInputAnalogs
        {
            get { return physicsInputAnalogs; }
            set { SetProperty(ref physicsInputAnalogs, value); }
        }

        /// <summary>
        /// Shows the shared dialog, prefilled from the selected physical analog input.
        /// </summary>
        public DelegateCommand<object> EditPhysicsInputAnalogParmCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    DialogParameters param = new DialogParameters();
                    param.Add("Title", TranslationManager.GetTranslation("EditPhysicalAnalog"));
                    param.Add("Describe", PhysicsInputAnalogSelected.Name);
                    param.Add("Index", PhysicsInputAnalogSelected.Index);
                    param.Add("IsInput", PhysicsInputAnalogSelected.IOType == IO.Input);
                    _dialogService.ShowDialog("MonitorParameterView", param, (arg) => { OnStatusMonitorPhysicsInputAnalogParameterClosed(arg); });
                });
            }
        }

        /// <summary>
        /// Unlike the other callbacks, this one writes the chosen direction straight onto the item
        /// and leaves it in PhysicsInputAnalogs. No physical analog output collection exists, and
        /// only that one file is saved.
        /// </summary>
        private void OnStatusMonitorPhysicsInputAnalogParameterClosed(IDialogResult arg)
        {
            if (arg.Result == ButtonResult.OK)
            {
                PhysicsInputAnalogSelected.Name = arg.Parameters.GetValue<string>("Describe");
                PhysicsInputAnalogSelected.Index = arg.Parameters.GetValue<int>("Index");
                PhysicsInputAnalogSelected.IOType = arg.Parameters.GetValue<bool>("IsInput") ? IO.Input : IO.Output;
                AnalogSave(PhysicsInputAnalogs, nameof(PhysicsInputAnalogs));
            }
        }

        /// <summary>
        /// Removes the physical analog selection and rewrites its file.
        /// </summary>
        public DelegateCommand<object> DeletePhysicsInputAnalogParmCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    PhysicsInputAnalogs.Remove(PhysicsInputAnalogSelected);
                    AnalogSave(PhysicsInputAnalogs, nameof(PhysicsInputAnalogs));
                });
            }
        }

        #endregion 监控物理输入输出的Analog

        #region 监控虚拟输入输出的Analog

        private Analog _virtualInputAnalogSelected;

        /// <summary>
        /// Selection for the virtual analog input list.
        /// </summary>
        public Analog VirtualInputAnalogSelected
        {
            get { return _virtualInputAnalogSelected; }
            set { SetProperty(ref _virtualInputAnalogSelected, value); }
        }

        private Analog _virtualOutputAnalogSelected;

        /// <summary>
        /// Selection for the virtual analog output list; VirtualOutputValueChangedCommand writes to
        /// its Index, so it must be set before a value is sent.
        /// </summary>
        public Analog VirtualOutputAnalogSelected
        {
            get { return _virtualOutputAnalogSelected; }
            set { SetProperty(ref _virtualOutputAnalogSelected, value); }
        }

        private ObservableCollection<Analog> virtualInputAnalogs = new ObservableCollection<Analog>();

        public ObservableCollection<Analog> VirtualInputAnalogs
        {
            get { return virtualInputAnalogs; }
            set { SetProperty(ref virtualInputAnalogs, value); }
        }

        private ObservableCollection<Analog> virtualOutputAnalogs = new ObservableCollection<Analog>();

        public ObservableCollection<Analog> VirtualOutputAnalogs
        {
            get { return virtualOutputAnalogs; }
            set { SetProperty(ref virtualOutputAnalogs, value); }
        }

        /// <summary>
        /// Edits a virtual analog input through the shared dialog.
        /// </summary>
        public DelegateCommand<object> EditVirtualInputAnalogParmCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    DialogParameters param = new DialogParameters();
                    param.Add("Title", TranslationManager.GetTranslation("EditVirtualAnalog"));
                    param.Add("Describe", VirtualInputAnalogSelected.Name);
                    param.Add("Index", VirtualInputAnalogSelected.Index);
                    param.Add("IsInput", VirtualInputAnalogSelected.IOType == IO.Input);
                    _dialogService.ShowDialog("MonitorParameterView", param, (arg) => { OnStatusMonitorVirtualInputAnalogClosed(arg); });
                });
            }
        }

        /// <summary>
        /// Edits a virtual analog output through the shared dialog.
        /// </summary>
        public DelegateCommand<object> EditVirtualOutputAnalogParmCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    DialogParameters param = new DialogParameters();
                    param.Add("Title", TranslationManager.GetTranslation("EditVirtualAnalog"));
                    param.Add("Describe", VirtualOutputAnalogSelected.Name);
                    param.Add("Index", VirtualOutputAnalogSelected.Index);
                    param.Add("IsInput", VirtualOutputAnalogSelected.IOType == IO.Input);
                    _dialogService.ShowDialog("MonitorParameterView", param, (arg) => { OnStatusMonitorVirtualOutputAnalogClosed(arg); });
                });
            }
        }

        /// <summary>
        /// On OK, updates Name and Index. A changed direction moves the item from
        /// VirtualInputAnalogs to VirtualOutputAnalogs as Output. Both virtual analog files are
        /// saved.
        /// </summary>
        private void OnStatusMonitorVirtualInputAnalogClosed(IDialogResult arg)
        {
            if (arg.Result == ButtonResult.OK)
            {
                VirtualInputAnalogSelected.Name = arg.Parameters.GetValue<string>("Describe");
                VirtualInputAnalogSelected.Index = arg.Parameters.GetValue<int>("Index");
                IO io = arg.Parameters.GetValue<bool>("IsInput") ? IO.Input : IO.Output;
                if (VirtualInputAnalogSelected.IOType != io)
                {
                    VirtualInputAnalogSelected.IOType = IO.Output;
                    VirtualOutputAnalogs.Add(VirtualInputAnalogSelected);
                    VirtualInputAnalogs.Remove(VirtualInputAnalogSelected);
                }
                AnalogSave(VirtualInputAnalogs, nameof(VirtualInputAnalogs));
                AnalogSave(VirtualOutputAnalogs, nameof(VirtualOutputAnalogs));
            }
        }

        /// <summary>
        /// Mirror of the virtual analog input callback, moving a redirected item into
        /// VirtualInputAnalogs as Input before both files are saved.
        /// </summary>
        private void OnStatusMonitorVirtualOutputAnalogClosed(IDialogResult arg)
        {
            if (arg.Result == ButtonResult.OK)
            {
                VirtualOutputAnalogSelected.Name = arg.Parameters.GetValue<string>("Describe");
                VirtualOutputAnalogSelected.Index = arg.Parameters.GetValue<int>("Index");
                IO io = arg.Parameters.GetValue<bool>("IsInput") ? IO.Input : IO.Output;
                if (VirtualOutputAnalogSelected.IOType != io)
                {
                    VirtualOutputAnalogSelected.IOType = IO.Input;
                    VirtualInputAnalogs.Add(VirtualOutputAnalogSelected);
                    VirtualOutputAnalogs.Remove(VirtualOutputAnalogSelected);
                }
                AnalogSave(VirtualInputAnalogs, nameof(VirtualInputAnalogs));
                AnalogSave(VirtualOutputAnalogs, nameof(VirtualOutputAnalogs));
            }
        }

        /// <summary>
        /// Removes the virtual analog input selection and rewrites its file.
        /// </summary>
        public DelegateCommand<object> DeleteVirtualInputAnalogParmCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    VirtualInputAnalogs.Remove(VirtualInputAnalogSelected);
                    AnalogSave(VirtualInputAnalogs, nameof(VirtualInputAnalogs));
                });
            }
        }

        /// <summary>
        /// Removes the virtual analog output selection and rewrites its file.
        /// </summary>
        public DelegateCommand<object> DeleteVirtualOutputAnalogParmCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    VirtualOutputAnalogs.Remove(VirtualOutputAnalogSelected);
                    AnalogSave(VirtualOutputAnalogs, nameof(VirtualOutputAnalogs));
                });
            }
        }

        /// <summary>
        /// Sends a new value for the selected virtual analog output to channel Index on the SimAO
        /// target. The parameter is unboxed by a cast, so it must be a boxed double: a boxed int or
        /// a string throws InvalidCastException, and null throws NullReferenceException.
        /// </summary>
        public DelegateCommand<object> VirtualOutputValueChangedCommand
        {
            get
            {
                return new DelegateCommand<object>(newValue =>
                {
                    _robotManager.SetIOValue(VirtualOutputAnalogSelected.Index, "SimAO", new List<double>() { (double)newValue });
                });
            }
        }

        #endregion 监控虚拟输入输出的Analog

        #region 数据存取

        /// <summary>
        /// Writes the whole collection to fileName plus ".io" in the Monitor folder. There is no
        /// exception handling here, so whatever Export throws reaches the command or event handler
        /// that called it.
        /// </summary>
        private void DigitalSave(ObservableCollection<Digital> digitals, string fileName)
        {
            _digitalStream.Export(digitals, Path.Combine(_basePath, fileName + ".io"));
        }

        /// <summary>
        /// Any exception from Import, whatever its cause, is caught and turned into a new empty
        /// collection, so a bad file loses that group's points silently on load.
        /// </summary>
        private ObservableCollection<Digital> DigitalImport(string fileName)
        {
            try
            {
                return _digitalStream.Import(new FileInfo(Path.Combine(_basePath, fileName + ".io")));
            }
            catch (Exception)
            {
                return new ObservableCollection<Digital>();
            }
        }

        /// <summary>
        /// Analog counterpart of DigitalSave, using the analog stream and the same naming scheme.
        /// </summary>
        private void AnalogSave(ObservableCollection<Analog> digitals, string fileName)
        {
            _analogStream.Export(digitals, Path.Combine(_basePath, fileName + ".io"));
        }

        /// <summary>
        /// Analog counterpart of DigitalImport; a failed import likewise gives an empty collection.
        /// </summary>
        private ObservableCollection<Analog> AnalogImport(string fileName)
        {
            try
            {
                return _analogStream.Import(new FileInfo(Path.Combine(_basePath, fileName + ".io")));
            }
            catch (Exception)
            {
                return new ObservableCollection<Analog>();
            }
        }

        #endregion 数据存取

        /// <summary>
        /// Cancels any loop left from an earlier visit, which then ends at its next check, and
        /// starts a new one on a thread-pool thread. Each loop receives its own
        /// CancellationTokenSource, so replacing _token here does not stop an earlier cancellation
        /// from reaching the old loop.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _token?.Cancel();

            _token = new CancellationTokenSource();
            Task.Run(() =>
            {
                StartDiagnosisMonitor(_token);
            });
        }

        /// <summary>
        /// Always true, so navigating to this view reuses this instance and its loaded groups.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Stops polling when the user leaves; the loop notices at its next check, up to one sleep
        /// interval later.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            _token?.Cancel();
        }

        /// <summary>
        /// Holds the source for the currently running loop; it is replaced on every OnNavigatedTo.
        /// </summary>
        CancellationTokenSource _token;

        /// <summary>
        /// Runs until its own token is cancelled. On each connected pass, it asks the robot manager
        /// for enough channels to cover the highest Index in each group and copies channel Index-1
        /// into each point, so Index is 1-based. Example: physical inputs with indices 2 and 5 call
        /// DICheck(5), and the point with Index 5 takes dis[4]. A digital reading of exactly 1
        /// gives true, and any other value gives false.
        /// </summary>
        private void StartDiagnosisMonitor(CancellationTokenSource token)
        {
            while (!token.IsCancellationRequested)
            {
                // An exception, such as from an Index of 0 or beyond the returned list, ends the
                // current pass at that point. Groups already updated keep their new values, and
                // the rest wait for the next pass.
                try
                {
                    if (_robotManager.IsConnected)
                    {
                        // An empty group still requests one channel and then skips its loop.
                        List<double> dis = _robotManager.DICheck(PhysicsInputDigitals.Any() ? PhysicsInputDigitals.Max(d => d.Index) : 1);
                        foreach (Digital di in PhysicsInputDigitals)
                        {
                            di.Value = dis[di.Index - 1] == 1 ? true : false;
                        }

                        List<double> dos = _robotManager.DOCheck(PhysicsOutputDigitals.Any() ? PhysicsOutputDigitals.Max(d => d.Index) : 1);
                        foreach (Digital dio in PhysicsOutputDigitals)
                        {
                            dio.Value = dos[dio.Index - 1] == 1 ? true : false;
                        }

                        List<double> simdis = _robotManager.SimDICheck(VirtualInputDigitals.Any() ? VirtualInputDigitals.Max(d => d.Index) : 1);
                        foreach (Digital simdi in VirtualInputDigitals)
                        {
                            simdi.Value = simdis[simdi.Index - 1] == 1 ? true : false;
                        }

                        List<double> simdos = _robotManager.SimDOCheck(VirtualOutputDigitals.Any() ? VirtualOutputDigitals.Max(d => d.Index) : 1);
                        foreach (Digital simdio in VirtualOutputDigitals)
                        {
                            simdio.Value = simdos[simdio.Index - 1] == 1 ? true : false;
                        }

                        // Analog values are copied as raw doubles with no scaling. Physical analog
                        // inputs use AICheck, virtual inputs use SimAICheck, and virtual outputs
                        // use SImAOCheck.
                        List<double> ais = _robotManager.AICheck(PhysicsInputAnalogs.Any() ? PhysicsInputAnalogs.Max(d => d.Index) : 1);
                        foreach (Analog ai in PhysicsInputAnalogs)
                        {
                            ai.Value = ais[ai.Index - 1];
                        }

                        List<double> aos = _robotManager.SimAICheck(VirtualInputAnalogs.Any() ? VirtualInputAnalogs.Max(d => d.Index) : 1);
                        foreach (Analog ao in VirtualInputAnalogs)
                        {
                            ao.Value = aos[ao.Index - 1];
                        }

                        List<double> aaos = _robotManager.SImAOCheck(VirtualOutputAnalogs.Any() ? VirtualOutputAnalogs.Max(d => d.Index) : 1);
                        foreach (Analog aao in VirtualOutputAnalogs)
                        {
                            aao.Value = aaos[aao.Index - 1];
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Sets the polling period. When disconnected, the loop still wakes every 500 ms to
                // check IsConnected again.
                Thread.Sleep(500);
            }
        }

        private void OnLogAddIOParameterResult(object parm)
        {
            Digital digital = new Digital();
            Analog analog = new Analog();
            if (parm.GetType() == typeof(Digital))
            {
                digital = (Digital)parm;
            }
            else if (parm.GetType() == typeof(Analog))
            {
                analog = (Analog)parm;
            }

            switch (CurrentMonitorIndex)
            {
                case 0:
                    if (digital.IOType == IO.Input)
                    {
                        PhysicsInputDigitals.Add(digital);
                        DigitalSave(PhysicsInputDigitals, nameof(PhysicsInputDigitals));
                        break;
                    }
                    if (digital.IOType == IO.Output)
                    {
                        PhysicsOutputDigitals.Add(digital);
                        DigitalSave(PhysicsOutputDigitals, nameof(PhysicsOutputDigitals));
                        break;
                    }
                    break;

                case 1:
                    if (digital.IOType == IO.Input)
                    {
                        VirtualInputDigitals.Add(digital);
                        DigitalSave(VirtualInputDigitals, nameof(VirtualInputDigitals));
                        break;
                    }
                    if (digital.IOType == IO.Output)
                    {
                        VirtualOutputDigitals.Add(digital);
                        DigitalSave(VirtualOutputDigitals, nameof(VirtualOutputDigitals));
                        break;
                    }
                    break;

                case 2:
                    if (analog.IOType == IO.Input)
                    {
                        PhysicsInputAnalogs.Add(analog);
                        AnalogSave(PhysicsInputAnalogs, nameof(PhysicsInputAnalogs));
                        break;
                    }
                    break;

                case 3:
                    if (analog.IOType == IO.Input)
                    {
                        VirtualInputAnalogs.Add(analog);
                        AnalogSave(VirtualInputAnalogs, nameof(VirtualInputAnalogs));
                        break;
                    }
                    if (analog.IOType == IO.Output)
                    {
                        VirtualOutputAnalogs.Add(analog);
                        AnalogSave(VirtualOutputAnalogs, nameof(VirtualOutputAnalogs));
                        break;
                    }
                    break;
            }
        }
    }
}
