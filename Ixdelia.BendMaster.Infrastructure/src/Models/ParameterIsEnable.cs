/*
 * Bindable group of eight editable bending settings: retreat position, opening position, retract
 * wait, hold time, pressing and decompression speeds, decompression time, and step delay. Each is
 * a Parameter tagged with its own ParameterCommand. All eight use the same attribute flags, (true,
 * false, false, true), which differ from the flags on Material's properties.
 */
using Ixdelia.BendMaster.Infrastructure.Attributes;
using Prism.Mvvm;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public class ParameterIsEnable : BindableBase
    {
        /// <summary>
        /// Every backing field starts null, and nothing in this class creates the Parameter
        /// objects, so they must be assigned or deserialized before their Value is read.
        /// </summary>
        private Parameter _retreatPositionX;

        private Parameter _openingPosition;

        private Parameter _waitForRetract;

        private Parameter _holdingTime;

        private Parameter _pressingSpeed;

        private Parameter _decompressionSpeed;

        private Parameter _decompressionTime;

        private Parameter _stepDelay;

        //退让位
        [Parameter(ParameterCommand.EditableRetreatPositionX, true, false, false, true)]
        public Parameter RetreatPositionX
        {
            get => _retreatPositionX;
            // Parameter does not override Equals, so SetProperty compares references. Notification
            // fires when a different Parameter object is assigned, not when the existing object's
            // Value changes.
            set => SetProperty(ref _retreatPositionX, value);
        }

        //开口位
        [Parameter(ParameterCommand.EditableOpeningPosition, true, false, false, true)]
        public Parameter OpeningPosition
        {
            get => _openingPosition;
            set => SetProperty(ref _openingPosition, value);
        }

        //等待回撤时间
        [Parameter(ParameterCommand.EditableWaitForRetract, true, false, false, true)]
        public Parameter WaitForRetract
        {
            get => _waitForRetract;
            set => SetProperty(ref _waitForRetract, value);
        }

        //保压时间
        [Parameter(ParameterCommand.EditableHoldingTime, true, false, false, true)]
        public Parameter HoldingTime
        {
            get => _holdingTime;
            set => SetProperty(ref _holdingTime, value);
        }

        //加压速度
        [Parameter(ParameterCommand.EditablePressingSpeed, true, false, false, true)]
        public Parameter PressingSpeed
        {
            get => _pressingSpeed;
            set => SetProperty(ref _pressingSpeed, value);
        }

        //减压速度
        [Parameter(ParameterCommand.EditableDecompressionSpeed, true, false, false, true)]
        public Parameter DecompressionSpeed
        {
            get => _decompressionSpeed;
            set => SetProperty(ref _decompressionSpeed, value);
        }

        //减压时间
        [Parameter(ParameterCommand.EditableDecompressionTime, true, false, false, true)]
        public Parameter DecompressionTime
        {
            get => _decompressionTime;
            set => SetProperty(ref _decompressionTime, value);
        }

        //下步延时
        [Parameter(ParameterCommand.EditableStepDelay, true, false, false, true)]
        public Parameter StepDelay
        {
            get => _stepDelay;
            set => SetProperty(ref _stepDelay, value);
        }
    }
}
