/*
 * Groups eight Parameter properties, each tied by a ParameterAttribute to a ParameterCommand whose
 * name begins with Editable, always with true as the second argument. Every setter raises change
 * notification through SetProperty. The class holds no logic; it follows the same attribute
 * pattern that ParameterRangeUpdateModel.UpdateRange reads by reflection.
 */
using Ixdelia.E300T.Infrastructure.Attributes;
using Ixdelia.E300T.Infrastructure.Enums;
using Prism.Mvvm;

namespace Ixdelia.E300T.Infrastructure.Models
{
    public class ParameterIsEnable : BindableBase
    {
        /// <summary>
        /// The backing fields have no initializers, so every property is null until a Parameter is
        /// assigned.
        /// </summary>
        private Parameter _retreatPositionX;
        [Parameter(ParameterCommand.EditableRetreatPositionX, true)]
        public Parameter RetreatPositionX
        {
            get { return _retreatPositionX; }
            set { SetProperty(ref _retreatPositionX, value); }
        }

        private Parameter _openingPosition;
        [Parameter(ParameterCommand.EditableOpeningPosition, true)]
        public Parameter OpeningPosition
        {
            get { return _openingPosition; }
            set { SetProperty(ref _openingPosition, value); }
        }

        private Parameter _waitForRetract;
        [Parameter(ParameterCommand.EditableWaitForRetract, true)]
        public Parameter WaitForRetract
        {
            get { return _waitForRetract; }
            set { SetProperty(ref _waitForRetract, value); }
        }

        private Parameter _holdingTime;
        [Parameter(ParameterCommand.EditableHoldingTime, true)]
        public Parameter HoldingTime
        {
            get { return _holdingTime; }
            set { SetProperty(ref _holdingTime, value); }
        }

        private Parameter _pressingSpeed;
        [Parameter(ParameterCommand.EditablePressingSpeed, true)]
        public Parameter PressingSpeed
        {
            get { return _pressingSpeed; }
            set { SetProperty(ref _pressingSpeed, value); }
        }

        private Parameter _decompressionSpeed;
        [Parameter(ParameterCommand.EditableDecompressionSpeed, true)]
        public Parameter DecompressionSpeed
        {
            get { return _decompressionSpeed; }
            set { SetProperty(ref _decompressionSpeed, value); }
        }

        private Parameter _decompressionTime;
        /// <summary>
        /// The blank line after this attribute does not detach it; it still applies to
        /// DecompressionTime below.
        /// </summary>
        [Parameter(ParameterCommand.EditableDecompressionTime, true)]

        public Parameter DecompressionTime
        {
            get { return _decompressionTime; }
            set { SetProperty(ref _decompressionTime, value); }
        }

        /// <summary>
        /// StepDelay follows the same rule as the rest: the attribute names its command, and its
        /// setter notifies only on a real change.
        /// </summary>
        private Parameter _stepDelay;
        [Parameter(ParameterCommand.EditableStepDelay, true)]
        public Parameter StepDelay
        {
            get { return _stepDelay; }
            set { SetProperty(ref _stepDelay, value); }
        }
    }
}
