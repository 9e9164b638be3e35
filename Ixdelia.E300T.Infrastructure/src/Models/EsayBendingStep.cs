/*
 * Describes one step of a bending job as a bindable model whose values, mostly Parameter objects,
 * notify through Prism's SetProperty. A Parameter attribute ties each value to the
 * ParameterCommand it carries, and an AffectParameter attribute on inputs such as angle, dies,
 * length and pressure lists the commands that the input feeds. Several of those listed commands
 * belong to other properties of this same class, so dependencies chain: Length lists
 * EB_PressingForce (BendPressure), which in turn lists EB_DeflectC (CCompensate).
 * SetDefaultParameter names a separate default command for the timing, speed and retract settings,
 * and NeedCorrect links the X and R targets to the commands of their compensation values.
 */
using Ixdelia.E300T.Infrastructure.Attributes;
using Prism.Mvvm;
using System.Reflection;

namespace Ixdelia.E300T.Infrastructure.Models
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class EsayBendingStep : BindableBase
    {
        /// <summary>
        /// Status value for the step; no range is enforced on it.
        /// </summary>
        private int _State;

        /// <summary>
        /// 状态
        /// </summary>
        public int State
        {
            get { return _State; }
            set { SetProperty(ref _State, value); }
        }

        /// <summary>
        /// Carries EB_DieHeight; no other property in these models lists that command, so it has no
        /// tagged inputs.
        /// </summary>
        private Parameter _dieHeight;

        /// <summary>
        /// 下模高度
        /// </summary>
        [Parameter(ParameterCommand.EB_DieHeight, true, false, false, true)]
        public Parameter DieHeight
        {
            get => _dieHeight;
            set => SetProperty(ref _dieHeight, value);
        }

        /// <summary>
        /// Angle carries BendingAngle and lists CorrDistY1/Y2 and EB_DestPosY1/Y2, which are the
        /// commands of DepthCompensate1/2 and Y1/Y2TargetPosition.
        /// </summary>
        private Parameter _angle;

        /// <summary>
        /// 角度
        /// </summary>
        [Parameter(ParameterCommand.BendingAngle, true, false, false, false)]
        [AffectParameter(false, false, ParameterCommand.CorrDistY1, ParameterCommand.CorrDistY2, ParameterCommand.EB_DestPosY1, ParameterCommand.EB_DestPosY2)]
        public Parameter Angle
        {
            get => _angle;
            set => SetProperty(ref _angle, value);
        }

        
        /// <summary>
        /// UpMoudle is not a Parameter and carries no command of its own; it only lists beam catch,
        /// Y targets and speed change point as dependents.
        /// </summary>
        private UpMoudle _upMoudle;

        /// <summary>
        /// 上模
        /// </summary>
        [AffectParameter(false, false, ParameterCommand.EB_BeamCatchPosition, ParameterCommand.EB_DestPosY1, ParameterCommand.EB_DestPosY2, ParameterCommand.EB_SpeedChangePoint)]
        public UpMoudle UpMoudle
        {
            get => _upMoudle;
            set => SetProperty(ref _upMoudle, value);
        }


        /// <summary>
        /// DownMoudle lists the widest set of dependents in a step, and it is the only property in
        /// these models that lists EB_SafeAreaX, the command SafeAreaX carries.
        /// </summary>
        private DownMoudle _downMoudle;

        /// <summary>
        /// 下模
        /// </summary>
        [AffectParameter(false, false, ParameterCommand.EB_BeamCatchPosition, ParameterCommand.CorrDistY1, ParameterCommand.CorrDistY2, ParameterCommand.EB_DestPosY1, ParameterCommand.EB_DestPosY2, ParameterCommand.EB_SafeAreaX, ParameterCommand.EB_SpeedChangePoint, ParameterCommand.EB_PressingForce, ParameterCommand.EB_DeflectC, ParameterCommand.EB_Decompression)]
        public DownMoudle DownMoudle
        {
            get => _downMoudle;
            set => SetProperty(ref _downMoudle, value);
        }

        /// <summary>
        /// Length carries BendLength and, among its dependents, lists EB_DestPosZ1/Z2, the only
        /// step-level input that reaches the Z targets; the job's MachineWidth and Z distance
        /// limits list the same pair.
        /// </summary>
        private Parameter _length;

        /// <summary>
        /// 长度
        /// </summary>
        [Parameter(ParameterCommand.BendLength, false, true, false, false)]
        [AffectParameter(false, false, ParameterCommand.EB_BeamCatchPosition, ParameterCommand.CorrDistY1, ParameterCommand.CorrDistY2, ParameterCommand.EB_DestPosY1, ParameterCommand.EB_DestPosY2, ParameterCommand.EB_PressingForce, ParameterCommand.EB_DeflectC, ParameterCommand.EB_DestPosZ1, ParameterCommand.EB_DestPosZ2, ParameterCommand.EB_Decompression)]
        public Parameter Length
        {
            get => _length;
            set => SetProperty(ref _length, value);
        }

        /// <summary>
        /// AngleCompensate1 carries CorrAlpha1 and lists the Y1 correction and target, so it
        /// reaches DepthCompensate1 and Y1TargetPosition.
        /// </summary>
        private Parameter _angleCompensate1;

        /// <summary>
        /// 角度补偿1
        /// </summary>
        [Parameter(ParameterCommand.CorrAlpha1, true, false, false, false)]
        [AffectParameter(false, false, ParameterCommand.CorrDistY1, ParameterCommand.EB_DestPosY1)]
        public Parameter AngleCompensate1
        {
            get => _angleCompensate1;
            set => SetProperty(ref _angleCompensate1, value);
        }

        /// <summary>
        /// AngleCompensate2 carries CorrAlpha2 and lists both the Y2 and the Y1 correction and
        /// target commands.
        /// </summary>
        private Parameter _angleCompensate2;

        /// <summary>
        /// 角度补偿2
        /// </summary>
        [Parameter(ParameterCommand.CorrAlpha2, true, false, false, false)]
        [AffectParameter(false, false, ParameterCommand.CorrDistY2, ParameterCommand.EB_DestPosY2, ParameterCommand.CorrDistY1, ParameterCommand.EB_DestPosY1)]
        public Parameter AngleCompensate2
        {
            get => _angleCompensate2;
            set => SetProperty(ref _angleCompensate2, value);
        }

        /// <summary>
        /// DepthCompensate1 and DepthCompensate2 carry CorrDistY1/Y2, the commands that Angle, the
        /// angle compensations, DownMoudle, Length, BendType and several job settings list as
        /// dependents.
        /// </summary>
        private Parameter _depthCompensate1;

        /// <summary>
        /// 深度补偿1
        /// </summary>
        [Parameter(ParameterCommand.CorrDistY1, true, false, false, false)]
        public Parameter DepthCompensate1
        {
            get => _depthCompensate1;
            set => SetProperty( ref _depthCompensate1, value);
        }

        private Parameter _depthCompensate2;

        /// <summary>
        /// 深度补偿2
        /// </summary>
        [Parameter(ParameterCommand.CorrDistY2, true, false, false, false)]
        public Parameter DepthCompensate2
        {
            get => _depthCompensate2;
            set => SetProperty(ref _depthCompensate2 , value);
        }

        /// <summary>
        /// Carries EB_RepeatCnt; nothing here limits the count or treats zero specially.
        /// </summary>
        private Parameter _repeatCount;

        /// <summary>
        /// 重复次数
        /// </summary>
        [Parameter(ParameterCommand.EB_RepeatCnt, true, false, false, true)]
        public Parameter RepeatCount
        {
            get => _repeatCount;
            set => SetProperty(ref _repeatCount, value);
        }

        /// <summary>
        /// NeedCorrect names CorrDistA, the command XCompensate carries, linking this X target to
        /// that compensation value.
        /// </summary>
        private Parameter _xTargte;

        /// <summary>
        /// X轴位置
        /// </summary>
        [NeedCorrect(ParameterCommand.CorrDistA)]
        [Parameter(ParameterCommand.EB_DestPosX, true, false, false, true)]
        public Parameter X_Targte
        {
            get => _xTargte;
            set => SetProperty(ref _xTargte, value);
        }

        private Parameter _fingerSteps;

        /// <summary>
        /// 挡指级数
        /// </summary>
        [Parameter(ParameterCommand.EB_StopFingerLevel, true, false, false, true)]
        public Parameter FingerSteps
        {
            get => _fingerSteps;
            set => SetProperty(ref _fingerSteps, value);
        }

        /// <summary>
        /// X_Back carries EB_RetreatPositionX, and its SetDefaultParameter attribute names a
        /// distinct command, DefaultRetreatPositionX, as the source of its default.
        /// </summary>
        private Parameter _xBack;

        /// <summary>
        /// 退避位置X
        /// </summary>
        [Parameter(ParameterCommand.EB_RetreatPositionX, true, false, false, true)]
        [SetDefaultParameter(ParameterCommand.DefaultRetreatPositionX)]
        public Parameter X_Back
        {
            get => _xBack;
            set => SetProperty(ref _xBack, value);
        }

        /// <summary>
        /// XCompensate carries CorrDistA, the command named by X_Targte's NeedCorrect attribute.
        /// </summary>
        private Parameter _xCompensate;

        /// <summary>
        /// X补偿
        /// </summary>
        [Parameter(ParameterCommand.CorrDistA, false, true, false, false)]
        public Parameter XCompensate
        {
            get => _xCompensate;
            set => SetProperty(ref _xCompensate, value);
        }

        /// <summary>
        /// CCompensate carries EB_DeflectC, which the job's deflection settings, Thickness and
        /// Material, and this step's DownMoudle, Length, BendPressure and BendType list as
        /// dependents.
        /// </summary>
        private Parameter _cCompensate;

        /// <summary>
        /// 挠度补偿
        /// </summary>
        [Parameter(ParameterCommand.EB_DeflectC, false, true, false, true)]
        public Parameter CCompensate
        {
            get => _cCompensate;
            set => SetProperty(ref _cCompensate, value);
        }

        /// <summary>
        /// StepDelay, KeepPressureTime, UnloadSpeed, UnLoadTime and similar settings each pair
        /// their own command with a Default-prefixed default command.
        /// </summary>
        private Parameter _stepDelay;

        /// <summary>
        /// 步距延时
        /// </summary>
        [Parameter(ParameterCommand.EB_StepDelay, true, false, false, true)]
        [SetDefaultParameter(ParameterCommand.DefaultStepDelay)]
        public Parameter StepDelay
        {
            get =>_stepDelay;
            set =>SetProperty(ref _stepDelay , value);
        }

        /// <summary>
        /// Carries EB_SpeedChangePoint, which UpMoudle, DownMoudle and the job's Thickness,
        /// ClampingCor and DistanceBetweenMoudle list as dependents.
        /// </summary>
        private Parameter _speedChangePoint;

        /// <summary>
        /// 速度切换点
        /// </summary>
        [Parameter(ParameterCommand.EB_SpeedChangePoint, true, false, false, true)]
        public Parameter SpeedChangePoint
        {
            get => _speedChangePoint;
            set => SetProperty(ref _speedChangePoint , value);
        }

        /// <summary>
        /// BendPressure is both a dependent and an input: it carries EB_PressingForce, which
        /// Length, DownMoudle, BendType and the job's Thickness, Material, ForceCorrect and
        /// BottomingForceFactor list, and it lists EB_DeflectC and EB_Decompression, which reach
        /// CCompensate and UnloadDistance.
        /// </summary>
        private Parameter _bendPressure;

        /// <summary>
        /// 弯曲压力
        /// </summary>
        [AffectParameter(false, false, ParameterCommand.EB_DeflectC, ParameterCommand.EB_Decompression)]
        [Parameter(ParameterCommand.EB_PressingForce, true, false, true, true)]
        public Parameter BendPressure
        {
            get => _bendPressure;
            set => SetProperty(ref _bendPressure, value);
        }

        /// <summary>
        /// Carries EB_HoldingTime, with DefaultHoldingTime named as the source of its default.
        /// </summary>
        private Parameter _keepPressureTime;

        /// <summary>
        /// 保压时间
        /// </summary>
        [Parameter(ParameterCommand.EB_HoldingTime, true, false, false, true)]
        [SetDefaultParameter(ParameterCommand.DefaultHoldingTime)]
        public Parameter KeepPressureTime
        {
            get => _keepPressureTime;
            set=> SetProperty(ref _keepPressureTime, value);
        }

        /// <summary>
        /// Carries EB_DecompressionDA, with DefaultDecompressionVoltage named as the source of its
        /// default.
        /// </summary>
        private Parameter _unloadSpeed;

        /// <summary>
        /// 卸压速度
        /// </summary>
        [Parameter(ParameterCommand.EB_DecompressionDA, true, false, false, true)]
        [SetDefaultParameter(ParameterCommand.DefaultDecompressionVoltage)]
        public Parameter UnloadSpeed
        {
            get => _unloadSpeed;
            set => SetProperty(ref _unloadSpeed , value);
        }

        /// <summary>
        /// Carries EB_DecompressionSpeed, with DefaultDecompressionSpeed named as the source of its
        /// default.
        /// </summary>
        private Parameter _unloadSecSpeed;

        /// <summary>
        /// 二次卸压
        /// </summary>
        [Parameter(ParameterCommand.EB_DecompressionSpeed, true, true, false, true)]
        [SetDefaultParameter(ParameterCommand.DefaultDecompressionSpeed)]
        public Parameter UnloadSecSpeed
        {
            get => _unloadSecSpeed;
            set => SetProperty(ref _unloadSecSpeed, value);
        }

        /// <summary>
        /// Carries EB_WaitForRetract, with DefaultWaitForRetract named as the source of its
        /// default.
        /// </summary>
        private Parameter _backType;

        /// <summary>
        /// 先退Y轴
        /// </summary>
        [Parameter(ParameterCommand.EB_WaitForRetract, true, false, false, true)]
        [SetDefaultParameter(ParameterCommand.DefaultWaitForRetract)]
        public Parameter BackType
        {
            get => _backType;
            set => SetProperty(ref _backType, value);
        }

        /// <summary>
        /// Unlike the other defaults, this one names Y_sAxisYParOpening_Speed rather than a
        /// Default-prefixed command.
        /// </summary>
        private Parameter _yReturnSpeed;

        /// <summary>
        /// y轴返回速度
        /// </summary>
        [Parameter(ParameterCommand.EB_OpeningSpeed, true, true, false, true)]
        [SetDefaultParameter( ParameterCommand.Y_sAxisYParOpening_Speed)]
        public Parameter YReturnSpeed
        {
            get => _yReturnSpeed;
            set=> SetProperty(ref _yReturnSpeed , value);
        }

        /// <summary>
        /// Carries EB_OpeningPosition, with DefaultOpeningPosition named as the source of its
        /// default.
        /// </summary>
        private Parameter _yReturnPosition;

        /// <summary>
        /// y轴返回速度位置
        /// </summary>
        [Parameter(ParameterCommand.EB_OpeningPosition, true, false, false, true)]
        [SetDefaultParameter(ParameterCommand.DefaultOpeningPosition)]
        public Parameter YReturnPosition
        {
            get => _yReturnPosition;
            set => SetProperty(ref _yReturnPosition, value);
        }

        /// <summary>
        /// BendType is an enum value, not a Parameter, yet it carries EB_BendingMode and lists beam
        /// catch, Y corrections and targets, pressing force and decompression as dependents.
        /// </summary>
        private BendType _bendType;

        /// <summary>
        /// 折弯类型
        /// </summary>
        [AffectParameter(false, false, ParameterCommand.EB_BeamCatchPosition, ParameterCommand.CorrDistY1, ParameterCommand.CorrDistY2, ParameterCommand.EB_DestPosY1, ParameterCommand.EB_DestPosY2, ParameterCommand.EB_PressingForce, ParameterCommand.EB_Decompression)]
        [Parameter(ParameterCommand.EB_BendingMode, true, false, false, true)]
        public BendType BendType
        {
            get => _bendType;
            set => SetProperty(ref _bendType , value);
        }

        /// <summary>
        /// NeedCorrect names CorrDistR, the command RCompansate carries.
        /// </summary>
        private Parameter _rTarget;
        /// <summary>
        /// R轴位置
        /// </summary>
        [NeedCorrect(ParameterCommand.CorrDistR)]
        [Parameter(ParameterCommand.EB_DestPosR, true, false, false, true)]
        public Parameter RTarget
        {
            get => _rTarget;
            set => SetProperty(ref _rTarget, value);
        }

        /// <summary>
        /// Y1TargetPosition and Y2TargetPosition carry EB_DestPosY1/Y2; BeamCatchPosition, the
        /// angle inputs, dies, Length and many job settings list these commands as dependents.
        /// </summary>
        private Parameter _y1TargetPosition;

        /// <summary>
        /// 左Y轴位置
        /// </summary>
        [Parameter(ParameterCommand.EB_DestPosY1, true, false, false, true)]
        public Parameter Y1TargetPosition
        {
            get => _y1TargetPosition;
            set => SetProperty(ref _y1TargetPosition, value);
        }

        private Parameter _y2TargetPosition;
        /// <summary>
        /// 右Y轴位置
        /// </summary>
        [Parameter(ParameterCommand.EB_DestPosY2, true, false, false, true)]
        public Parameter Y2TargetPosition
        {
            get => _y2TargetPosition;
            set => SetProperty(ref _y2TargetPosition, value);
        }

        /// <summary>
        /// Z1TargetPosition and Z2TargetPosition carry EB_DestPosZ1/Z2, which only Length and the
        /// job's width and Z distance settings list.
        /// </summary>
        private Parameter _z1TargetPosition;

        /// <summary>
        /// 左Z轴位置
        /// </summary>
        [Parameter(ParameterCommand.EB_DestPosZ1, true, false, false, true)]
        public Parameter Z1TargetPosition
        {
            get => _z1TargetPosition;
            set => SetProperty(ref _z1TargetPosition, value);
        }

        private Parameter _z2TargetPosition;
        /// <summary>
        /// 右Z轴位置
        /// </summary>
        [Parameter(ParameterCommand.EB_DestPosZ2, true, false, false, true)]
        public Parameter Z2TargetPosition
        {
            get => _z2TargetPosition;
            set => SetProperty(ref _z2TargetPosition, value);
        }

        /// <summary>
        /// Carries EB_PressingSpeed, with DefaultPressingSpeed named as the source of its default.
        /// </summary>
        private Parameter _workingSpeed;

        /// <summary>
        /// 工进速度
        /// </summary>
        [Parameter(ParameterCommand.EB_PressingSpeed, true, true, false, true)]
        [SetDefaultParameter(ParameterCommand.DefaultPressingSpeed)]
        public Parameter WorkingSpeed
        {
            get => _workingSpeed;
            set => SetProperty(ref _workingSpeed, value);
        }

        /// <summary>
        /// RCompansate carries CorrDistR, the command named by RTarget's NeedCorrect attribute.
        /// </summary>
        private Parameter _rCompansate;

        /// <summary>
        /// R轴补偿
        /// </summary>
        [Parameter(ParameterCommand.CorrDistR, true, false, false, false)]
        public Parameter RCompansate
        {
            get => _rCompansate;
            set => SetProperty(ref _rCompansate, value);
        }

        /// <summary>
        /// BeamCatchPosition is both a dependent and an input. It carries EB_BeamCatchPosition,
        /// listed by the dies, Length, BendType and job settings, and it lists EB_DestPosY1/Y2, so
        /// a die change reaches the Y targets both directly and through this value. It is also the
        /// only property here whose AffectParameter attribute passes true as its first argument.
        /// </summary>
        private Parameter _beamCatchPosition;

        /// <summary>
        /// 挡点位置
        /// </summary>
        [Parameter(ParameterCommand.EB_BeamCatchPosition, true, true, false, true)]
        [AffectParameter(true, false, ParameterCommand.EB_DestPosY1, ParameterCommand.EB_DestPosY2)]
        public Parameter BeamCatchPosition
        {
            get => _beamCatchPosition;
            set => SetProperty(ref _beamCatchPosition, value);
        }

        /// <summary>
        /// Carries EB_DecompressionTimer, with DefaultDecompressionTimer named as the source of its
        /// default.
        /// </summary>
        private Parameter _unLoadTime;

        /// <summary>
        /// 卸压时间
        /// </summary>
        [Parameter(ParameterCommand.EB_DecompressionTimer , true , false , false, true)]
        [SetDefaultParameter(ParameterCommand.DefaultDecompressionTimer)]
        public Parameter UnLoadTime
        {
            get => _unLoadTime;
            set => SetProperty(ref _unLoadTime, value);
        }

        /// <summary>
        /// UnloadDistance carries EB_Decompression, the command listed by BendPressure, DownMoudle,
        /// Length, BendType and the job's force, thickness, material and decomposition limits.
        /// </summary>
        private Parameter _unloadDistance;

        /// <summary>
        /// 卸压距离
        /// </summary>
        [Parameter(ParameterCommand.EB_Decompression, true, true, false, true)]
        [SetDefaultParameter(ParameterCommand.DefaultDecompressionDistance)]
        public Parameter UnloadDistance
        {
            get => _unloadDistance;
            set => SetProperty(ref _unloadDistance, value);
        }

        /// <summary>
        /// Carries EB_TransitionR, but its default is named by DefaultTransitionDist, which does
        /// not share that command's name pattern.
        /// </summary>
        private Parameter _transitionR;

        /// <summary>
        /// 过渡R
        /// </summary>
        [Parameter(ParameterCommand.EB_TransitionR, true, false, false, true)]
        [SetDefaultParameter(ParameterCommand.DefaultTransitionDist)]
        public Parameter TransitionR
        {
            get => _transitionR;
            set => SetProperty(ref _transitionR, value);
        }

        
        /// <summary>
        /// Carries EB_SafeAreaX, which DownMoudle alone lists as a dependent.
        /// </summary>
        private Parameter _SafeAreaX;

        /// <summary>
        /// 安全区域X
        /// </summary>
        [Parameter(ParameterCommand.EB_SafeAreaX, true, false, false, true)]
        public Parameter SafeAreaX
        {
            get => _SafeAreaX;
            set => SetProperty(ref _SafeAreaX, value);
        }
    }
}
