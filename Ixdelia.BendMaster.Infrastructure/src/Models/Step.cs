/*
 * Models one bending step as a set of Parameter objects plus a few int fields, each exposed
 * through BindableBase so that assigning a different instance raises PropertyChanged. Most
 * Parameter properties carry attributes that tie them to ParameterCommand values and list further
 * commands under AffectParameter; here those attributes are only metadata, read by whatever code
 * reflects over the type. The setters of AngleCompensate1, AngleCompensate2, X_Targte and RTarget
 * also subscribe to the held Parameter's own PropertyChanged. OnParameterValueChanged then
 * re-raises an edit of that Parameter's Value as a change of the step property, so bindings to the
 * step see in-place edits as well as replacements.
 */
using System.Reflection;
using Ixdelia.BendMaster.Infrastructure.Attributes;
using Prism.Mvvm;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class Step : BindableBase
    {
        private int _index;
        private Parameter _dieHeight;
        private Parameter _angle;
        private Parameter _angleCompensate1;
        private Parameter _angleCompensate2;
        private Parameter _depthCompensate1;
        private Parameter _depthCompensate2;
        private Parameter _repeatCount;
        private Parameter _xTargte;
        private Parameter _fingerSteps;
        private Parameter _xBack;
        private Parameter _xCompensate;
        private Parameter _cCompensate;
        private Parameter _stepDelay;
        private Parameter _speedChangePoint;
        private Parameter _bendPressure;
        private Parameter _keepPressureTime;
        private Parameter _unloadSpeed;
        private Parameter _unloadSecSpeed;
        private Parameter _backType;
        private Parameter _yReturnSpeed;
        private Parameter _yReturnPosition;
        private Parameter _rTarget;
        private Parameter _y1TargetPosition;
        private Parameter _y2TargetPosition;
        private Parameter _z1TargetPosition;
        private Parameter _z2TargetPosition;
        private Parameter _workingSpeed;
        private Parameter _rCompansate;
        private Parameter _length;
        private UpMoudle _upMoudle;
        private DownMoudle _downMoudle;
        private Parameter _beamCatchPosition;
        private Parameter _unLoadTime;
        private Parameter _unloadDistance;
        private Parameter _transitionR;
        private Parameter _SafeAreaX;   
        private int _IsArcStep;
        private int _IsFirstArcStep;
        private int _IsArcEnable;
        private int _ArcMode;
        private Parameter _ArcAngle;
        private Parameter _ArcRadius;
        private Parameter _ArcNum;
        /// <summary>
        /// Index also labels the step in every console message written by the listener setters and
        /// the handler.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set { SetProperty(ref _index, value); }
        }

        /// <summary>
        /// Properties with a plain SetProperty setter, like this one, notify only when a different
        /// Parameter instance is assigned; changing Value inside the held Parameter raises nothing
        /// on the step.
        /// </summary>
        [BendMaster.Infrastructure.Attributes.Parameter(ParameterCommand.DieHeight_0, true, true, false, true)]
        public Parameter DieHeight
        {
            get { return _dieHeight; }
            set { SetProperty(ref _dieHeight, value); }
        }

        /// <summary>
        /// State is a plain auto-property, so unlike its neighbours it raises no PropertyChanged
        /// and bindings will not see it change.
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// Angle lists five commands under AffectParameter but has a plain setter, so a Value edit
        /// on it is not forwarded the way AngleCompensate1's is.
        /// </summary>
        [Parameter(ParameterCommand.BendingAngle, true, false, false, false)]
        [AffectParameter(false, false, new[] { ParameterCommand.CorrDistY1, ParameterCommand.CorrDistY2,
            ParameterCommand.DestPosY1_0, ParameterCommand.DestPosY2_0, ParameterCommand.CorrDistA })]
        public Parameter Angle
        {
            get { return _angle; }
            set { SetProperty(ref _angle, value); }
        }

        /// <summary>
        /// The setter keeps exactly one listener on the held Parameter. It detaches the old
        /// instance first so that a replaced Parameter stops forwarding its edits to this step,
        /// then attaches the new one only when SetProperty reports a change.
        /// </summary>
        public Parameter AngleCompensate1
        {
            get { return _angleCompensate1; }
            set
            {
                // 移除旧引用的监听
                if (_angleCompensate1 != null && !ReferenceEquals(_angleCompensate1, value))
                {
                    // When the same instance is assigned again, the reference check skips this
                    // detach and SetProperty returns false, so the handler is neither removed nor
                    // added a second time.
                    _angleCompensate1.PropertyChanged -= OnParameterValueChanged;
                }
                // The message is written on every assignment, including unchanged and null ones,
                // and before the store, so the first value shown is still the old one.
                System.Console.WriteLine($"Step.AngleCompensate1 changing from {_angleCompensate1?.Value} to {value?.Value}");
                // 设置新值
                if (SetProperty(ref _angleCompensate1, value))
                {
                    // 添加新引用的监听
                    if (value != null)
                    {
                        // A null value leaves no listener attached; value forwarding resumes only
                        // after a non-null Parameter is assigned.
                        value.PropertyChanged += OnParameterValueChanged;
                        System.Console.WriteLine($"已为步骤{Index}的AngleCompensate1添加参数值变更监听");
                    }
                }
            }
        }

        /// <summary>
        /// The handler ignores every notification except a change of Value, then matches sender by
        /// reference against the four watched fields. The angle chain and the target chain are
        /// checked independently. For example, when X_Targte.Value changes from 100 to 120, the
        /// first chain finds no match, the second matches _xTargte, logs the message and raises
        /// PropertyChanged for X_Targte.
        /// </summary>
        private void OnParameterValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Parameter.Value))
            {
                // A Parameter that has been replaced was detached by its setter, so its later
                // edits never reach this handler and cannot be mistaken for the current field.
                if (sender == _angleCompensate1)
                {
                    System.Console.WriteLine($"检测到步骤{Index}的AngleCompensate1值变化: {_angleCompensate1.Value}");
                    RaisePropertyChanged(nameof(AngleCompensate1));
                }
                else if (sender == _angleCompensate2)
                {
                    System.Console.WriteLine($"检测到步骤{Index}的AngleCompensate2值变化: {_angleCompensate2.Value}");
                    RaisePropertyChanged(nameof(AngleCompensate2));
                }

                if (sender == _xTargte)
                {
                    System.Console.WriteLine($"检测到步骤{Index}的X_Targte值变化: {_xTargte.Value}");
                    RaisePropertyChanged(nameof(X_Targte));
                }
                else if (sender == _rTarget)
                {
                    System.Console.WriteLine($"检测到步骤{Index}的RTarget值变化: {_rTarget.Value}");
                    RaisePropertyChanged(nameof(RTarget));
                }
            }
        }

        /// <summary>
        /// Same listener handling as AngleCompensate1, except that a message is written only when a
        /// listener is attached, not on every assignment.
        /// </summary>
        [Parameter(ParameterCommand.CorrAlpha2, true, false, false, false)]
        [AffectParameter(false, false, new[] {
            ParameterCommand.CorrDistY2, ParameterCommand.DestPosY2_0,
            ParameterCommand.CorrDistY1,ParameterCommand.DestPosY1_0})]
        public Parameter AngleCompensate2
        {
            get { return _angleCompensate2; }
            set
            {
                // 移除旧引用的监听
                if (_angleCompensate2 != null && !ReferenceEquals(_angleCompensate2, value))
                {
                    _angleCompensate2.PropertyChanged -= OnParameterValueChanged;
                }

                // 设置新值
                if (SetProperty(ref _angleCompensate2, value))
                {
                    // 添加新引用的监听
                    if (value != null)
                    {
                        value.PropertyChanged += OnParameterValueChanged;
                        System.Console.WriteLine($"已为步骤{Index}的AngleCompensate2添加参数值变更监听");
                    }
                }
            }
        }

        [Parameter(ParameterCommand.CorrDistY1, true, false, false, false)]
        public Parameter DepthCompensate1
        {
            get { return _depthCompensate1; }
            set { SetProperty(ref _depthCompensate1, value); }
        }

        [Parameter(ParameterCommand.CorrDistY2, true, false, false, false)]
        public Parameter DepthCompensate2
        {
            get { return _depthCompensate2; }
            set { SetProperty(ref _depthCompensate2, value); }
        }

        /// <summary>
        /// RepeatCount's AffectParameter uses true as its second argument, unlike the other lists
        /// here, and names the RepeatCount command.
        /// </summary>
        [Parameter(ParameterCommand.RepeatCnt_0, true, false, false, true)]
        [AffectParameter(false, true, new[] { ParameterCommand.RepeatCount })]
        public Parameter RepeatCount
        {
            get { return _repeatCount; }
            set { SetProperty(ref _repeatCount, value); }
        }

        /// <summary>
        /// NeedCorrect links this target to CorrDistA, the same command that the XCompensate
        /// property carries in its Parameter attribute. The setter keeps a listener like
        /// AngleCompensate1's.
        /// </summary>
        [NeedCorrect(ParameterCommand.CorrDistA)]
        [Parameter(ParameterCommand.DestPosX_0, true, false, false, true)]
        public Parameter X_Targte
        {
            get { return _xTargte; }
            set
            {
                // 移除旧引用的监听
                if (_xTargte != null && !ReferenceEquals(_xTargte, value))
                {
                    _xTargte.PropertyChanged -= OnParameterValueChanged;
                }

                // 设置新值
                if (SetProperty(ref _xTargte, value))
                {
                    // 添加新引用的监听
                    if (value != null)
                    {
                        value.PropertyChanged += OnParameterValueChanged;
                        System.Console.WriteLine($"已为步骤{Index}的X_Targte添加参数值变更监听");
                    }
                }
            }
        }

        [Parameter(ParameterCommand.StopFingerLevel_0, true, false, false, true)]
        public Parameter FingerSteps
        {
            get { return _fingerSteps; }
            set { SetProperty(ref _fingerSteps, value); }
        }

        /// <summary>
        /// SetDefaultParameter names a separate Default command next to the property's own command;
        /// several properties below carry the same pairing.
        /// </summary>
        [SetDefaultParameter(ParameterCommand.DefaultRetreatPositionX)]
        [Parameter(ParameterCommand.RetreatPositionX_1, true, false, false, true)]
        public Parameter X_Back
        {
            get { return _xBack; }
            set { SetProperty(ref _xBack, value); }
        }

        [Parameter(ParameterCommand.CorrDistA, false, true, false, false)]
        public Parameter XCompensate
        {
            get { return _xCompensate; }
            set { SetProperty(ref _xCompensate, value); }
        }

        [Parameter(ParameterCommand.DeflectC_0, false, true, false, true)]
        public Parameter CCompensate
        {
            get { return _cCompensate; }
            set { SetProperty(ref _cCompensate, value); }
        }

        [SetDefaultParameter(ParameterCommand.DefaultStepDelay)]
        [Parameter(ParameterCommand.StepDelay_0, true, false, false, true)]
        public Parameter StepDelay
        {
            get { return _stepDelay; }
            set { SetProperty(ref _stepDelay, value); }
        }

        [Parameter(ParameterCommand.SpeedChangePoint_0, true, false, false, true)]
        public Parameter SpeedChangePoint
        {
            get { return _speedChangePoint; }
            set { SetProperty(ref _speedChangePoint, value); }
        }

        /// <summary>
        /// BendPressure is the only Parameter attribute here whose third argument is true.
        /// </summary>
        [AffectParameter(false, false, new[] {
            ParameterCommand.DeflectC_0,ParameterCommand.Decompression_0
        })]
        [Parameter(ParameterCommand.PressingForce_0, true, false, true, true)]
        public Parameter BendPressure
        {
            get { return _bendPressure; }
            set { SetProperty(ref _bendPressure, value); }
        }

        [SetDefaultParameter(ParameterCommand.DefaultHoldingTime)]
        [Parameter(ParameterCommand.HoldingTime_0, true, false, false, true)]
        public Parameter KeepPressureTime
        {
            get { return _keepPressureTime; }
            set { SetProperty(ref _keepPressureTime, value); }
        }

        [SetDefaultParameter(ParameterCommand.DefaultDecompressionVoltage)]
        [Parameter(ParameterCommand.DecompressionDA_0, true, false, false, true)]
        public Parameter UnloadSpeed
        {
            get { return _unloadSpeed; }
            set { SetProperty(ref _unloadSpeed, value); }
        }

        [SetDefaultParameter(ParameterCommand.DefaultDecompressionSpeed)]
        [Parameter(ParameterCommand.DecompressionSpeed_0, true, true, false, true)]
        public Parameter UnloadSecSpeed
        {
            get { return _unloadSecSpeed; }
            set { SetProperty(ref _unloadSecSpeed, value); }
        }

        [SetDefaultParameter(ParameterCommand.DefaultWaitForRetract)]
        [Parameter(ParameterCommand.WaitForRetract_0, true, false, false, true)]
        public Parameter BackType
        {
            get { return _backType; }
            set { SetProperty(ref _backType, value); }
        }

        [SetDefaultParameter(ParameterCommand.Y_sAxisYParOpening_Speed)]
        [Parameter(ParameterCommand.OpeningSpeed_0, true, true, false, true)]
        public Parameter YReturnSpeed
        {
            get { return _yReturnSpeed; }
            set { SetProperty(ref _yReturnSpeed, value); }
        }

        [SetDefaultParameter(ParameterCommand.DefaultOpeningPosition)]
        [Parameter(ParameterCommand.OpeningPosition_0, true, false, false, true)]
        public Parameter YReturnPosition
        {
            get { return _yReturnPosition; }
            set { SetProperty(ref _yReturnPosition, value); }
        }

        /// <summary>
        /// NeedCorrect links this target to CorrDistR, which RCompansate carries as its own
        /// command. The setter follows the same listener handling as X_Targte.
        /// </summary>
        [NeedCorrect(ParameterCommand.CorrDistR)]
        [Parameter(ParameterCommand.DestPosR_0, true, false, false, true)]
        public Parameter RTarget
        {
            get { return _rTarget; }
            set
            {
                // 移除旧引用的监听
                if (_rTarget != null && !ReferenceEquals(_rTarget, value))
                {
                    _rTarget.PropertyChanged -= OnParameterValueChanged;
                }

                // 设置新值
                if (SetProperty(ref _rTarget, value))
                {
                    // 添加新引用的监听
                    if (value != null)
                    {
                        value.PropertyChanged += OnParameterValueChanged;
                        System.Console.WriteLine($"已为步骤{Index}的RTarget添加参数值变更监听");
                    }
                }
            }
        }

        [Parameter(ParameterCommand.DestPosY1_0, true, false, false, true)]
        public Parameter Y1TargetPosition
        {
            get { return _y1TargetPosition; }
            set { SetProperty(ref _y1TargetPosition, value); }
        }

        [Parameter(ParameterCommand.DestPosY2_0, true, false, false, true)]
        public Parameter Y2TargetPosition
        {
            get { return _y2TargetPosition; }
            set { SetProperty(ref _y2TargetPosition, value); }
        }

        [Parameter(ParameterCommand.DestPosZ1_0, true, false, false, true)]
        public Parameter Z1TargetPosition
        {
            get { return _z1TargetPosition; }
            set { SetProperty(ref _z1TargetPosition, value); }
        }

        [Parameter(ParameterCommand.DestPosZ2_0, true, false, false, true)]
        public Parameter Z2TargetPosition
        {
            get { return _z2TargetPosition; }
            set { SetProperty(ref _z2TargetPosition, value); }
        }

        [SetDefaultParameter(ParameterCommand.DefaultPressingSpeed)]
        [Parameter(ParameterCommand.PressingSpeed_0, true, true, false, true)]
        public Parameter WorkingSpeed
        {
            get { return _workingSpeed; }
            set { SetProperty(ref _workingSpeed, value); }
        }

        [Parameter(ParameterCommand.CorrDistR, true, false, false, false)]
        public Parameter RCompansate
        {
            get { return _rCompansate; }
            set { SetProperty(ref _rCompansate, value); }
        }

        /// <summary>
        /// Length's AffectParameter names nine commands, the most of any Parameter property here,
        /// but a plain setter means only replacing the instance notifies.
        /// </summary>
        [Parameter(ParameterCommand.BendLength, false, true, false, false)]
        [AffectParameter(false, false, new[] {
            ParameterCommand.CorrDistY1,ParameterCommand.CorrDistY2,ParameterCommand.DestPosY1_0,
            ParameterCommand.DestPosY2_0,ParameterCommand.PressingForce_0,ParameterCommand.DeflectC_0,
            ParameterCommand.DestPosZ1_0,ParameterCommand.DestPosZ2_0,ParameterCommand.Decompression_0 })]
        public Parameter Length
        {
            get { return _length; }
            set { SetProperty(ref _length, value); }
        }

        /// <summary>
        /// UpMoudle and DownMoudle are not Parameter values and carry no Parameter attribute, only
        /// AffectParameter lists. Their setters are plain, so changes inside the module object are
        /// not forwarded.
        /// </summary>
        [AffectParameter(false, false, new[] { ParameterCommand.BeamCatchPosition_0,
            ParameterCommand.DestPosY1_0, ParameterCommand.DestPosY2_0 ,ParameterCommand.SpeedChangePoint_0})]
        public UpMoudle UpMoudle
        {
            get { return _upMoudle; }
            set { SetProperty(ref _upMoudle, value); }
        }

        /// <summary>
        /// This list has eleven commands and includes BeamCatchPosition_0 and SafeAreaX_0, which
        /// belong to properties of this class.
        /// </summary>
        [AffectParameter(false, false, new[] {
            ParameterCommand.PressingForce_0, ParameterCommand.BeamCatchPosition_0,
            ParameterCommand.CorrDistY1,ParameterCommand.CorrDistY2,
            ParameterCommand.DestPosY1_0,
            ParameterCommand.DestPosY2_0,ParameterCommand.SpeedChangePoint_0,
            ParameterCommand.SafeAreaX_0,ParameterCommand.DeflectC_0,
            ParameterCommand.Decompression_0,ParameterCommand.CorrDistA
        })]
        public DownMoudle DownMoudle
        {
            get { return _downMoudle; }
            set { SetProperty(ref _downMoudle, value); }
        }

        /// <summary>
        /// This is the only AffectParameter here whose first argument is true. BeamCatchPosition_0
        /// also appears in the UpMoudle and DownMoudle lists.
        /// </summary>
        [Parameter(ParameterCommand.BeamCatchPosition_0, true, true, false, true)]
        [AffectParameter(true, false, new[] {
            ParameterCommand.DestPosY1_0, ParameterCommand.DestPosY2_0
        })]
        public Parameter BeamCatchPosition
        {
            get { return _beamCatchPosition; }
            set { SetProperty(ref _beamCatchPosition, value); }
        }

        [SetDefaultParameter(ParameterCommand.DefaultDecompressionTimer)]
        [Parameter(ParameterCommand.DecompressionTimer_0, true, false, false, true)]
        public Parameter UnLoadTime
        {
            get { return _unLoadTime; }
            set { SetProperty(ref _unLoadTime, value); }
        }

        [SetDefaultParameter(ParameterCommand.DefaultDecompressionDistance)]
        [Parameter(ParameterCommand.Decompression_0, true, true, false, true)]
        public Parameter UnloadDistance
        {
            get { return _unloadDistance; }
            set { SetProperty(ref _unloadDistance, value); }
        }

        [SetDefaultParameter(ParameterCommand.DefaultTransitionDist)]
        [Parameter(ParameterCommand.TransitionR_0, true, false, false, true)]
        public Parameter TransitionR
        {
            get { return _transitionR; }
            set { SetProperty(ref _transitionR, value); }
        }

        [Parameter(ParameterCommand.SafeAreaX_0, true, false, false, true)]
        public Parameter SafeAreaX
        {
            get { return _SafeAreaX; }
            set { SetProperty(ref _SafeAreaX, value); }
        }
        /// <summary>
        /// The arc fields are plain ints without attributes; any int is stored as given, and none
        /// is read anywhere in this class.
        /// </summary>
        public int IsArcStep
        {
            get { return _IsArcStep; }
            set { SetProperty(ref _IsArcStep, value); }
        }

        public int IsFirstArcStep
        {
            get { return _IsFirstArcStep; }
            set { SetProperty(ref _IsFirstArcStep, value); }
        }

        public int IsArcEnable
        {
            get { return _IsArcEnable; }
            set { SetProperty(ref _IsArcEnable, value); }
        }

        public int ArcMode
        {
            get { return _ArcMode; }
            set { SetProperty(ref _ArcMode, value); }
        }

        /// <summary>
        /// ArcAngle, ArcRadius and ArcNum are Parameter properties with no attributes and plain
        /// setters, so in-place Value edits are not forwarded.
        /// </summary>
        public Parameter ArcAngle
        {
            get { return _ArcAngle; }
            set { SetProperty(ref _ArcAngle, value); }
        }
        public Parameter ArcRadius
        {
            get { return _ArcRadius; }
            set { SetProperty(ref _ArcRadius, value); }
        }

        public Parameter ArcNum
        {
            get { return _ArcNum; }
            set { SetProperty(ref _ArcNum, value); }
        }
    }
}
