/*
 * Carries one error entry: an error id, the index of the step it refers to, and a message. Each
 * field raises PropertyChanged on change through SetProperty, and ErrorMessage stays null until it
 * is assigned.
 */
using Prism.Mvvm;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public class StepCheckModel : BindableBase
    {
        private int _errorID;
        private int _stepIndex;
        private string _errorMessage;

        public int ErrorID
        {
            get { return _errorID; }
            set { SetProperty(ref _errorID, value); }
        }

        public int StepIndex
        {
            get { return _stepIndex; }
            set { SetProperty(ref _stepIndex, value); }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { SetProperty(ref _errorMessage, value); }
        }
    }
}
