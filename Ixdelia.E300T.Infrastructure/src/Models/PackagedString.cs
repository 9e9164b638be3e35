/*
 * Wraps one display string in a bindable object so a view can observe changes to it. The
 * parameterless constructor starts with an empty string rather than null.
 */
using Prism.Mvvm;

namespace Ixdelia.E300T.Infrastructure.Models
{
    public class PackagedString : BindableBase
    {
        private string _displayStr;
        public string DisplayStr
        {
            get { return _displayStr; }
            set { SetProperty(ref _displayStr, value); }
        }

        public PackagedString(string displayStr)
        {
            DisplayStr = displayStr;
        }

        public PackagedString()
        {
            DisplayStr = "";
        }
    }
}
