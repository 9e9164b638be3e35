/*
 * Bindable message payload that pairs text with a MessageBoxStyle and a time limit. Each setter
 * goes through SetProperty, which raises change notification only when the new value differs.
 */
using Ixdelia.E300T.Infrastructure.Enums;
using Prism.Mvvm;

namespace Ixdelia.E300T.Infrastructure.Models
{
    public class NotificationContent : BindableBase
    {
        /// <summary>
        /// Starts empty rather than null, so a fresh notification has usable text.
        /// </summary>
        private string _message = string.Empty;

        private MessageBoxStyle _messageStyle;
        public MessageBoxStyle MessageStyle
        {
            get { return _messageStyle; }
            set { SetProperty(ref _messageStyle, value); }
        }

        private int _timeLimit;
        public int TimeLimit
        {
            get { return _timeLimit; }
            set { SetProperty(ref _timeLimit, value); }
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }
    }
}
