/*
 * Wraps a single display string in a bindable object so the text can be changed and observed. The
 * parameterless constructor starts it empty, and the other stores the given text as is.
 */
using Prism.Mvvm;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public class PackagedString:BindableBase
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
