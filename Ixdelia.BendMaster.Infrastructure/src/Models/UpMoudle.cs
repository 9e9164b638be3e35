/*
 * Holds bindable data for a punch tool: dimensional Parameters, a shape type, an image string and
 * a segment list. Name and UpMoudleName share one backing field, and Name adds or strips a "pun."
 * prefix. Equal matches only on that prefixed name, while EqualEntity delegates to
 * Methods.Compare. UpdateWith copies another instance's fields by reference, and Clone makes an
 * independent copy by round-tripping through Json.NET.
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
    [Obfuscation(Exclude = true, ApplyToMembers = true)]

    public class UpMoudle : BindableBase,  IEqual<UpMoudle>, ICloneable, IEqualEntity<UpMoudle>
    {
        /// <summary>
        /// Shared by Name and UpMoudleName; starting empty means Name reads "pun." on a fresh
        /// instance.
        /// </summary>
        private string _UpMoudleName = "";

        /// <summary>
        /// Each Parameter gets its own instance so ShapeType's setter and callers can set Value
        /// without null checks; MoudleSegments starts null.
        /// </summary>
        public UpMoudle()
        {
            ID = 0;
            Name = "";
            ImageStr = "";
            _height = new Parameter();
            _Width = new Parameter();
            _ra = new Parameter();
            _angle = new Parameter();
            _hemHeight = new Parameter();
            _hemWidth = new Parameter();
        }

        private int _ID;

        public int ID
        {
            get { return _ID; }
            set { SetProperty(ref _ID, value); }
        }

        private Parameter _height;
        [NeedCompare(true)]

        public Parameter Height
        {
            get { return _height; }
            set { SetProperty(ref _height, value); }
        }

        private Parameter _Width;

        public Parameter Width
            {
            get { return _Width; }
            set { SetProperty(ref _Width, value); }
        }

        private Parameter _angle;

        public Parameter Angle
        {
            get { return _angle; }
            set { SetProperty(ref _angle, value); }
        }

        private Parameter _ra;

        public Parameter Ra
        {
            get { return _ra; }
            set { SetProperty(ref _ra, value); }
        }

        private Parameter _hemHeight;

        public Parameter HemHeight
        {
            get { return _hemHeight; }
            set { SetProperty(ref _hemHeight, value); }
        }

        private Parameter _hemWidth;

        public Parameter HemWidth
        {
            get { return _hemWidth; }
            set { SetProperty(ref _hemWidth, value); }
        }

        private DateTime _DateTimeCreated;

        public DateTime DateTimeCreated
        {
            get { return _DateTimeCreated; }
            set { SetProperty(ref _DateTimeCreated, value); }
        }
        /// <summary>
        /// Reads always add the prefix, and writes strip every "pun." occurrence, so "pun.A1" and
        /// "A1" both store "A1" and read back as "pun.A1". The setter bypasses SetProperty, so it
        /// raises no change notification, and a null value throws.
        /// </summary>
        public string Name
        {
            get { return "pun." + _UpMoudleName; }
            set { _UpMoudleName = value.Replace("pun.", ""); }
        }

        /// <summary>
        /// A change here raises a notification only for UpMoudleName, even though Name's value
        /// changes too.
        /// </summary>
        public string UpMoudleName
        {
            get { return _UpMoudleName; }
            set { SetProperty(ref _UpMoudleName, value); }
        }

        private PunchType _ShapeType;

        public PunchType ShapeType
        {
            get { return _ShapeType; }
            set
            {
                // A hem punch zeroes Ra and Angle before the type is stored. This mutates the
                // existing Parameter objects, so any other holder of the same instances sees the
                // change.
                if (value == PunchType.STANDARD_HEM_PUNCH)
                {
                    Ra.Value = 0;
                    Angle.Value = 0;
                }
                SetProperty(ref _ShapeType, value);
            }
        }

        private string _ImageStr = string.Empty;

        public string ImageStr
        {
            get { return _ImageStr; }
            set { SetProperty(ref _ImageStr, value); }
        }

        private ObservableCollection<MoudleSegment> _MoudleSegments;
        public ObservableCollection<MoudleSegment> MoudleSegments
        {
            get { return _MoudleSegments; }
            set { SetProperty(ref _MoudleSegments, value); }
        }

        /// <summary>
        /// A null argument yields a null name, which never equals the prefixed Name, so the result
        /// is false.
        /// </summary>
        public bool Equal(UpMoudle t)
        {
            return t?.Name == this.Name;
        }

        /// <summary>
        /// Parameters and MoudleSegments are assigned by reference, so both objects then share
        /// them; ID, ShapeType and DateTimeCreated are left unchanged. A null argument throws.
        /// </summary>
        public void UpdateWith(UpMoudle t)
        {
            Name = t.Name;
            UpMoudleName = t.UpMoudleName;
            ImageStr = t.ImageStr;
            Height = t.Height;
            Width = t.Width;
            Ra = t.Ra;
            Angle = t.Angle;
            HemHeight = t.HemHeight;
            HemWidth = t.HemWidth;
            MoudleSegments = t.MoudleSegments;
        }
        /// <summary>
        /// 克隆当前冲头模具对象（深拷贝）
        /// </summary>
        /// <returns>返回克隆出来的新对象</returns>

        public object Clone()
        {
            // Only what Json.NET serializes survives the round trip. Name serializes as "pun.X"
            // and its setter strips the prefix on the way back in.
            var json = JsonConvert.SerializeObject(this);
            var cloned = JsonConvert.DeserializeObject<UpMoudle>(json);

            if (cloned == null)
            {
                throw new InvalidOperationException("克隆失败：反序列化结果为 null");
            }

            return cloned;
        }

        /// <summary>
        /// Unlike Equal, which checks only the name, this delegates a field-level comparison to
        /// Methods.Compare.
        /// </summary>
        public bool EqualEntity(UpMoudle t)
        {
            return Methods.Compare(this, t);
        }
    }

}
