/*
 * Bindable model of a lower bending die: its ID, name, shape, image text, segment list and a set
 * of Parameter-valued dimensions. The constructor creates every dimension object, so UpdateWith
 * can write their values in place and existing bindings to those objects keep working. Identity
 * comes in two strengths: Equal compares only the prefixed name, while EqualEntity hands both dies
 * to Methods.Compare. Clone copies through a JSON round trip.
 */
using Ixdelia.BendMaster.Infrastructure.Attributes;
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.StaticMethods;
using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    /// <summary>
    /// 下模具类
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class DownMoudle : BindableBase, IEqual<DownMoudle>, ICloneable, IEqualEntity<DownMoudle>
    {
        private int _ID;
        private string _DownMoudleName = "";
        private Parameter _vLength;
        private Parameter _height;
        private Parameter _Width;
        private Parameter _ra;
        private Parameter _angle;
        private Parameter _sLength;
        private Parameter _shiftPoint;
        private DateTime _DateTimeCreated;
        /// <summary>
        /// Set only through ShapeType; nothing in this class derives it from the dimensions.
        /// </summary>
        private DieType _ShapeType;
        private string _ImageStr = string.Empty;
        private ObservableCollection<MoudleSegment> _MoudleSegments;

        /// <summary>
        /// id
        /// </summary>
        public int ID
        {
            get => _ID;
            set
            {
                SetProperty(ref _ID, value);
            }
        }

        /// <summary>
        /// Plain auto-property, so assigning it raises no change notification, unlike the other
        /// members.
        /// </summary>
        public DownMoudleType Type { get; set; }

        /// <summary>
        /// V开口长度
        /// </summary>
        [NeedCompare(true)]
        public Parameter VLength
        {
            get => _vLength;
            set { SetProperty(ref _vLength, value); }
        }

        /// <summary>
        /// V开口高度
        /// </summary>
        [NeedCompare(true)]
        public Parameter Height
        {
            get => _height;
            set { SetProperty(ref _height, value); }
        }

        public Parameter Width
        {
            get => _Width;
            set { SetProperty(ref _Width, value); }
        }

        /// <summary>
        /// 内圆角半径
        /// </summary>
        [NeedCompare(true)]
        public Parameter Ra
        {
            get => _ra;
            set { SetProperty(ref _ra, value); }
        }

        /// <summary>
        /// 角度
        /// </summary>
        [NeedCompare(true)]
        public Parameter Angle
        {
            get => _angle;
            set { SetProperty(ref _angle, value); }
        }

        /// <summary>
        /// 短侧长度
        /// </summary>
        [NeedCompare(true)]
        public Parameter SLength
        {
            get => _sLength;
            set { SetProperty(ref _sLength, value); }
        }

        /// <summary>
        /// 偏移点
        /// </summary>
        [NeedCompare(true)]
        public Parameter ShiftPoint
        {
            get => _shiftPoint;
            set { SetProperty(ref _shiftPoint, value); }
        }

        public DateTime DateTimeCreated
        {
            get => _DateTimeCreated;
            set
            {
                SetProperty(ref _DateTimeCreated, value);
            }
        }

        //model需求添加前缀die.
        public string Name
        {
            // The prefix is added on every read, so a DownMoudleName of "V12" reads back as
            // "die.V12".
            get => "die." + _DownMoudleName;
            set
            {
                // Replace removes every "die." in the text, not only a leading one, so "die.V12"
                // is stored as "V12". A null value throws here.
                _DownMoudleName = value.Replace("die.", "");
            }
        }
        public string DownMoudleName
        {
            get => _DownMoudleName;
            set { SetProperty(ref _DownMoudleName, value); }
        }

        public DieType ShapeType
        {
            get => _ShapeType;
            set { SetProperty(ref _ShapeType, value); }
        }

        public string ImageStr
        {
            get => _ImageStr;
            set { SetProperty(ref _ImageStr, value); }
        }

        public ObservableCollection<MoudleSegment> MoudleSegments
        {
            get => _MoudleSegments;
            set { SetProperty(ref _MoudleSegments, value); }
        }



        /// <summary>
        /// Because Name is derived from DownMoudleName, two dies with the same DownMoudleName are
        /// equal however their dimensions differ.
        /// </summary>
        public bool Equal(DownMoudle t)
        {
            return t?.Name == this.Name;
        }


        /// <summary>
        /// The JSON copy carries both Name and DownMoudleName, and both end up writing the same
        /// field with the same text. A null result from deserialization is turned into an
        /// exception, so callers never receive null.
        /// </summary>
        public object Clone()
        {
            var clone = JsonConvert.DeserializeObject<DownMoudle>(JsonConvert.SerializeObject(this));
            if (clone == null)
            {
                throw new InvalidOperationException("克隆失败：反序列化结果为 null");
            }
            return clone;
        }

        /// <summary>
        /// Unlike Equal, this goes beyond the name; the verdict comes entirely from
        /// Methods.Compare.
        /// </summary>
        public bool EqualEntity(DownMoudle t)
        {
            return Methods.Compare(this, t);
        }

        /// <summary>
        /// Creating the seven Parameter objects up front means the dimension properties are
        /// non-null on a new die, which UpdateWith relies on when it assigns .Value.
        /// </summary>
        public DownMoudle()
        {
            _height = new Parameter();
            _vLength = new Parameter();
            _angle = new Parameter();
            _ra = new Parameter();
            _shiftPoint = new Parameter();
            _sLength = new Parameter();
            _Width = new Parameter();
        }

        /// <summary>
        /// Copies values into this die's existing Parameter objects instead of replacing them. A
        /// missing Parameter on the source gives 0. A null Value also converts to 0, and a numeric
        /// string such as "12.5" is parsed with the current culture. Text that is not a number
        /// throws.
        /// </summary>
        public void UpdateWith(DownMoudle TempDie)
        {
            ImageStr = TempDie.ImageStr;
            // Name and DownMoudleName write the same field; only the DownMoudleName assignment raises
            // notification.
            DownMoudleName = TempDie.DownMoudleName;
            Name = TempDie.Name;
            VLength.Value=TempDie.VLength is not null ? Convert.ToDouble(TempDie.VLength.Value) : 0;
            Height.Value = TempDie.Height is not null ? Convert.ToDouble(TempDie.Height.Value) : 0;
            Ra.Value = TempDie.Ra is not null ? Convert.ToDouble(TempDie.Ra.Value) : 0;
            Angle.Value = TempDie.Angle is not null ? Convert.ToDouble(TempDie.Angle.Value) : 0;
            SLength.Value=TempDie.SLength is not null ? Convert.ToDouble(TempDie.SLength.Value) : 0;
            ShiftPoint.Value = TempDie.ShiftPoint is not null ? Convert.ToDouble(TempDie.ShiftPoint.Value) : 0;
            // This assigns the source's collection instance, so both dies share one segment list
            // afterwards.
            MoudleSegments = TempDie.MoudleSegments;
        }
    }
}
