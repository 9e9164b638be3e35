/*
 * Holds one tool's type, name, size and position as bindable properties, with End derived from
 * Location and Length. The copy constructor writes the fields directly, so it raises no change
 * notifications, and it gives the copy its own segment list. IsWithin compares tools by name, type
 * and span.
 */
using Ixdelia.E300T.UI.Components;
using Prism.Mvvm;

namespace Ixdelia.E300T.UI.Models
{
    /// <summary>
    /// Bindable tool with a start Location and a Length along the bed. ToolSegmentAarray holds the
    /// lengths of the pieces the tool is made of.
    /// </summary>
    public class ToolModel : BindableBase
    {
        private ToolType _type;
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

        private double _length;
        public double Length
        {
            get { return _length; }
            set { SetProperty(ref _length, value); }
        }

        /// <summary>
        /// End is computed from Location and Length but raises no PropertyChanged of its own, so a
        /// binding to End does not refresh when either of them changes.
        /// </summary>
        private double _location;
        public double Location
        {
            get { return _location; }
            set { SetProperty(ref _location, value); }
        }

        private double _height;
        public double Height
        {
            get { return _height; }
            set { SetProperty(ref _height, value); }
        }

        // End property
        public double End => Location + Length;

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public List<float> ToolSegmentAarray { get; set; } = new();

        // Copy constructor
        public ToolModel(ToolModel other)
        {
            _type = other.Type;
            _toolName = other.ToolName;
            _length = other.Length;
            _location = other.Location;
            _height = other.Height;
            _isSelected = other.IsSelected;
            // A null list stays null. Otherwise the copy gets a new list with the same values, so
            // editing one tool's segments leaves the other tool's segments unchanged.
            ToolSegmentAarray = other.ToolSegmentAarray == null ? null : new(other.ToolSegmentAarray);
        }

        public ToolModel()
        {
        }

        // Method to check if this ToolModel is within another ToolModel
        public bool IsWithin(ToolModel other, double tolerance = 0.0001)
        {
            bool isNameEqual = ToolName == other.ToolName;
            bool isTypeEqual = Type == other.Type;

            // With the default tolerance, a tool at 100–200 inside another at 50–300 has its
            // Location 100 within [50.0001, 299.9999], and its End 200 within the same range.
            bool locationInRange = _location >= other._location + tolerance && _location <= other.End - tolerance;
            bool endInRange = End >= other.Location + tolerance && End <= other.End - tolerance;
            bool locationEqual = Math.Abs(_location - other._location) < tolerance;
            bool endEqual = Math.Abs(End - other.End) < tolerance;

            // Each end may be strictly inside or equal within tolerance, so an identical tool
            // counts as within. A tool at 50–200 inside one at 50–300 passes through locationEqual
            // and endInRange, while 40–200 fails.
            return isNameEqual && isTypeEqual && ((locationInRange && endInRange) || (locationEqual && endInRange) ||
                   (locationInRange && endEqual) || (locationEqual && endEqual));
        }
    }
}
