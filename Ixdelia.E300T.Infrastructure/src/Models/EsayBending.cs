/*
 * Holds the settings of one bending job as a bindable model. Most values are Parameter objects
 * whose setters go through Prism's SetProperty, so bound views are notified of changes. Attributes
 * tag each input with the ParameterCommand values that list it, which ties this job's settings to
 * the per-step commands of EsayBendingStep. The Name property is a text view of ID, and identity
 * for Equal is ID alone. Clone makes an independent copy by round-tripping the object through
 * JSON, so only what Newtonsoft.Json serializes survives the copy.
 */
using Ixdelia.E300T.Infrastructure.Attributes;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.Reflection;

namespace Ixdelia.E300T.Infrastructure.Models
{
    /// <summary>
    /// Implements IEqual by comparing ID only, and ICloneable through a JSON round-trip, so two
    /// instances can be equal while every other setting differs.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class EsayBending : BindableBase, IEqual<EsayBending>, ICloneable
    {
        /// <summary>
        /// Backing field for State; no range is enforced on it.
        /// </summary>
        private int _State;

        /// <summary>
        /// 状态
        /// </summary>
        public int State
        {
            get { return _State; }
            // Prism's SetProperty stores the value and raises PropertyChanged only when the new
            // value differs from the stored one under default equality, so assigning the same
            // value again notifies no one.
            set { SetProperty(ref _State, value); }
        }

        private bool _isSelected;

        /// <summary>
        /// Auto-property with no SetProperty call, so changing ClampingCor raises no
        /// PropertyChanged even though its attribute lists EB_BeamCatchPosition, EB_DestPosY1/Y2
        /// and EB_SpeedChangePoint, which are the commands of BeamCatchPosition,
        /// Y1/Y2TargetPosition and SpeedChangePoint on EsayBendingStep.
        /// </summary>
        [AffectParameter(false, true, new ParameterCommand[] { ParameterCommand.EB_BeamCatchPosition, ParameterCommand.EB_DestPosY1, ParameterCommand.EB_DestPosY2, ParameterCommand.EB_SpeedChangePoint })]
        public double ClampingCor { get; set; }
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// Carries its own command, DefaultAngleCorrect, and also lists CorrDistY1/Y2 and
        /// EB_DestPosY1/Y2, which EsayBendingStep uses for DepthCompensate1/2 and
        /// Y1/Y2TargetPosition.
        /// </summary>
        private Parameter _DefaultAngleCorrect;

        /// <summary>
        /// 角度补偿
        /// </summary>
        [Parameter(ParameterCommand.DefaultAngleCorrect, false, false, false, false)]
        [AffectParameter(false, true, new ParameterCommand[] { ParameterCommand.CorrDistY1, ParameterCommand.CorrDistY2, ParameterCommand.EB_DestPosY1, ParameterCommand.EB_DestPosY2 })]
        public Parameter DefaultAngleCorrect
        {
            get => _DefaultAngleCorrect;
            set => SetProperty(ref _DefaultAngleCorrect, value);
        }

        private ProductType _productType;

        /// <summary>
        /// 类型，折弯、摆弯、分中
        /// </summary>
        public ProductType ProductType
        {
            get { return _productType; }
            set { SetProperty(ref _productType, value); }
        }

        /// <summary>
        /// Plain auto-property with no change notification; it is not set anywhere in this class,
        /// and Clone copies it through JSON along with the rest.
        /// </summary>
        public DateTime DateTimeCreated { get; set; }

        private int _id;

        /// <summary>
        /// ID
        /// </summary>
        public int ID
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        /// <summary>
        /// ForceCorrect and BottomingForceFactor list the same two commands: EB_PressingForce, the
        /// command of a step's BendPressure, and EB_Decompression, the command of a step's
        /// UnloadDistance.
        /// </summary>
        private Parameter _ForceCorrect;

        /// <summary>
        /// 压力补偿
        /// </summary>
        [AffectParameter(false, true, new ParameterCommand[] { ParameterCommand.EB_PressingForce, ParameterCommand.EB_Decompression })]
        public Parameter ForceCorrect
        {
            get => _ForceCorrect;
            set => SetProperty(ref _ForceCorrect, value);
        }

        private Parameter _BottomingForceFactor;

        /// <summary>
        /// 触底因子
        /// </summary>
        [AffectParameter(false, true, new ParameterCommand[] { ParameterCommand.EB_PressingForce, ParameterCommand.EB_Decompression })]
        public Parameter BottomingForceFactor
        {
            get => _BottomingForceFactor;
            set => SetProperty(ref _BottomingForceFactor, value);
        }

        /// <summary>
        /// Thickness lists more dependent commands than any other job setting here, covering beam
        /// catch, Y corrections and targets, speed change point, pressing force, deflection and
        /// decompression. Through BendPressure (EB_PressingForce), which itself lists EB_DeflectC,
        /// a thickness change also reaches a step's CCompensate by a second path.
        /// </summary>
        private Parameter _thickness;

        /// <summary>
        /// 板厚
        /// </summary>
        [Parameter(ParameterCommand.Thickness, false, true, false, false)]
        [AffectParameter(false, true, new ParameterCommand[] { ParameterCommand.EB_BeamCatchPosition, ParameterCommand.CorrDistY1, ParameterCommand.CorrDistY2, ParameterCommand.EB_DestPosY1, ParameterCommand.EB_DestPosY2, ParameterCommand.EB_SpeedChangePoint, ParameterCommand.EB_PressingForce, ParameterCommand.EB_DeflectC, ParameterCommand.EB_Decompression })]
        public Parameter Thickness
        {
            get => _thickness;
            set => SetProperty(ref _thickness, value);
        }

        /// <summary>
        /// PlanCount and CntMode both list EB_PiecesCurrent, the command that ActualCount carries.
        /// </summary>
        private Parameter _planCount;

        /// <summary>
        /// 计数设定
        /// </summary>
        [Parameter(ParameterCommand.EB_PiecesPreset, false, false, false, true)]
        [AffectParameter(false, true, new ParameterCommand[] { ParameterCommand.EB_PiecesCurrent })]
        public Parameter PlanCount
        {
            get => _planCount;
            set => SetProperty(ref _planCount, value);
        }

        /// <summary>
        /// Same dependency as PlanCount: this setting lists EB_PiecesCurrent, which is
        /// ActualCount's command.
        /// </summary>
        private Parameter _cntMode;
        /// <summary>
        /// 计数设定
        /// </summary>
        [AffectParameter(false, true, new ParameterCommand[] { ParameterCommand.EB_PiecesCurrent })]

        public Parameter CntMode
        {
            get => _cntMode;
            set => SetProperty(ref _cntMode, value);
        }

        /// <summary>
        /// Material is a Material object, not a Parameter, yet it lists the Y correction, Y target,
        /// pressing force, deflection and decompression commands just as the Parameter-typed
        /// settings do.
        /// </summary>
        private Material _material;

        /// <summary>
        /// 材质
        /// </summary>
        [AffectParameter(false, true, new ParameterCommand[] { ParameterCommand.CorrDistY1, ParameterCommand.CorrDistY2, ParameterCommand.EB_DestPosY1, ParameterCommand.EB_DestPosY2, ParameterCommand.EB_PressingForce, ParameterCommand.EB_DeflectC, ParameterCommand.EB_Decompression })]
        public Material Material
        {
            get => _material;
            set => SetProperty(ref _material, value);
        }

        /// <summary>
        /// ActualCount carries EB_PiecesCurrent, the command that PlanCount and CntMode list.
        /// </summary>
        private Parameter _actualCount;

        /// <summary>
        /// 计数实际
        /// </summary>
        [Parameter(ParameterCommand.EB_PiecesCurrent, false, false, false, true)]
        public Parameter ActualCount
        {
            get => _actualCount;
            set => SetProperty(ref _actualCount, value);
        }

        /// <summary>
        /// The setter assigns the field directly instead of calling SetProperty, so bindings get no
        /// PropertyChanged when MachineStiffness changes.
        /// </summary>
        private Parameter _machineStiffness;

        /// <summary>
        /// 设备刚度
        /// </summary>
        [AffectParameter(false, true, new ParameterCommand[] { ParameterCommand.CorrDistY1, ParameterCommand.CorrDistY2, ParameterCommand.EB_DestPosY1, ParameterCommand.EB_DestPosY2 })]
        public Parameter MachineStiffness
        {
            get => _machineStiffness;
            set => _machineStiffness = value;
        }

        /// <summary>
        /// Same as MachineStiffness: a direct assignment with no change notification.
        /// </summary>
        private Parameter _machineStructuralStrength;

        /// <summary>
        /// 设备组织强度
        /// </summary>
        [AffectParameter(false, true, new ParameterCommand[] { ParameterCommand.CorrDistY1, ParameterCommand.CorrDistY2, ParameterCommand.EB_DestPosY1, ParameterCommand.EB_DestPosY2 })]
        public Parameter MachineStructuralStrength
        {
            get => _machineStructuralStrength;
            set => _machineStructuralStrength = value;
        }

        /// <summary>
        /// FingerHeight, FingerLength and StopHeight carry no Parameter or AffectParameter
        /// attribute, so they are outside the command tagging used by the other settings.
        /// </summary>
        private Parameter _fingerHeight;

        /// <summary>
        /// 指高
        /// </summary>
        public Parameter FingerHeight
        {
            get => _fingerHeight;
            set => SetProperty(ref _fingerHeight, value);
        }

        private Parameter _fingerLength;

        /// <summary>
        /// 指长
        /// </summary>
        public Parameter FingerLength
        {
            get => _fingerLength;
            set => SetProperty(ref _fingerLength, value);
        }

        private Parameter _stopHeight;

        /// <summary>
        /// 挡高
        /// </summary>
        public Parameter StopHeight
        {
            get => _stopHeight;
            set => SetProperty(ref _stopHeight, value);
        }

        /// <summary>
        /// Lists the same four commands as ClampingCor, but unlike ClampingCor it notifies through
        /// SetProperty.
        /// </summary>
        private Parameter _distanceBetweenMoudle;

        /// <summary>
        /// 上下两模距离
        /// </summary>
        [AffectParameter(false, true, new ParameterCommand[] { ParameterCommand.EB_BeamCatchPosition, ParameterCommand.EB_DestPosY1, ParameterCommand.EB_DestPosY2, ParameterCommand.EB_SpeedChangePoint })]
        public Parameter DistanceBetweenMoudle
        {
            get => _distanceBetweenMoudle;
            set => SetProperty(ref _distanceBetweenMoudle, value);
        }

        /// <summary>
        /// DeflectCMax, DeflectCMin, DeflectCFactor, the beam heights and thickness,
        /// MachineEModulus and MachineTonnage each list only EB_DeflectC, the command of a step's
        /// CCompensate. Nothing here checks that DeflectCMin does not exceed DeflectCMax.
        /// </summary>
        private Parameter _deflectCMax;

        /// <summary>
        /// 挠度补偿最大值
        /// </summary>
        [AffectParameter(false, true, ParameterCommand.EB_DeflectC)]
        public Parameter DeflectCMax
        {
            get => _deflectCMax;
            set => SetProperty(ref _deflectCMax, value);
        }

        private Parameter _deflectCMin;

        /// <summary>
        /// 挠度补偿最小值
        /// </summary>
        [AffectParameter(false, true, ParameterCommand.EB_DeflectC)]
        public Parameter DeflectCMin
        {
            get => _deflectCMin;
            set => SetProperty(ref _deflectCMin, value);
        }

        private Parameter _deflectCFactor;

        /// <summary>
        /// 挠度-设定因子
        /// </summary>
        [AffectParameter(false, true, ParameterCommand.EB_DeflectC)]
        public Parameter DeflectCFactor
        {
            get => _deflectCFactor;
            set => SetProperty(ref _deflectCFactor, value);
        }

        private Parameter _underBeamHeight;

        /// <summary>
        /// 挠度-下梁高
        /// </summary>
        [AffectParameter(false, true, ParameterCommand.EB_DeflectC)]
        public Parameter UnderBeamHeight
        {
            get => _underBeamHeight;
            set => SetProperty(ref _underBeamHeight, value);
        }

        private Parameter _upperBeamHeight;

        /// <summary>
        /// 挠度-上梁高
        /// </summary>
        [AffectParameter(false, true, ParameterCommand.EB_DeflectC)]
        public Parameter UpperBeamHeight
        {
            get => _upperBeamHeight;
            set => SetProperty(ref _upperBeamHeight, value);
        }

        private Parameter _underBeamThickness;

        /// <summary>
        /// 挠度-下梁厚度
        /// </summary>
        [AffectParameter(false, true, ParameterCommand.EB_DeflectC)]
        public Parameter UnderBeamThickness
        {
            get => _underBeamThickness;
            set => SetProperty(ref _underBeamThickness, value);
        }

        private Parameter _machineEModulus;

        /// <summary>
        /// 设备-弹性模量
        /// </summary>
        [AffectParameter(false, true, ParameterCommand.EB_DeflectC)]
        public Parameter MachineEModulus
        {
            get => _machineEModulus;
            set => SetProperty(ref _machineEModulus, value);
        }

        private Parameter _machineTonnage;
        /// <summary>
        /// 设备吨数
        /// </summary>
        [AffectParameter(false, true, ParameterCommand.EB_DeflectC)]
        public Parameter MachineTonnage
        {
            get => _machineTonnage;
            set => SetProperty(ref _machineTonnage, value);
        }

        /// <summary>
        /// MachineWidth, ZEdgeDistanceMin and Z1Z2DistanceMin list EB_DestPosZ1/Z2, the commands of
        /// a step's Z1/Z2TargetPosition; a step's Length lists the same two.
        /// </summary>
        private Parameter _machineWidth;

        /// <summary>
        /// 机床最大宽度
        /// </summary>
        [AffectParameter(false, true, new ParameterCommand[] { ParameterCommand.EB_DestPosZ1, ParameterCommand.EB_DestPosZ2 })]
        public Parameter MachineWidth
        {
            get => _machineWidth;
            set => SetProperty(ref _machineWidth, value);
        }

        private Parameter _zEdgeDistanceMin;
        /// <summary>
        /// zEdgeDistanceMin
        /// </summary>
        [AffectParameter(false, true, new ParameterCommand[] { ParameterCommand.EB_DestPosZ1, ParameterCommand.EB_DestPosZ2 })]
        public Parameter ZEdgeDistanceMin
        {
            get => _zEdgeDistanceMin;
            set => SetProperty(ref _zEdgeDistanceMin, value);
        }

        private Parameter _z1Z2DistanceMin;

        /// <summary>
        /// 左右距离最小值
        /// </summary>
        [AffectParameter(false, true, new ParameterCommand[] { ParameterCommand.EB_DestPosZ1, ParameterCommand.EB_DestPosZ2 })]
        public Parameter Z1Z2DistanceMin
        {
            get => _z1Z2DistanceMin;
            set => SetProperty(ref _z1Z2DistanceMin, value);
        }

        /// <summary>
        /// DecompositionMin and DecompositionMax list EB_Decompression, the command of a step's
        /// UnloadDistance; no ordering between the two is enforced.
        /// </summary>
        private Parameter _decompositionMin;
        /// <summary>
        /// 卸荷间距最小值
        /// </summary>
        [AffectParameter(false, true, ParameterCommand.EB_Decompression)]
        public Parameter DecompositionMin
        {
            get => _decompositionMin;
            set => SetProperty(ref _decompositionMin, value);
        }

        private Parameter _decompositionMax;
        /// <summary>
        /// 卸荷间距最大值
        /// </summary>
        [AffectParameter(false, true, ParameterCommand.EB_Decompression)]
        public Parameter DecompositionMax
        {
            get => _decompositionMax;
            set => SetProperty(ref _decompositionMax, value);
        }

        /// <summary>
        /// Holds a single EsayBendingStep reference. Because it is a public read-write property it
        /// is serialized, and so deep-copied, by Clone.
        /// </summary>
        private EsayBendingStep _selectedStep;

        /// <summary>
        /// 选中的步距
        /// </summary>
        public EsayBendingStep SelectedStep
        {
            get => _selectedStep;
            set => SetProperty(ref _selectedStep, value);
        }


        /// <summary>
        /// Name has no storage of its own; it reads and writes ID. For example, ID 42 gives "42",
        /// and setting "7" makes ID 7 and raises ID's PropertyChanged.
        /// </summary>
        public string Name
        {
            get
            {
                return ID.ToString();
            }
            set
            {
                // int.Parse throws on null, on non-numeric text such as "A1", or on values outside
                // the int range, so callers must pass digits only.
                ID = int.Parse(value);
            }
        }

        /// <summary>
        /// The caller gets an object and must cast it back to EsayBending.
        /// </summary>
        public object Clone()
        {
            // Serializes the public readable properties, so every Parameter, the Material and
            // SelectedStep are written out as values rather than kept as references.
            var info = JsonConvert.SerializeObject(this);
            // Deserializing builds new instances of every nested object, so the copy shares no
            // Parameter with the source. Name is written too and goes back through int.Parse, so
            // it has to hold an integer string for the round-trip to succeed.
            var easy = JsonConvert.DeserializeObject<EsayBending>(info);
            return easy;
        }

        /// <summary>
        /// A null argument makes t?.ID null, and null never equals an int, so Equal(null) returns
        /// false; otherwise only the two IDs are compared, so IDs 5 and 5 are equal even if
        /// Thickness differs.
        /// </summary>
        public bool Equal(EsayBending t)
        {
            return t?.ID == ID;
        }
    }
}
