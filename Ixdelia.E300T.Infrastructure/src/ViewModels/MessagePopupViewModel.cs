/*
 * OnDialogOpened reads the message and the animation visibility, then subscribes Close to
 * NotificationBusyingCloseEvent. OnDialogClosed removes that subscription, so a publish after the
 * popup is gone no longer reaches it. Close ignores the published bool.
 */
using Ixdelia.E300T.Infrastructure.Events;
using Prism.Dialogs;
using Prism.Events;
using Prism.Mvvm;
using System.Windows;

namespace Ixdelia.E300T.Infrastructure.ViewModels
{
    /// <summary>
    /// Busy popup ("MessagePopup"): shows "Message", with the animation when "IsShowAnimation" is Visible,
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
        private Visibility _isShowAnimation;
        public Visibility IsShowAnimation
        {
            get { return _isShowAnimation; }
            set { SetProperty(ref _isShowAnimation, value); }
        }
        public DialogCloseListener RequestClose { get; }
        private readonly IEventAggregator eventAggregator;
        public MessagePopupViewModel(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public bool CanCloseDialog() => true;

        public void OnDialogClosed() => eventAggregator.GetEvent<NotificationBusyingCloseEvent>().Unsubscribe(Close);

        public void OnDialogOpened(IDialogParameters parameters)
        {
            Message = parameters.GetValue<string>("Message");
            IsShowAnimation = parameters.GetValue<Visibility>("IsShowAnimation");
            eventAggregator.GetEvent<NotificationBusyingCloseEvent>().Subscribe(Close);
        }

        /// <summary>
        /// Subscribe is called without a thread option, so Prism runs Close on the thread that
        /// published. Dispatcher.Invoke moves RequestClose onto the UI thread, where WPF requires
        /// the dialog window to be closed.
        /// </summary>
        private void Close(bool obj) => Application.Current.Dispatcher.Invoke(() => RequestClose.Invoke(ButtonResult.OK));
    }
}
