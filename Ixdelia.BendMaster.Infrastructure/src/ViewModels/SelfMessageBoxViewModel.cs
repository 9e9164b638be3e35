/*
 * View model for a message box that shows the NotificationContent passed as "Notifi" and closes
 * with OK or Cancel from its two commands. Opening publishes DialogStateChangedEvent true; closing
 * publishes it false along with DialogEvent false. A positive TimeLimit starts a background
 * countdown that writes the remaining seconds into the message and then closes the dialog with OK
 * on the captured context.
 */
using Ixdelia.BendMaster.Infrastructure.Events;
using Ixdelia.BendMaster.Infrastructure.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Infrastructure.ViewModels
{
    public class SelfMessageBoxViewModel:BindableBase,IDialogAware
    {
        private NotificationContent _notificationContent = new NotificationContent();

        public NotificationContent NotificationContent
        {
            get { return _notificationContent; }
            set { SetProperty(ref _notificationContent, value); }
        }
        protected readonly IEventAggregator EventAggregator;
        public ICommand CancleCommand { get; }
        public ICommand ConfirmCommand { get; }
        public SelfMessageBoxViewModel(IContainerProvider provider)
        {
            EventAggregator = provider.Resolve<IEventAggregator>();
            CancleCommand = new DelegateCommand(() =>
            {
                RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel));
            });
            ConfirmCommand = new DelegateCommand(() =>
            {
                RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
            });
        }

        public string Title => "";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog() =>true;

        public void OnDialogClosed()
        {
            isOpen = false;
            EventAggregator.GetEvent<DialogStateChangedEvent>().Publish(false);
            EventAggregator?.GetEvent<DialogEvent>().Publish(false);
        }
        /// <summary>
        /// Read by the countdown thread, so a dialog closed early stops counting and does not close
        /// itself again.
        /// </summary>
        bool isOpen;
        public void OnDialogOpened(IDialogParameters parameters)
        {
            EventAggregator.GetEvent<DialogStateChangedEvent>().Publish(true);
            isOpen = true;
            NotificationContent = parameters.GetValue<NotificationContent>("Notifi");
            if (NotificationContent.TimeLimit>0)
            {
                // The template is kept so each tick replaces "{0}" in the original text: with
                // TimeLimit 3 the message shows 3, 2 and 1 a second apart, and one more second
                // later the dialog closes. Text without "{0}" stays unchanged.
                var message = NotificationContent.Message;
                // Without a current context, a plain SynchronizationContext is used, whose Send
                // runs the close on the worker thread itself.
                var uiContext = System.Threading.SynchronizationContext.Current ?? new System.Threading.SynchronizationContext();
                Task.Run(() =>
                {
                    for (int i = NotificationContent.TimeLimit; i>0; i--)
                    {
                        if (!isOpen)
                        {
                            return;
                        }
                        NotificationContent.Message = message.Replace("{0}",i.ToString());
                        System.Threading.Thread.Sleep(1000);
                    }
                    if (!isOpen)
                    {
                        return;
                    }
                    System.Threading.Thread.Sleep(1000);
                    uiContext.Send(_ => RequestClose?.Invoke(new DialogResult(ButtonResult.OK)), null);
                });
            }
        }
    }
}
