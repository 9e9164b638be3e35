/*
 * Describes one bending die as a bindable entity whose dimensions are Parameter objects cloned
 * from templates held by the ParameterManager resolved from the Prism container. A die is built
 * either from those templates alone or from a native BasicInfo record, copied with a JSON round
 * trip, overwritten from another die with UpdateWith, and turned into a MouldDS whose filled
 * fields depend on ShapeType. Name is not stored separately: it is DownMoudleName with a die.
 * prefix, and Equal rests on it.
 */
using Ixdelia.E300T.Infrastructure.Attributes;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.Infrastructure.StaticMethods;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Prism.Ioc;
using Prism.Mvvm;

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

using static Ixdelia.E300T.Infrastructure.Models.BendStruct;
using static Ixdelia.E300T.Infrastructure.ResBendFac.ResParameter;

namespace Ixdelia.E300T.Infrastructure.Models
{
    /// <summary>
    /// 下模
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class DownMoudle : BindableBase, IEqual<DownMoudle>, ICloneable, IEqualEntity<DownMoudle>
    {
        private int _ID;

        /// <summary>
        /// 下模编号
        /// </summary>
        public int ID
        {
            get { return _ID; }
            set { SetProperty(ref _ID, value); }
        }

        /// <summary>
        /// 下模类型
        /// </summary>
        public DownMoudleType Type { get; set; }

        /// <summary>
        /// 下模宽度
        /// </summary>
        private Parameter _vLength;

        /// <summary>
        /// 下模宽度
        /// </summary>
        [NeedCompare(true)]
        public Parameter VLength
        {
            get { return _vLength; }
            set { SetProperty(ref _vLength, value); }
        }

        /// <summary>
        /// 下模高度
        /// </summary>
        private Parameter _height;

        /// <summary>
        /// 下模高度
        /// </summary>
        [NeedCompare(true)]
        public Parameter Height
        {
            get { return _height; }
            set { SetProperty(ref _height, value); }
        }

        /// <summary>
        /// 下模宽度
        /// </summary>
        private Parameter _Width;

        /// <summary>
        /// 下模宽度
        /// </summary>
        public Parameter Width
        {
            get { return _Width; }
            set { SetProperty(ref _Width, value); }
        }

        /// <summary>
        /// 下模半径
        /// </summary>
        private Parameter _ra;

        /// <summary>
        /// 下模半径
        /// </summary>
        [NeedCompare(true)]
        public Parameter Ra
        {
            get { return _ra; }
            set { SetProperty(ref _ra, value); }
        }

        /// <summary>
        /// 下模角度
        /// </summary>
        private Parameter _angle;

        /// <summary>
        /// 下模角度
        /// </summary>
        [NeedCompare(true)]
        public Parameter Angle
        {
            get { return _angle; }
            set { SetProperty(ref _angle, value); }
        }

        /// <summary>
        /// 保护高度
        /// </summary>
        private Parameter _sLength;

        /// <summary>
        /// 保护高度
        /// </summary>
        [NeedCompare(true)]
        public Parameter SLength
        {
            get { return _sLength; }
            set { SetProperty(ref _sLength, value); }
        }

        /// <summary>
        /// 平移偏差
        /// </summary>
        private Parameter _shiftPoint;

        /// <summary>
        /// 平移偏差
        /// </summary>
        [NeedCompare(true)]
        public Parameter ShiftPoint
        {
            get { return _shiftPoint; }
            set { SetProperty(ref _shiftPoint, value); }
        }

        /// <summary>
        /// 创建日期
        /// </summary>
        private DateTime _DateTimeCreated;

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime DateTimeCreated
        {
            get { return _DateTimeCreated; }
            set { SetProperty(ref _DateTimeCreated, value); }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            // For DownMoudleName V12 the getter returns die.V12, so Name is never null.
            get
            {
                return "die." + _DownMoudleName;
            }
            set
            {
                // Every occurrence of die. is removed, not only a leading one, and the field is
                // written directly without SetProperty, so no change notice is raised for
                // DownMoudleName; value must not be null.
                _DownMoudleName = value.Replace("die.", "");
            }
        }

        /// <summary>
        /// 下模名称
        /// </summary>
        private string _DownMoudleName = "";

        /// <summary>
        /// 下模名称
        /// </summary>
        public string DownMoudleName
        {
            get { return _DownMoudleName; }
            set { SetProperty(ref _DownMoudleName, value); }
        }

        /// <summary>
        /// 形状类型
        /// </summary>
        private DieType _ShapeType;// 不带@的草图类型

        /// <summary>
        /// 形状类型
        /// </summary>
        public DieType ShapeType
        {
            get { return _ShapeType; }
            set { SetProperty(ref _ShapeType, value); }
        }

        /// <summary>
        /// 截图字符串,只有截图，不保存到数据库里
        /// </summary>
        private string _ImageStr = string.Empty;

        /// <summary>
        /// 截图字符串,只有截图，不保存到数据库里
        /// </summary>
        public string ImageStr
        {
            get { return _ImageStr; }
            set { SetProperty(ref _ImageStr, value); }
        }

        /// <summary>
        /// 模具分段,只有位置，不含支撑和松动
        /// </summary>
        private ObservableCollection<MoudleSegment> _MoudleSegments;

        /// <summary>
        /// 模具分段,只有位置，不含支撑和松动
        /// </summary>
        public ObservableCollection<MoudleSegment> MoudleSegments
        {
            get => _MoudleSegments;
            set => SetProperty(ref _MoudleSegments, value);
        }

        /// <summary>
        /// 缺省构造函数
        /// </summary>
        public DownMoudle()
        {
            // ContainerLocator.Container must already be set up; JsonConvert also calls this
            // constructor when Clone deserializes, so cloning needs the container too.
            ParameterManager pm = ContainerLocator.Container.Resolve<ParameterManager>();
            // Each dimension takes the result of Clone rather than the template object GetByKey
            // returns.
            _height = (Parameter)pm.GetByKey(ParameterCommand.sDieHeight).Clone();
            _vLength = (Parameter)pm.GetByKey(ParameterCommand.sDieVOpening).Clone();
            _angle = (Parameter)pm.GetByKey(ParameterCommand.sDieVAngle).Clone();
            _ra = (Parameter)pm.GetByKey(ParameterCommand.sDieRadius).Clone();
            _shiftPoint = (Parameter)pm.GetByKey(ParameterCommand.sDieShiftPoint).Clone();
            _sLength = (Parameter)pm.GetByKey(ParameterCommand.sSafetyArea).Clone();
            _Width = (Parameter)pm.GetByKey(ParameterCommand.DieWidth).Clone();
        }

        /// <summary>
        /// 构造：从华低功能-截图，
        /// </summary>
        /// <param name="bi"></param>
        /// <param name="shiftPoint"></param>
        public DownMoudle(BasicInfo bi, Parameter shiftPoint)
        {
            ImageStr = "";
            // Clears the name before DownMoudleName is set from bi.ID below.
            Name = "";
            DateTimeCreated = DateTime.MinValue;
            ParameterManager pm = ContainerLocator.Container.Resolve<ParameterManager>();
            _height = (Parameter)pm.GetByKey(ParameterCommand.sDieHeight).Clone();
            _vLength = (Parameter)pm.GetByKey(ParameterCommand.sDieVOpening).Clone();
            _angle = (Parameter)pm.GetByKey(ParameterCommand.sDieVAngle).Clone();
            _ra = (Parameter)pm.GetByKey(ParameterCommand.sDieRadius).Clone();
            // A given shiftPoint is stored as passed, not cloned, so the caller and this die hold
            // the same Parameter; null falls back to the cloned template.
            _shiftPoint = (shiftPoint == null) ? (Parameter)pm.GetByKey(ParameterCommand.sDieShiftPoint).Clone() : shiftPoint;
            _sLength = (Parameter)pm.GetByKey(ParameterCommand.sSafetyArea).Clone();
            _Width = (Parameter)pm.GetByKey(ParameterCommand.DieWidth).Clone();
            // DateTime.Parse throws if bi.date is null or not a parseable date.
            DateTimeCreated = DateTime.Parse(bi.date);
            ImageStr = bi.imageStr;
            DownMoudleName = bi.ID;
            DieType sType = DieType.STANDARD_DIE;
            // Only two shapes copy values: a hemming die takes just its height, a standard die
            // takes height, radius, angle and V opening; any other shapeType keeps STANDARD_DIE
            // and the template values. Width is never taken from bi.
            switch (bi.shapeType)
            {
                case (int)MouldType.HEMMING_DIE:
                    sType = DieType.STANDARD_HEM_DIE;
                    Height.Value = bi.height;
                    break;

                case (int)MouldType.STANDARD_DIE:
                    sType = DieType.STANDARD_DIE;
                    Height.Value = bi.height;
                    Ra.Value = bi.radius;
                    Angle.Value = bi.angle;
                    VLength.Value = bi.v_open_width;
                    break;
            }
            // ShapeType is set once after the switch, and ToMouldDS later picks its field set from
            // it.
            ShapeType = sType;
        }

        /// <summary>
        /// 复制属性
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Serializes every public property, including Name and ImageStr; Name and
            // DownMoudleName both write the same backing field on the way back and carry the same
            // name, so it survives the round trip.
            string str = JsonConvert.SerializeObject(this);
            return JsonConvert.DeserializeObject<DownMoudle>(str);
        }

