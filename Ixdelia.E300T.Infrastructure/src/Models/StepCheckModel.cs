/*
 * Bindable record of one problem found in a step: an error number, the index of the step concerned
 * and a message text, each announced through SetProperty only when it changes.
 */
using Prism.Mvvm;

namespace Ixdelia.E300T.Infrastructure.Models
{
    public class StepCheckModel : BindableBase
    {
        private int _errorID;

        public int ErrorID
        {
            get { return _errorID; }
            set { SetProperty(ref _errorID, value); }
        }

        private int _stepIndex;

        public int StepIndex
        {
            get { return _stepIndex; }
            set { SetProperty(ref _stepIndex, value); }
        }




        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { SetProperty(ref _errorMessage, value); }
        }

    }
}
