/*
 * View model of a busy popup that shows a message and an optional animation, and closes itself
 * when NotificationBusyingCloseEvent is published. It subscribes when the dialog opens and
 * unsubscribes when it closes, so a publish only reaches popups that are open at that moment.
 */
using Ixdelia.BendMaster.Infrastructure.Events;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Windows;

namespace Ixdelia.BendMaster.Infrastructure.ViewModels
{
    /// <summary>
    /// Busy popup ("MessagePopup"): shows "Message" with an optional animation ("IsShowAnimation")
    /// until NotificationBusyingCloseEvent is published.
    /// </summary>
    public class MessagePopupViewModel : BindableBase, IDialogAware
    {
        private string _message;
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        private Visibility _isShowAnimation = Visibility.Visible;
        public Visibility IsShowAnimation
        {
            get { return _isShowAnimation; }
            set { SetProperty(ref _isShowAnimation, value); }
        }

        private readonly IEventAggregator eventAggregator;

        public MessagePopupViewModel(IContainerProvider provider)
        {
            eventAggregator = provider.Resolve<IEventAggregator>();
        }

        public string Title => "";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
            // Removes the handler, so that a later publish cannot reach a dialog that has already
            // closed.
            eventAggregator.GetEvent<NotificationBusyingCloseEvent>().Unsubscribe(Close);
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            Message = parameters.GetValue<string>("Message");
            IsShowAnimation = parameters.GetValue<Visibility>("IsShowAnimation");
            eventAggregator.GetEvent<NotificationBusyingCloseEvent>().Subscribe(Close);
        }

        private void Close(bool obj)
        {
            // The bool payload is ignored. The dispatcher call raises RequestClose with OK on the
            // UI thread, whatever thread published the event.
            Application.Current.Dispatcher.Invoke(() => RequestClose?.Invoke(new DialogResult(ButtonResult.OK)));
        }
    }
}
