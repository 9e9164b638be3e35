/*
 * Declares the bindable state of UpMoudle and its comparison, update and copy operations. Equal
 * matches objects by their prefixed Name alone, EqualEntity passes both objects to
 * StaticMethods.Methods.Compare, UpdateWith takes over another instance's values, and Clone
 * serializes to JSON text with Newtonsoft.Json and reads it back as a new object. Name and
 * UpMoudleName share one backing field.
 */
using Ixdelia.E300T.Infrastructure.Attributes;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;

namespace Ixdelia.E300T.Infrastructure.Models
{
    public partial class UpMoudle
    {

        private int _ID;

        public int ID
        {
            get { return _ID; }
            set { SetProperty(ref _ID, value); }
        }

        private Parameter _height;

        /// <summary>
        /// Height is the only property in this part marked with NeedCompare.
        /// </summary>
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
        private string _UpMoudleName = "";

        /// <summary>
        /// The getter puts "pun." in front of the stored text; the setter strips every "pun." in
        /// the value, not only a leading one, bypasses SetProperty so no change is announced, and
        /// throws on null. Setting "pun.A1" or "A1" both store "A1", which reads back as "pun.A1".
        /// </summary>
        public string Name
        {
            get { return "pun."+_UpMoudleName; }
            set { _UpMoudleName = value.Replace("pun.",""); }
        }

        /// <summary>
        /// Writes the same field as Name, but through SetProperty, so only UpMoudleName is
        /// announced.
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
            set {
                // Ra and Angle are zeroed before SetProperty's equality check, so this runs even
                // when the type is unchanged, and both Parameters must be non-null.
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
        /// A null argument yields null on the left, while Name is never null because its getter
        /// always concatenates, so the result is false.
        /// </summary>
        public bool Equal(UpMoudle t)
        {
            return t?.Name == Name;
        }

        /// <summary>
        /// The Parameter objects and the segment collection are shared by reference rather than
        /// copied, so later edits to either punch show in both. ID, ShapeType and
        /// DateTimeCreated are not copied.
        /// </summary>
        public void UpdateWith(UpMoudle t)
        {
            // Name's setter has already written the shared field, so the next line normally finds
            // no change and raises nothing for UpMoudleName.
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

        public object Clone()
        {
            // Newtonsoft.Json builds the result through the parameterless constructor, which
            // resolves ParameterManager, before filling it from the text, so cloning also needs
            // the container ready.
            var objStr = JsonConvert.SerializeObject(this);
            return JsonConvert.DeserializeObject<UpMoudle>(objStr);
        }

        /// <summary>
        /// 判断内容是否相等
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public bool EqualEntity(UpMoudle t)
        {
            return StaticMethods.Methods.Compare(this, t);
        }
    }
}
