/*
 * Backs a dialog that drives one digital output. It opens on the Digital passed as
 * "CurrentDigital" and writes 1 or 0 to that output's index through RobotManager. It closes only
 * through the cancel command. While the dialog is open, OperateDigitalChangedEvent can replace the
 * target output; the dialog subscribes on open and unsubscribes on close.
 */
using Ixdelia.BendMaster.Infrastructure.Events;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Ixdelia.BendMaster.UI;
using Prism.Commands;
using Prism.Ioc;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.StatusMonitor.ViewModels
{
    public class DigitalOutputActionViewModel : ViewModelBase, IDialogAware
    {

        private Digital _digital;
        private readonly RobotManager _robotManager;
        /// <summary>
        /// The output that the set and reset commands act on; its Index is the address sent to the
        /// robot.
        /// </summary>
        public Digital CurrentDigital 
        {
            get { return _digital; }
            set { SetProperty(ref _digital, value); }
        }

        public ICommand CanelCommand { get; }
        public DigitalOutputActionViewModel(IContainerProvider provider) : base(provider)
        {
            _robotManager =provider.Resolve<RobotManager>();
            CanelCommand = new DelegateCommand(() => { RequestClose.Invoke(new DialogResult(ButtonResult.Cancel)); });

        }

        public DelegateCommand DigitalSetCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Sends the output index, the "DO" channel kind and a one-value list; the
                    // value written is 1 here and 0 in the reset command.
                    _robotManager.SetIOValue(CurrentDigital.Index, "DO", new List<double>() { 1 });
                }
                );
            }
        }

         public DelegateCommand DigitalResetCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    _robotManager.SetIOValue(CurrentDigital.Index, "DO", new List<double>() { 0 });

                }
                );
            }
        }
        public string Title => "";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
            // Removing the handler here stops a closed dialog's view model from being changed by
            // later events.
            EventAggregator.GetEvent<OperateDigitalChangedEvent>().Unsubscribe(SetDigital);
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            CurrentDigital = parameters.GetValue<Digital>("CurrentDigital");
            EventAggregator.GetEvent<OperateDigitalChangedEvent>().Subscribe(SetDigital);
        }

        private void SetDigital(Digital digital)
        {
            CurrentDigital = digital;
        }
    }
}