        /// <summary>
        /// 转换为模具数据
        /// </summary>
        /// <returns></returns>
        public MouldDS ToMouldDS()
        {
            MouldDS def = new MouldDS();
            string dieType = "";
            // A standard die fills height, width, radius, angle and V opening; a hem die fills
            // only hem_height and hem_width from Height and Width; any other ShapeType leaves type
            // empty and sets no dimension.
            switch (ShapeType)
            {
                case DieType.STANDARD_DIE:
                    dieType = "STANDARD_DIE";
                    // Convert.ToSingle narrows each value to float.
                    def.height = Convert.ToSingle(Height.Value);
                    def.width = Convert.ToSingle(Width.Value);
                    def.radius = Convert.ToSingle(Ra.Value);
                    def.angle = Convert.ToSingle(Angle.Value);
                    def.v_open_width = Convert.ToSingle(VLength.Value);

                    break;

                case DieType.STANDARD_HEM_DIE:
                    dieType = "STANDARD_HEM_DIE";
                    def.hem_height = Convert.ToSingle(Height.Value);
                    def.hem_width = Convert.ToSingle(Width.Value);
                    break;
            }
            def.type = dieType;
            return def;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="TempDie"></param>
        public void UpdateWith(DownMoudle TempDie)
        {
            // TempDie and this die's own Parameter fields must not be null; only the source
            // parameters get a null check, which turns a missing one into 0.
            ImageStr = TempDie.ImageStr;
            DownMoudleName = TempDie.DownMoudleName;
            // Setting Name after DownMoudleName strips the die. prefix again, so both lines leave
            // the same name.
            Name = TempDie.Name;
            // Values are copied into the existing Parameter objects, so this die keeps its own
            // Parameter instances and only their Value changes.
            VLength.Value = TempDie.VLength == null ? 0 : Convert.ToDouble(TempDie.VLength.Value);
            Height.Value = TempDie.Height == null ? 0 : Convert.ToDouble(TempDie.Height.Value);
            Ra.Value = TempDie.Ra == null ? 0 : Convert.ToDouble(TempDie.Ra.Value);
            Angle.Value = TempDie.Angle == null ? 0 : Convert.ToDouble(TempDie.Angle.Value);
            SLength.Value = TempDie.SLength == null ? 0 : Convert.ToDouble(TempDie.SLength.Value);
            ShiftPoint.Value = TempDie.ShiftPoint == null ? 0 : Convert.ToDouble(TempDie.ShiftPoint.Value);
            // Segments are shared by reference with the source, not copied; Width and ShapeType
            // are not updated.
            MoudleSegments = TempDie.MoudleSegments;
        }

        /// <summary>
        /// 与其他进行比较-根据名称
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public bool Equal(DownMoudle t)
        {
            // Compares the prefixed Name; since Name is never null, a null t always gives false.
            return t?.Name == Name;
        }

        /// <summary>
        /// 与其他实体参数进行比较-是否相等
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public bool EqualEntity(DownMoudle t)
        {
            // Unlike Equal, this looks past the name; the properties marked NeedCompare(true) are
            // VLength, Height, Ra, Angle, SLength and ShiftPoint, while Width, ID, Name and the
            // rest carry no mark.
            return Methods.Compare<DownMoudle>(this, t);
        }
    }

}
