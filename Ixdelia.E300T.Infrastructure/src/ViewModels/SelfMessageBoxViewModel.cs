/*
 * OnDialogOpened sets isOpen and OnDialogClosed clears it. The timeout continuation checks isOpen,
 * so if Confirm or Cancel has already closed the box, a delay that ends later does not call
 * RequestClose a second time.
 */
using Ixdelia.E300T.Infrastructure.Models;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Mvvm;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Ixdelia.E300T.Infrastructure.ViewModels
{
    /// <summary>
    /// Message box ("SelfMessageBox") for the NotificationContent passed as "Notifi": Confirm closes with OK,
    /// Cancel with Cancel; a TimeLimit (seconds) closes it with no result when it runs out.
    /// </summary>
    public class SelfMessageBoxViewModel : BindableBase, IDialogAware
    {
        private NotificationContent _notificationContent = new NotificationContent();
        public NotificationContent NotificationContent
        {
            get { return _notificationContent; }
            set { SetProperty(ref _notificationContent, value); }
        }
        public ICommand ConfirmCommand { get; }
        public ICommand CancleCommand { get; }
        public DialogCloseListener RequestClose { get; }
        bool isOpen;
        public SelfMessageBoxViewModel()
        {
            ConfirmCommand = new DelegateCommand(() => RequestClose.Invoke(ButtonResult.OK));
            CancleCommand = new DelegateCommand(() => RequestClose.Invoke(ButtonResult.Cancel));
        }

        public bool CanCloseDialog() => true;

        public void OnDialogClosed() => isOpen = false;

        public void OnDialogOpened(IDialogParameters parameters)
        {
            isOpen = true;
            NotificationContent = parameters.GetValue<NotificationContent>("Notifi");
            // TimeLimit counts seconds, so 5 gives Task.Delay(5000), and zero or a negative value
            // leaves the box open until a button is pressed. FromCurrentSynchronizationContext
            // runs the check and RequestClose on the thread that opened the dialog rather than on
            // a pool thread.
            if (NotificationContent.TimeLimit > 0)
                Task.Delay(NotificationContent.TimeLimit * 1000).ContinueWith(t => { if (isOpen) RequestClose.Invoke(ButtonResult.None); },
                    TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
