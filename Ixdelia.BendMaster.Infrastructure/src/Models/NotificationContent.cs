/*
 * Bindable message for a notification: its box style, text and an integer time limit, each raising
 * change notification when it gets a new value. Message starts empty; style and limit start at
 * their type defaults.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Prism.Mvvm;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public class NotificationContent : BindableBase
    {
        public NotificationContent() { }

        private MessageBoxStyle _messageStyle;
        public MessageBoxStyle MessageStyle
        {
            get => _messageStyle;
            set { SetProperty(ref _messageStyle, value); }
        }

        private string _message = string.Empty;
        public string Message
        {
            get => _message;
            set { SetProperty(ref _message, value); }
        }

        /// <summary>
        /// Stays 0 unless set; this class attaches no unit or range to the value.
        /// </summary>
        private int _timeLimit;
        public int TimeLimit
        {
            get => _timeLimit;
            set { SetProperty(ref _timeLimit, value); }
        }
    }
}
