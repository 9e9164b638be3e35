/*
 * Describes one bending step as bindable properties, most of them Parameter objects, each tied to
 * a ParameterCommand by a Parameter attribute. Every setter except State's goes through Prism's
 * SetProperty, which raises PropertyChanged only when the new reference or value differs from the
 * stored one. Changing a value inside a held Parameter therefore never passes through these
 * setters, and State, a plain auto-property, raises nothing at all. Further attributes list linked
 * commands (AffectParameter), a correction command (NeedCorrect) or a default command
 * (SetDefaultParameter); they carry data only and add no behaviour here. No constructor is
 * declared, so every Parameter property is null until assigned.
 */
using Ixdelia.E300T.Infrastructure.Attributes;
using Prism.Mvvm;
using System;
using System.Reflection;

namespace Ixdelia.E300T.Infrastructure.Models
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class Step : BindableBase
    {
        /// <summary>
        /// Step position; being an int, SetProperty notifies only on a real change, so setting 3
        /// over an existing 3 raises nothing.
        /// </summary>
        private int _index;

        public int Index
        {
            get { return _index; }
            set { SetProperty(ref _index, value); }
        }


        /// <summary>
        /// Die height's Parameter attribute has its second flag true, as do XCompensate,
        /// CCompensate, UnloadSecSpeed, YReturnSpeed, WorkingSpeed, Length, BeamCatchPosition and
        /// UnloadDistance.
        /// </summary>
        private Parameter _dieHeight;

        /// <summary>
        /// 模具高度
        /// </summary>
        [Parameter(ParameterCommand.DieHeight_0, true, true, false, true)]
        public Parameter DieHeight
        {
            get { return _dieHeight; }
            set { SetProperty(ref _dieHeight, value); }
        }

        /// <summary>
        /// 0代表无状态 1 第一次弯折 2 第二次弯折
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// Angle is linked to five commands: the Y1 and Y2 correction distances and destinations,
        /// plus CorrDistA, which XCompensate carries and X_Targte names for correction.
        /// </summary>
        private Parameter _angle;

        [Parameter(ParameterCommand.BendingAngle, true, false, false, false)]
        [AffectParameter(false, false, ParameterCommand.CorrDistY1, ParameterCommand.CorrDistY2, ParameterCommand.DestPosY1_0, ParameterCommand.DestPosY2_0, ParameterCommand.CorrDistA)]
        public Parameter Angle
        {
            get { return _angle; }
            set { SetProperty(ref _angle, value); }
        }

        /// <summary>
        /// The first angle compensation lists only the Y1 correction and destination, while
        /// AngleCompensate2 lists the Y2 pair and the Y1 pair as well.
        /// </summary>
        private Parameter _angleCompensate1;

        /// <summary>
        /// 角度补偿1
        /// </summary>
        [Parameter(ParameterCommand.CorrAlpha1, true, false, false, false)]

        [AffectParameter(false, false, ParameterCommand.CorrDistY1, ParameterCommand.DestPosY1_0)]
        public Parameter AngleCompensate1
        {
            get { return _angleCompensate1; }
            set { SetProperty(ref _angleCompensate1, value); }
        }

        private Parameter _angleCompensate2;

        /// <summary>
        /// 角度补偿2
        /// </summary>
        [Parameter(ParameterCommand.CorrAlpha2, true, false, false, false)]
        [AffectParameter(false, false, ParameterCommand.CorrDistY2, ParameterCommand.DestPosY2_0, ParameterCommand.CorrDistY1, ParameterCommand.DestPosY1_0)]
        public Parameter AngleCompensate2
        {
            get { return _angleCompensate2; }
            set { SetProperty(ref _angleCompensate2, value); }
        }

        /// <summary>
        /// CorrDistY1, carried here, is named in the AffectParameter lists of Angle, both angle
        /// compensations, BendType, Length and DownMoudle.
        /// </summary>
        private Parameter _depthCompensate1;

        /// <summary>
        /// 深度补偿1
        /// </summary>
        [Parameter(ParameterCommand.CorrDistY1, true, false, false, false)]

        public Parameter DepthCompensate1
        {
            get { return _depthCompensate1; }
            set { SetProperty(ref _depthCompensate1, value); }
        }

        /// <summary>
        /// CorrDistY2 is named by Angle, AngleCompensate2, BendType, Length and DownMoudle, but not
        /// by AngleCompensate1.
        /// </summary>
        private Parameter _depthCompensate2;

        /// <summary>
        /// 深度补偿2
        /// </summary>
        [Parameter(ParameterCommand.CorrDistY2, true, false, false, false)]

        public Parameter DepthCompensate2
        {
            get { return _depthCompensate2; }
            set { SetProperty(ref _depthCompensate2, value); }
        }

        /// <summary>
        /// The property's own command is RepeatCnt_0, yet its AffectParameter names a different
        /// command, RepeatCount, and is the only list in this class with the second flag set.
        /// </summary>
        private Parameter _repeatCount;

        /// <summary>
        /// 压弯操作重复数
        /// </summary>
        [Parameter(ParameterCommand.RepeatCnt_0, true, false, false, true)]
        [AffectParameter(false, true, ParameterCommand.RepeatCount)]
        public Parameter RepeatCount
        {
            get { return _repeatCount; }
            set { SetProperty(ref _repeatCount, value); }
        }

        /// <summary>
        /// NeedCorrect here points to CorrDistA, the command XCompensate carries, in the same way
        /// RTarget points to CorrDistR on RCompansate.
        /// </summary>
        private Parameter _xTargte;

        [Parameter(ParameterCommand.DestPosX_0, true, false, false, true)]
        [NeedCorrect(ParameterCommand.CorrDistA)]
        public Parameter X_Targte
        {
            get { return _xTargte; }
            set { SetProperty(ref _xTargte, value); }
        }

        private Parameter _fingerSteps;

        /// <summary>
        /// 后靠到位步数
        /// </summary>
        [Parameter(ParameterCommand.StopFingerLevel_0, true, false, false, true)]

        public Parameter FingerSteps
        {
            get { return _fingerSteps; }
            set { SetProperty(ref _fingerSteps, value); }
        }

        /// <summary>
        /// X_Back is the first of twelve properties carrying a SetDefaultParameter, each naming its
        /// own default command.
        /// </summary>
        private Parameter _xBack;

        /// <summary>
        /// X轴退回的位置
        /// </summary>
        [Parameter(ParameterCommand.RetreatPositionX_1, true, false, false, true)]


        [SetDefaultParameter(ParameterCommand.DefaultRetreatPositionX)]
        public Parameter X_Back
        {
            get { return _xBack; }
            set { SetProperty(ref _xBack, value); }
        }

        /// <summary>
        /// XCompensate, CCompensate and Length are the only properties whose Parameter attribute
        /// starts with false.
        /// </summary>
        private Parameter _xCompensate;

        /// <summary>
        /// X向补偿
        /// </summary>
        [Parameter(ParameterCommand.CorrDistA, false, true, false, false)]
        public Parameter XCompensate
        {
            get { return _xCompensate; }
            set { SetProperty(ref _xCompensate, value); }
        }

        /// <summary>
        /// DeflectC_0, carried here, appears in the AffectParameter lists of BendPressure, Length
        /// and DownMoudle.
        /// </summary>
        private Parameter _cCompensate;

        /// <summary>
        /// C轴补偿
        /// </summary>
        [Parameter(ParameterCommand.DeflectC_0, false, true, false, true)]

        public Parameter CCompensate
        {
            get { return _cCompensate; }
            set { SetProperty(ref _cCompensate, value); }
        }

        private Parameter _stepDelay;

        /// <summary>
        /// 步骤延时
        /// </summary>
        [Parameter(ParameterCommand.StepDelay_0, true, false, false, true)]

        [SetDefaultParameter(ParameterCommand.DefaultStepDelay)]
        public Parameter StepDelay
        {
            get { return _stepDelay; }
            set { SetProperty(ref _stepDelay, value); }
        }

        /// <summary>
        /// SpeedChangePoint_0 appears only in the AffectParameter lists of UpMoudle and DownMoudle.
        /// </summary>
        private Parameter _speedChangePoint;

        /// <summary>
        /// 速度转换点
        /// </summary>
        [Parameter(ParameterCommand.SpeedChangePoint_0, true, false, false, true)]
        public Parameter SpeedChangePoint
        {
            get { return _speedChangePoint; }
            set { SetProperty(ref _speedChangePoint, value); }
        }

        /// <summary>
        /// BendPressure is the only property whose Parameter attribute has its third flag true; its
        /// list names DeflectC_0 of CCompensate and Decompression_0 of UnloadDistance.
        /// </summary>
        private Parameter _bendPressure;

        /// <summary>
        /// 弯曲压力
        /// </summary>
        [Parameter(ParameterCommand.PressingForce_0, true, false, true, true)]
        [AffectParameter(false, false, ParameterCommand.DeflectC_0, ParameterCommand.Decompression_0)]
        public Parameter BendPressure
        {
            get { return _bendPressure; }
            set { SetProperty(ref _bendPressure, value); }
        }

        private Parameter _keepPressureTime;

        /// <summary>
        /// 保压时间
        /// </summary>
        [Parameter(ParameterCommand.HoldingTime_0, true, false, false, true)]

        [SetDefaultParameter(ParameterCommand.DefaultHoldingTime)]
        public Parameter KeepPressureTime
        {
            get { return _keepPressureTime; }
            set { SetProperty(ref _keepPressureTime, value); }
        }

        private Parameter _unloadSpeed;

        /// <summary>
        /// 卸料速度
        /// </summary>
        [Parameter(ParameterCommand.DecompressionDA_0, true, false, false, true)]


        [SetDefaultParameter(ParameterCommand.DefaultDecompressionVoltage)]
        public Parameter UnloadSpeed
        {
            get { return _unloadSpeed; }
            set { SetProperty(ref _unloadSpeed, value); }
        }

        private Parameter _unloadSecSpeed;

        /// <summary>
        /// 卸料二次速度
        /// </summary>
        [Parameter(ParameterCommand.DecompressionSpeed_0, true, true, false, true)]

        [SetDefaultParameter(ParameterCommand.DefaultDecompressionSpeed)]
        public Parameter UnloadSecSpeed
        {
            get { return _unloadSecSpeed; }
            set { SetProperty(ref _unloadSecSpeed, value); }
        }

        private Parameter _backType;

        /// <summary>
        /// 弯曲后X轴回退方式
        /// </summary>
        [Parameter(ParameterCommand.WaitForRetract_0, true, false, false, true)]

        [SetDefaultParameter(ParameterCommand.DefaultWaitForRetract)]
        public Parameter BackType
        {
            get { return _backType; }
            set { SetProperty(ref _backType, value); }
        }

        private Parameter _yReturnSpeed;

        /// <summary>
        /// Y轴退回速度
        /// </summary>
        [Parameter(ParameterCommand.OpeningSpeed_0, true, true, false, true)]

        [SetDefaultParameter(ParameterCommand.Y_sAxisYParOpening_Speed)]
        public Parameter YReturnSpeed
        {
            get { return _yReturnSpeed; }
            set { SetProperty(ref _yReturnSpeed, value); }
        }

        private Parameter _yReturnPosition;

        /// <summary>
        /// Y轴退回位置
        /// </summary>
        [Parameter(ParameterCommand.OpeningPosition_0, true, false, false, true)]


        [SetDefaultParameter(ParameterCommand.DefaultOpeningPosition)]
        public Parameter YReturnPosition
        {
            get { return _yReturnPosition; }
            set { SetProperty(ref _yReturnPosition, value); }
        }

        /// <summary>
        /// Holds a BendType value rather than a Parameter, yet still carries a Parameter attribute,
        /// and its seven-command list includes BeamCatchPosition_0, whose property in turn lists
        /// both Y destinations.
        /// </summary>
        private BendType _bendType;

        /// <summary>
        /// 弯曲模式
        /// </summary>
        [Parameter(ParameterCommand.Multi_BendingMode_0, true, false, false, true)]


        [AffectParameter(false, false, ParameterCommand.BeamCatchPosition_0, ParameterCommand.CorrDistY1,
            ParameterCommand.CorrDistY2, ParameterCommand.DestPosY1_0, ParameterCommand.DestPosY2_0,
            ParameterCommand.PressingForce_0, ParameterCommand.Decompression_0

        )]
        public BendType BendType
        {
            get { return _bendType; }
            set { SetProperty(ref _bendType, value); }
        }

        private Parameter _rTarget;

        /// <summary>
        /// 目标R位置
        /// </summary>
        [Parameter(ParameterCommand.DestPosR_0, true, false, false, true)]

        [NeedCorrect(ParameterCommand.CorrDistR)]
        public Parameter RTarget
        {
            get { return _rTarget; }
            set { SetProperty(ref _rTarget, value); }
        }

        /// <summary>
        /// DestPosY1_0 is the command named most often as affected: Angle, both angle
        /// compensations, BendType, Length, UpMoudle, DownMoudle and BeamCatchPosition all list it.
        /// </summary>
        private Parameter _y1TargetPosition;

        /// <summary>
        /// 1Y轴目标位置
        /// </summary>
        [Parameter(ParameterCommand.DestPosY1_0, true, false, false, true)]

        public Parameter Y1TargetPosition
        {
            get { return _y1TargetPosition; }
            set { SetProperty(ref _y1TargetPosition, value); }
        }

        private Parameter _y2TargetPosition;

        /// <summary>
        ///2Y轴目标位置
        /// </summary>
        [Parameter(ParameterCommand.DestPosY2_0, true, false, false, true)]


        public Parameter Y2TargetPosition
        {
            get { return _y2TargetPosition; }
            set { SetProperty(ref _y2TargetPosition, value); }
        }

        /// <summary>
        /// The Z1 and Z2 destinations appear only in Length's AffectParameter list.
        /// </summary>
        private Parameter _z1TargetPosition;

        /// <summary>
        ///1Z轴目标位置
        /// </summary>
        [Parameter(ParameterCommand.DestPosZ1_0, true, false, false, true)]


        public Parameter Z1TargetPosition
        {
            get { return _z1TargetPosition; }
            set { SetProperty(ref _z1TargetPosition, value); }
        }

        private Parameter _z2TargetPosition;

        /// <summary>
        ///2Z轴目标位置
        /// </summary>
        [Parameter(ParameterCommand.DestPosZ2_0, true, false, false, true)]


        public Parameter Z2TargetPosition
        {
            get { return _z2TargetPosition; }
            set { SetProperty(ref _z2TargetPosition, value); }
        }

        private Parameter _workingSpeed;

        /// <summary>
        /// 工作速度（压弯速度）
        /// </summary>
        [Parameter(ParameterCommand.PressingSpeed_0, true, true, false, true)]
        [SetDefaultParameter(ParameterCommand.DefaultPressingSpeed)]
        public Parameter WorkingSpeed
        {
            get { return _workingSpeed; }
            set { SetProperty(ref _workingSpeed, value); }
        }



        /// <summary>
        /// Carries CorrDistR, the command RTarget's NeedCorrect names; unlike XCompensate, its
        /// Parameter attribute starts with true.
        /// </summary>
        private Parameter _rCompansate;


        /// <summary>
        /// R轴补偿值
        /// </summary>
        [Parameter(ParameterCommand.CorrDistR, true, false, false, false)]

        public Parameter RCompansate
        {
            get { return _rCompansate; }
            set { SetProperty(ref _rCompansate, value); }
        }

        /// <summary>
        /// Length's nine-command list covers both Y corrections and destinations, PressingForce_0,
        /// DeflectC_0, both Z destinations and Decompression_0.
        /// </summary>
        private Parameter _length;

        /// <summary>
        /// 压弯长度(仅左右联动、独立同步需要)
        /// </summary>
        [Parameter(ParameterCommand.BendLength, false, true, false, false)]

        [AffectParameter(false, false, ParameterCommand.CorrDistY1, ParameterCommand.CorrDistY2,
        ParameterCommand.DestPosY1_0, ParameterCommand.DestPosY2_0, ParameterCommand.PressingForce_0, ParameterCommand.DeflectC_0, ParameterCommand.DestPosZ1_0, ParameterCommand.DestPosZ2_0, ParameterCommand.Decompression_0
        )]
        public Parameter Length
        {
            get { return _length; }
            set { SetProperty(ref _length, value); }
        }

        /// <summary>
        /// UpMoudle and DownMoudle carry no Parameter attribute, only AffectParameter lists; this
        /// one names BeamCatchPosition_0, both Y destinations and SpeedChangePoint_0.
        /// </summary>
        private UpMoudle _upMoudle;

        [AffectParameter(false, false, ParameterCommand.BeamCatchPosition_0, ParameterCommand.DestPosY1_0,
            ParameterCommand.DestPosY2_0, ParameterCommand.SpeedChangePoint_0)]
        public UpMoudle UpMoudle
        {
            get { return _upMoudle; }
            set { SetProperty(ref _upMoudle, value); }
        }

        /// <summary>
        /// DownMoudle has the longest list, eleven commands, and is the only property that names
        /// SafeAreaX_0.
        /// </summary>
        private DownMoudle _downMoudle;


        [AffectParameter(false, false, ParameterCommand.PressingForce_0, ParameterCommand.BeamCatchPosition_0,
            ParameterCommand.CorrDistY1, ParameterCommand.CorrDistY2, ParameterCommand.DestPosY1_0, ParameterCommand.DestPosY2_0,
            ParameterCommand.SpeedChangePoint_0, ParameterCommand.SafeAreaX_0, ParameterCommand.DeflectC_0,
            ParameterCommand.Decompression_0, ParameterCommand.CorrDistA)]
        public DownMoudle DownMoudle
        {
            get { return _downMoudle; }
            set { SetProperty(ref _downMoudle, value); }
        }

        /// <summary>
        /// The only AffectParameter list whose first flag is true; BendType, UpMoudle and
        /// DownMoudle name this property's command in turn, so their lists lead through it to the Y
        /// destinations.
        /// </summary>
        private Parameter _beamCatchPosition;

        /// <summary>
        /// 托料中间Y轴位置
        /// </summary>
        [Parameter(ParameterCommand.BeamCatchPosition_0, true, true, false, true)]
        [AffectParameter(true, false, ParameterCommand.DestPosY1_0, ParameterCommand.DestPosY2_0)]
        public Parameter BeamCatchPosition
        {
            get { return _beamCatchPosition; }
            set { SetProperty(ref _beamCatchPosition, value); }
        }

        private Parameter _unLoadTime;

        /// <summary>
        /// 卸料和卸料二次速度之间等待的时间
        /// </summary>
        [Parameter(ParameterCommand.DecompressionTimer_0, true, false, false, true)]

        [SetDefaultParameter(ParameterCommand.DefaultDecompressionTimer)]
        public Parameter UnLoadTime
        {
            get { return _unLoadTime; }
            set { SetProperty(ref _unLoadTime, value); }
        }

        /// <summary>
        /// Decompression_0, carried here, is listed by BendPressure, BendType, Length and
        /// DownMoudle.
        /// </summary>
        private Parameter _unloadDistance;


        /// <summary>
        /// 卸料的距离
        /// </summary>
        [Parameter(ParameterCommand.Decompression_0, true, true, false, true)]

        [SetDefaultParameter(ParameterCommand.DefaultDecompressionDistance)]
        public Parameter UnloadDistance
        {
            get { return _unloadDistance; }
            set { SetProperty(ref _unloadDistance, value); }
        }


        /// <summary>
        /// TransitionR is the last of the twelve properties that carry a SetDefaultParameter.
        /// </summary>
        private Parameter _transitionR;


        /// <summary>
        /// 插入R轴的过渡距离
        /// </summary>
        [Parameter(ParameterCommand.TransitionR_0, true, false, false, true)]

        [SetDefaultParameter(ParameterCommand.DefaultTransitionDist)]
        public Parameter TransitionR
        {
            get { return _transitionR; }
            set { SetProperty(ref _transitionR, value); }
        }


        private Parameter _SafeAreaX;
        /// <summary>
        /// X轴安全区
        /// </summary>
        [Parameter(ParameterCommand.SafeAreaX_0, true, false, false, true)]
        public Parameter SafeAreaX
        {
            get { return _SafeAreaX; }
            set { SetProperty(ref _SafeAreaX, value); }
        }



        /// <summary>
        /// The four arc settings are plain ints with an explicit 0 start, the same as the int
        /// default, and carry no attributes.
        /// </summary>
        private int _IsArcStep = 0;

        public int IsArcStep
        {
            get { return _IsArcStep; }
            set { SetProperty(ref _IsArcStep, value); }
        }
        private int _IsFirstArcStep = 0;

        public int IsFirstArcStep
        {
            get { return _IsFirstArcStep; }
            set { SetProperty(ref _IsFirstArcStep, value); }
        }
        private int _IsArcEnable = 0;

        public int IsArcEnable
        {
            get { return _IsArcEnable; }
            set { SetProperty(ref _IsArcEnable, value); }
        }
        private int _ArcMode = 0;
        public int ArcMode
        {
            get { return _ArcMode; }
            set { SetProperty(ref _ArcMode, value); }
        }
        /// <summary>
        /// ArcAngle, ArcRadius and ArcNum are the only Parameter properties without a Parameter
        /// attribute, so no command is tied to them in this class.
        /// </summary>
        private Parameter _ArcAngle;

        public Parameter ArcAngle
        {
            get { return _ArcAngle; }
            set { SetProperty(ref _ArcAngle, value); }
        }
        private Parameter _ArcRadius;

        public Parameter ArcRadius
        {
            get { return _ArcRadius; }
            set { SetProperty(ref _ArcRadius, value); }
        }
        private Parameter _ArcNum;

        public Parameter ArcNum
        {
            get { return _ArcNum; }
            set { SetProperty(ref _ArcNum, value); }
        }
    }
}
