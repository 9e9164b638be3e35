/*
 * View model for the alarm dialog opened through Prism's dialog service. OnDialogOpened fills
 * CurrentAlarms from the "CurrentAlarms" parameter and subscribes to CurrentAlarmChangedEvent. The
 * handler for that event merges added and removed alarms into a new collection, or closes the
 * dialog when either list is missing. Confirm clears the robot error and resets the machine alarm
 * before closing with OK, while cancel closes with Cancel. CanCloseDialog drops the subscription,
 * so updates stop once closing is allowed.
 */
using Ixdelia.BendMaster.Infrastructure.Events;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Ixdelia.BendMaster.UI.Components;
using Ixdelia.BendMaster.UI.Interfaces;
using Prism.Events;
using Prism.Ioc;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Ixdelia.E300T.Module.State.ViewModels
{
    public class AlarmPopupViewModel : DetailPageViewModelBase, IDialogAware
    {
        string _CancelButtonContent;
        public string CancelButtonContent
        {
            get { return _CancelButtonContent; }
            set { SetProperty(ref _CancelButtonContent, value); }
        }
        Visibility _ShowResetButton;
        public Visibility ShowResetButton
        {
            get { return _ShowResetButton; }
            set { SetProperty(ref _ShowResetButton, value); }
        }
        private readonly ITranslationManager translationManager;
        private ObservableCollection<AlarmParameter> _currentAlarms = new ObservableCollection<AlarmParameter>();
        public ObservableCollection<AlarmParameter> CurrentAlarms
        {
            get { return _currentAlarms; }
            set { SetProperty(ref _currentAlarms, value); }
        }
        protected IEventAggregator eventAggregator;
        private ParameterManager parameterManager;
        private Parameter pUserCommand;
        public ICommand CanelCommand { get; }
        public ICommand ConfirmCommand { get; }
        private IBendingMachine _bendingMachineService { get; set; }
        private RobotManager _robotManager { get; set; }
        public ICommand ShowAlarmPopupCommand { get; }
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="provider">IOC容器抽象</param>
        public AlarmPopupViewModel(IContainerProvider provider)
           : base(provider)
        {
            translationManager = provider.Resolve<TranslationManager>();
            eventAggregator = provider.Resolve<IEventAggregator>();
            _bendingMachineService = provider.Resolve<IBendingMachine>();
            _robotManager = provider.Resolve<RobotManager>();

            CanelCommand = new Prism.Commands.DelegateCommand(() =>
            {
                this.RequestClose(new DialogResult(ButtonResult.Cancel));
            });
            ConfirmCommand = new Prism.Commands.DelegateCommand(Reset_OnExecute);
        }
        #region 清除报警
        private void Reset_OnExecute()
        {
            // The robot error is cleared first and the machine alarm reset second. The calling
            // thread then waits 100 ms, and only after that does the dialog close with OK.
            _robotManager.ClearError();
            _bendingMachineService.ResetAlarm(string.Empty);
            System.Threading.Thread.Sleep(100);
            this.RequestClose(new DialogResult(ButtonResult.OK));
        }
        #endregion
        #region 接口实现
        public string Title { get { return string.Empty; } }
        public Action<IDialogResult> RequestClose { get; set; }
        /// <summary>
        /// The dialog service attaches its close callback through this explicit event, which
        /// forwards to the public RequestClose delegate so the commands and the event handler can
        /// invoke it directly.
        /// </summary>
        event Action<IDialogResult> IDialogAware.RequestClose
        {
            add { RequestClose += value; }
            remove { RequestClose -= value; }
        }
        #endregion
        #region 对话框调用事件
        public bool CanCloseDialog()
        {
            // Unsubscribing here rather than in OnDialogClosed means no alarm updates reach this
            // instance once closing is allowed; returning true never blocks the close.
            eventAggregator.GetEvent<CurrentAlarmChangedEvent>().Unsubscribe(CurrentAlarmChanged);
            return true;
        }
        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Removing any earlier subscription first keeps a reopened instance from receiving
            // each event twice.
            eventAggregator.GetEvent<CurrentAlarmChangedEvent>().Unsubscribe(CurrentAlarmChanged);
            eventAggregator.GetEvent<CurrentAlarmChangedEvent>().Subscribe(CurrentAlarmChanged);
            // Appends the caller's alarms to whatever the collection already holds.
            CurrentAlarms.AddRange(parameters.GetValue<List<AlarmParameter>>("CurrentAlarms"));
        }

        private void CurrentAlarmChanged(Tuple<List<AlarmParameter>, List<AlarmParameter>> obj)
        {
            // Item1 holds alarms to add and Item2 holds alarms to remove by AlarmId. For example,
            // current {A1, A2} with Item1 {A3} and Item2 {A1} becomes {A2, A3}. Removal runs after
            // adding, so an alarm in both lists is dropped, and added alarms are not checked for
            // duplicates.
            if (obj.Item1 != null && obj.Item2 != null)
            {
                List<AlarmParameter> nowList = new List<AlarmParameter>();
                nowList.AddRange(CurrentAlarms);
                obj.Item1.ForEach(addAlarm => { nowList.Add(addAlarm); });
                nowList.RemoveAll(deleteAlarm => obj.Item2.Exists(p => p.AlarmId == deleteAlarm.AlarmId));
                // Replacing the collection lets SetProperty raise a change notification for the
                // bound list.
                CurrentAlarms = new ObservableCollection<AlarmParameter>(nowList);

            }
            else
            {
                //如果没有报警，直接关闭弹窗
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Dispatcher.Invoke runs the close on the UI thread and blocks the raising
                    // thread until it finishes.
                    this.RequestClose(new DialogResult(ButtonResult.Cancel));
                });
            }

        }
        #endregion
    }
}
