/*
 * A Prism BindableBase model for one segment with a length, a SegmentType and a count. Each setter
 * goes through SetProperty, which raises PropertyChanged only when the stored value actually
 * changes.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    using Prism.Mvvm;
    using System;

    public class MoudleSegment : BindableBase
    {
        private double _Length;

        public double Length
        {
            get { return _Length; }
            set { this.SetProperty(ref this._Length, value); }
        }

        private SegmentType _Type;

        public SegmentType Type
        {
            get { return _Type; }
            set { this.SetProperty(ref this._Type, value); }
        }

        private int _Count;

        public int Count
        {
            get { return _Count; }
            set { this.SetProperty(ref this._Count, value); }
        }
        /// <summary>
        /// Leaves Length and Count at 0 and Type at the enum's default value.
        /// </summary>
        public MoudleSegment()
        {

        }
        /// <summary>
        /// Assigns through the properties, so the same change notification applies as for later
        /// edits.
        /// </summary>
        public MoudleSegment(double l,SegmentType t,int c)
        {
            Length = l;
            Type = t;
            Count = c;
        }

    }
}
