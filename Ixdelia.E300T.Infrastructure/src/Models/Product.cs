/*
 * Holds one bending program as a bindable model: per-product Parameter values, the step list, the
 * tool configuration and machine data arrays. Most setters go through Prism's SetProperty, so
 * bound views receive PropertyChanged when a value changes. Many properties carry attributes that
 * tie them to ParameterCommand values. The Parameter attribute names the command a property stands
 * for, and AffectParameter lists the commands linked to it. Copies are made by a JSON round trip
 * in Clone. Equality under IEqual compares only the name, which Name and ProgramName read from one
 * shared field.
 */
using Ixdelia.E300T.Infrastructure.Attributes;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.UI.Models;
using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Serialization;

namespace Ixdelia.E300T.Infrastructure.Models
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class Product : BindableBase, IEqual<Product>, ICloneable
    {
        /// <summary>
        ///  折弯参数数据
        /// </summary>
        public BendStruct.BendDataAarray BendDataAarray { get; set; }
        /// <summary>
        /// State is a plain auto-property, so assigning it raises no PropertyChanged and bound
        /// views are not refreshed.
        /// </summary>
        public int State { get; set; }

        private bool _isSelected;
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }

        /// <summary>
        /// Starts as OuterType, so a new product, or a deserialized one whose JSON omits this
        /// value, keeps that label type.
        /// </summary>
        private LabelType _LableType = LabelType.OuterType;
        public LabelType LableType { get => _LableType; set => SetProperty(ref _LableType, value); }


        private ProductType _productType;

        public ProductType ProductType { get => _productType; set => SetProperty(ref _productType, value); }


        /// <summary>
        /// ClampingCor is a plain double auto-property, so changing it raises no notification even
        /// though AffectParameter links it to four position and speed commands.
        /// </summary>
        [AffectParameter(false,true, ParameterCommand.BeamCatchPosition_0, ParameterCommand.DestPosY1_0,
           ParameterCommand.DestPosY2_0,
           ParameterCommand.SpeedChangePoint_0)]
        public double ClampingCor { get; set; }

        private int _id;
        public int ID { get => _id; set => SetProperty(ref _id, value); }


        private Parameter _DefaultAngleCorrect;
        /// <summary>
        /// Marked as the DefaultAngleCorrect command, and linked through AffectParameter to
        /// CorrDistY1, CorrDistY2, DestPosY1_0 and DestPosY2_0.
        /// </summary>
        [Parameter(ParameterCommand.DefaultAngleCorrect, false, false, false, false)]
        [AffectParameter(false,true, ParameterCommand.CorrDistY1, ParameterCommand.CorrDistY2,
           ParameterCommand.DestPosY1_0,
           ParameterCommand.DestPosY2_0)]
        public Parameter DefaultAngleCorrect { get => _DefaultAngleCorrect; set => SetProperty(ref _DefaultAngleCorrect, value); }

        private Parameter _stepNumber;
        /// <summary>
        /// Marked as StepNumMax, the counterpart of CurrentStepNo, which is marked as StepNumAct.
        /// </summary>
        [Parameter(ParameterCommand.StepNumMax, false, false, false, true)]
        public Parameter StepNumber { get => _stepNumber; set => SetProperty(ref _stepNumber, value); }


        private Parameter _thickness;
        /// <summary>
        /// Thickness links to ten commands, the longest AffectParameter list in the class, spanning
        /// beam catch, correction, destination, speed change, force, deflection and decompression.
        /// </summary>
        [Parameter(ParameterCommand.Thickness, false, true, false, false)]
        [AffectParameter(false,true, ParameterCommand.BeamCatchPosition_0, ParameterCommand.CorrDistY1,
           ParameterCommand.CorrDistY2,
           ParameterCommand.DestPosY1_0,
           ParameterCommand.DestPosY2_0,
           ParameterCommand.SpeedChangePoint_0, ParameterCommand.PressingForce_0,
           ParameterCommand.DeflectC_0, ParameterCommand.Decompression_0,ParameterCommand.CorrDistA)]
        public Parameter Thickness { get => _thickness; set => SetProperty(ref _thickness, value); }

        /// <summary>
        /// Initialized to an empty collection, so Steps is non-null on a new product. Replacing the
        /// collection notifies, while adding or removing steps raises only the collection's own
        /// events.
        /// </summary>
        private ObservableCollection<Step> _steps = new ObservableCollection<Step>();
        public ObservableCollection<Step> Steps { get => _steps; set => SetProperty(ref _steps, value); }


        /// <summary>
        /// Backs PlanCount, which is marked as PiecesPreset and links to PiecesCurrent, the command
        /// that ActualCount is marked with.
        /// </summary>
        private Parameter _planCount;

        /// <summary>
        ///预设折弯计数
        /// </summary>
        [AffectParameter(false,true, ParameterCommand.PiecesCurrent)]
        [Parameter(ParameterCommand.PiecesPreset, false, false, false, true)]
        public Parameter PlanCount { get => _planCount; set => SetProperty(ref _planCount, value); }


        private Material _material;
        /// <summary>
        /// Material links to seven commands: the same Y correction and destination set as
        /// DefaultAngleCorrect, plus PressingForce_0, DeflectC_0 and Decompression_0.
        /// </summary>
        [AffectParameter(false,true, ParameterCommand.CorrDistY1, ParameterCommand.CorrDistY2,
            ParameterCommand.DestPosY1_0,
            ParameterCommand.DestPosY2_0, ParameterCommand.PressingForce_0,
            ParameterCommand.DeflectC_0, ParameterCommand.Decompression_0)]
        public Material Material { get => _material; set => SetProperty(ref _material, value); }


        private Parameter _actualCount;
        /// <summary>
        /// Marked as PiecesCurrent, the command that both PlanCount and CntMode list in their
        /// AffectParameter attributes.
        /// </summary>
        [Parameter(ParameterCommand.PiecesCurrent, false, false, false, true)]
        public Parameter ActualCount { get => _actualCount; set => SetProperty(ref _actualCount, value); }


        /// <summary>
        /// BottomingForceFactor and ForceCorrect link to the same pair of commands, PressingForce_0
        /// and Decompression_0.
        /// </summary>
        private Parameter _BottomingForceFactor;
        /// <summary>
        /// 到底加力修正
        /// </summary>
        [AffectParameter(false,true, ParameterCommand.PressingForce_0, ParameterCommand.Decompression_0)]
        public Parameter BottomingForceFactor { get => _BottomingForceFactor; set => SetProperty(ref _BottomingForceFactor, value); }


        /// <summary>
        /// Links to the same four commands as ClampingCor, but through a notifying Parameter
        /// property.
        /// </summary>
        private Parameter _distanceBetweenMoudle;
        /// <summary>
        /// 两滑块安装尺寸
        /// </summary>
        [AffectParameter(false,true, ParameterCommand.BeamCatchPosition_0,
            ParameterCommand.DestPosY1_0,
            ParameterCommand.DestPosY2_0, ParameterCommand.SpeedChangePoint_0)]
        public Parameter DistanceBetweenMoudle { get => _distanceBetweenMoudle; set => SetProperty(ref _distanceBetweenMoudle, value); }



        private Parameter _ForceCorrect;
        [AffectParameter(false,true, ParameterCommand.PressingForce_0, ParameterCommand.Decompression_0)]
        public Parameter ForceCorrect { get => _ForceCorrect; set => SetProperty(ref _ForceCorrect, value); }


        /// <summary>
        /// Eight members from here through MachineTonnage each link only to DeflectC_0: the three
        /// DeflectC values, the two beam heights, UnderBeamThickness, MachineEModulus and
        /// MachineTonnage.
        /// </summary>
        private Parameter _deflectCMax;
        [AffectParameter(false,true, ParameterCommand.DeflectC_0)]
        public Parameter DeflectCMax { get => _deflectCMax; set => SetProperty(ref _deflectCMax, value); }



        private Parameter _deflectCMin;
        [AffectParameter(false,true, ParameterCommand.DeflectC_0)]
        public Parameter DeflectCMin { get => _deflectCMin; set => SetProperty(ref _deflectCMin, value); }

        private Parameter _deflectCFactor;
        [AffectParameter(false,true, ParameterCommand.DeflectC_0)]
        public Parameter DeflectCFactor { get => _deflectCFactor; set => SetProperty(ref _deflectCFactor, value); }



        private Parameter _underBeamHeight;
        [AffectParameter(false,true, ParameterCommand.DeflectC_0)]
        public Parameter UnderBeamHeight { get => _underBeamHeight; set => SetProperty(ref _underBeamHeight, value); }


        private Parameter _upperBeamHeight;
        [AffectParameter(false,true, ParameterCommand.DeflectC_0)]
        public Parameter UpperBeamHeight { get => _upperBeamHeight; set => SetProperty(ref _upperBeamHeight, value); }



        private Parameter _underBeamThickness;
        [AffectParameter(false,true, ParameterCommand.DeflectC_0)]
        public Parameter UnderBeamThickness { get => _underBeamThickness; set => SetProperty(ref _underBeamThickness, value); }


        private Parameter _machineEModulus;
        [AffectParameter(false,true, ParameterCommand.DeflectC_0)]
        public Parameter MachineEModulus { get => _machineEModulus; set => SetProperty(ref _machineEModulus, value); }


        private Parameter _machineTonnage;
        [AffectParameter(false,true, ParameterCommand.DeflectC_0)]
        public Parameter MachineTonnage { get => _machineTonnage; set => SetProperty(ref _machineTonnage, value); }


        /// <summary>
        /// MachineWidth, ZEdgeDistanceMin and Z1Z2DistanceMin are the only members linked to
        /// DestPosZ1_0 and DestPosZ2_0.
        /// </summary>
        private Parameter _machineWidth;
        [AffectParameter(false,true, ParameterCommand.DestPosZ1_0, ParameterCommand.DestPosZ2_0)]
        public Parameter MachineWidth { get => _machineWidth; set => SetProperty(ref _machineWidth, value); }

        private Parameter _zEdgeDistanceMin;
        [AffectParameter(false,true, ParameterCommand.DestPosZ1_0, ParameterCommand.DestPosZ2_0)]
        public Parameter ZEdgeDistanceMin { get => _zEdgeDistanceMin; set => SetProperty(ref _zEdgeDistanceMin, value); }



        private Parameter _z1Z2DistanceMin;
        [AffectParameter(false,true, ParameterCommand.DestPosZ1_0, ParameterCommand.DestPosZ2_0)]
        public Parameter Z1Z2DistanceMin { get => _z1Z2DistanceMin; set => SetProperty(ref _z1Z2DistanceMin, value); }



        /// <summary>
        /// DecompositionMin and DecompositionMax each link only to Decompression_0.
        /// </summary>
        private Parameter _decompositionMin;
        [AffectParameter(false,true, ParameterCommand.Decompression_0)]
        public Parameter DecompositionMin { get => _decompositionMin; set => SetProperty(ref _decompositionMin, value); }


        private Parameter _decompositionMax;
        [AffectParameter(false,true, ParameterCommand.Decompression_0)]
        public Parameter DecompositionMax { get => _decompositionMax; set => SetProperty(ref _decompositionMax, value); }


        /// <summary>
        /// FingerHeight, FingerLength and StopHeight carry no attributes, so they are tied to no
        /// ParameterCommand.
        /// </summary>
        private Parameter _fingerHeight;
        public Parameter FingerHeight { get => _fingerHeight; set => SetProperty(ref _fingerHeight, value); }


        private Parameter _fingerLength;
        public Parameter FingerLength { get => _fingerLength; set => SetProperty(ref _fingerLength, value); }


        private Parameter _stopHeight;
        public Parameter StopHeight { get => _stopHeight; set => SetProperty(ref _stopHeight, value); }

        /// <summary>
        /// CntMode has no Parameter attribute of its own but links to PiecesCurrent, like
        /// PlanCount.
        /// </summary>
        private Parameter _cntMode;
        [AffectParameter(false,true, ParameterCommand.PiecesCurrent)]
        public Parameter CntMode { get => _cntMode; set => SetProperty(ref _cntMode, value); }

        private Parameter _currentStepNo;
        [Parameter(ParameterCommand.StepNumAct, false, false, false, true)]
        public Parameter CurrentStepNo { get => _currentStepNo; set => SetProperty(ref _currentStepNo, value); }

        /// <summary>
        /// Marked as the RepeatCount command.
        /// </summary>
        private Parameter _currentStepRepeatCount;
        [Parameter(ParameterCommand.RepeatCount, false, false, false, true)]
        public Parameter CurrentStepRepeatCount { get => _currentStepRepeatCount; set => SetProperty(ref _currentStepRepeatCount, value); }

        /// <summary>
        /// Unlike most properties here, the setter writes the field directly, so changing
        /// MachineStiffness raises no PropertyChanged.
        /// </summary>
        private Parameter _machineStiffness;
        [AffectParameter(false,true, ParameterCommand.CorrDistY1, ParameterCommand.CorrDistY2,
          ParameterCommand.DestPosY1_0,
          ParameterCommand.DestPosY2_0)]
        public Parameter MachineStiffness { get => _machineStiffness; set => _machineStiffness = value; }


        /// <summary>
        /// The setter also bypasses SetProperty, matching MachineStiffness, and links to the same
        /// four commands.
        /// </summary>
        private Parameter _machineStructuralStrength;
        [AffectParameter(false,true, ParameterCommand.CorrDistY1, ParameterCommand.CorrDistY2,
           ParameterCommand.DestPosY1_0,
           ParameterCommand.DestPosY2_0)]
        public Parameter MachineStructuralStrength { get => _machineStructuralStrength; set => _machineStructuralStrength = value; }



        private DateTime _dateTimeCreated;
        public DateTime DateTimeCreated { get => _dateTimeCreated; set => SetProperty(ref _dateTimeCreated, value); }

        private Step _selectedStep;
        /// <summary>
        /// SelectedStep is a separate reference from Steps; assigning it does not check that the
        /// step belongs to the collection.
        /// </summary>
        public Step SelectedStep { get => _selectedStep; set => SetProperty(ref _selectedStep, value); }

        /// <summary>
        /// Name reads and writes _ProgramName, the field behind ProgramName. Setting Name skips
        /// SetProperty, so bindings on ProgramName are not told of the change. Equal compares
        /// through this property.
        /// </summary>
        public string Name { get => _ProgramName; set => _ProgramName = value; }

        private string _ProgramName;
        public string ProgramName { get => _ProgramName; set => SetProperty(ref _ProgramName, value); }


        /// <summary>
        /// Starts as an empty string, so ImagePath is non-null on a new product unless null is
        /// assigned.
        /// </summary>
        private string _imagePath = "";
        public string ImagePath
        {
            get => _imagePath;
            set => SetProperty(ref _imagePath, value);
        }


        /// <summary>
        /// A new product starts in the Init edit period.
        /// </summary>
        private EditPeriod _ProductEditPeriod = EditPeriod.Init;
        public EditPeriod ProductEditPeriod { get => _ProductEditPeriod; set => SetProperty(ref _ProductEditPeriod, value); }


        /// <summary>
        /// These struct arrays are plain auto-properties that stay null until assigned and raise no
        /// notification.
        /// </summary>
        public Program3DStruct.BendSquenceRecordDataArray BendSquenceRecordAarray { get; set; }
        public Program3DStruct.ToolStation[] ToolStationAarray { get; set; }


        /// <summary>
        /// IsToolRefreshed is a public field rather than a property, so it never notifies.
        /// Newtonsoft serializes public fields by default, so Clone copies it.
        /// </summary>
        public bool IsToolRefreshed = false;
        /// <summary>
        /// Initialized empty, so ToolConfiguration is non-null on a new product.
        /// </summary>
        private ObservableCollection<ToolModel> _toolConfiguration = new ObservableCollection<ToolModel>();
        public ObservableCollection<ToolModel> ToolConfiguration
        {
            get => _toolConfiguration; set => SetProperty(ref _toolConfiguration, value);
        }

        public Program3DStruct.StepInfo[] StepInfoAarray { get; set; }

        /// <summary>
        /// Leaves every Parameter member null. As the only constructor, it is the one Clone's
        /// deserialization uses before it sets the properties.
        /// </summary>
        public Product()
        {

        }


        /// <summary>
        /// Copies deeply by serializing this product to JSON and reading it back, so the copy
        /// shares no Steps, ToolConfiguration or Parameter instances with the source. Reference
        /// preservation is not enabled, so the copy's SelectedStep is a separate object, not one of
        /// the copy's Steps.
        /// </summary>
        public object Clone()
        {
            var settings = new JsonSerializerSettings();
            // TypeNameHandling.All writes a $type entry for every object, so members come back as
            // their concrete types. Deserialization must use the same settings to read those
            // entries.
            settings.TypeNameHandling = TypeNameHandling.All;
            var json = JsonConvert.SerializeObject(this,settings);
            return JsonConvert.DeserializeObject<Product>(json,settings);
        }

        public bool Equal(Product t)
        {
            // Compares names only. If t is null, t?.Name is null, so the result is true only when
            // this product's Name is also null.
            return t?.Name == Name;
        }
    }
}
