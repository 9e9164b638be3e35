/*
 * Holds one tool's type, name, placement and shape as a bindable model that raises change
 * notifications through SetProperty. Changes to Length or Location also call optional callbacks
 * with the new and previous values, so listeners can react to moves and resizes. End is derived as
 * Location plus Length. IsWithin and IsContainer compare the spans of tools that share name and
 * type. The callbacks are left out of JSON and out of copies.
 */
using Ixdelia.BendMaster.UI.Components;
using Newtonsoft.Json;
using Prism.Mvvm;
using System;

namespace Ixdelia.BendMaster.UI.Models
{
    public class ToolModel : BindableBase
    {
        private ToolType _type;
        /// <summary>
        /// Serializes Type as its enum name rather than its number.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ToolType Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }

        private string _toolName = string.Empty;
        public string ToolName
        {
            get { return _toolName; }
            set { SetProperty(ref _toolName, value); }
        }

        private double oldLength;
        private double _length;
        public double Length
        {
            get { return _length; }
            set
            {
                // oldLength is updated only on a real change, so the callback receives the
                // previous value. Setting 100 then 120 invokes ToolLengthChanged(120, 100), while
                // setting 120 again invokes nothing.
                if (_length != value)
                {
                    oldLength = _length;
                }
                if (SetProperty(ref _length, value))
                {
                    ToolLengthChanged?.Invoke(value, oldLength);
                }
            }
        }

        private double oldLocation;
        private double _location;
        public double Location
        {
            get { return _location; }
            set
            {
                // Follows the same pattern as Length: moving from 50 to 80 invokes
                // ToolLocationChanged(80, 50).
                if (_location != value)
                {
                    oldLocation = _location;
                }
                if (SetProperty(ref _location, value))
                {
                    ToolLocationChanged?.Invoke(value, oldLocation);
                }
                
            }
        }

        private double _height;
        public double Height
        {
            get { return _height; }
            set { SetProperty(ref _height, value); }
        }

        private double _angle;
        public double Angle
        {
            get { return _angle; }
            set { SetProperty(ref _angle, value); }
        }

        private double _radius;
        public double Radius
        {
            get { return _radius; }
            set { SetProperty(ref _radius, value); }
        }

        private double _vOpening;
        public double VOpening
        {
            get { return _vOpening; }
            set { SetProperty(ref _vOpening, value); }
        }

        // End property
        public double End => Location + Length;

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        private bool _isOnMachine;
        public bool IsOnMachine
        {
            get { return _isOnMachine; }
            set { SetProperty(ref _isOnMachine, value); }
        }

        // Copy constructor
        public ToolModel(ToolModel other)
        {
            // Fields are assigned directly, so no change notifications or callbacks fire; the
            // callbacks and the previous-value fields are not copied.
            _type = other.Type;
            _toolName = other.ToolName;
            _length = other.Length;
            _location = other.Location;
            _height = other.Height;
            _angle = other.Angle;
            _radius = other.Radius;
            _vOpening = other.VOpening;
            _isSelected = other.IsSelected;
            _isOnMachine = other.IsOnMachine;
        }

        public ToolModel()
        {
        }

        // Method to check if this ToolModel is within another ToolModel
        public bool IsWithin(ToolModel other, double tolerance = 0.0001)
        {
            // Requires equal name and type, and then that this span lies inside the other's span.
            // Each end must either sit at least tolerance inside the other's ends or be within
            // tolerance of the matching end. For example, with other at 100..150, a span of
            // 110..130 gives true, while 90..130 gives false because it starts before the other.
            bool isNameEqual = ToolName == other.ToolName;
            bool isTypeEqual = Type == other.Type;

            bool locationInRange = _location >= other._location + tolerance && _location <= other.End - tolerance;
            bool endInRange = End >= other.Location + tolerance && End <= other.End - tolerance;
            bool locationEqual = Math.Abs(_location - other._location) < tolerance;
            bool endEqual = Math.Abs(End - other.End) < tolerance;

            return isNameEqual && isTypeEqual && ((locationInRange && endInRange) || (locationEqual && endInRange) ||
                   (locationInRange && endEqual) || (locationEqual && endEqual));
        }

        // Method to check if this ToolModel contains another ToolModel
        public bool IsContainer(ToolModel other)
        {
            bool isNameEqual = ToolName == other.ToolName;
            bool isTypeEqual = Type == other.Type;

            // Uses exact comparisons with no tolerance. It is true when this span starts at or
            // before the other's start and ends at or after its end, with at least one end
            // strictly beyond; for example, 100..150 contains 120..130.
            bool locationLowerEqual = Location == other.Location && End > other.End;
            bool locationLower = Location < other.Location && End > other.End;
            bool locationEqualEnd = Location < other.Location && End == other.End;
            bool locationAndEndClose = (Location - 0.0001) == other.Location && End == other.End - 0.0001;

            return isNameEqual && isTypeEqual && (locationLowerEqual || locationLower || locationEqualEnd || locationAndEndClose);
        }

        /// <summary>
        /// Kept out of JSON so only the tool's data is saved; the arguments are (new value, old
        /// value).
        /// </summary>
        [JsonIgnore]
        public Action<double, double> ToolLengthChanged { get; set; }

        [JsonIgnore]
        public Action<double, double> ToolLocationChanged { get; set; }
    }
}
