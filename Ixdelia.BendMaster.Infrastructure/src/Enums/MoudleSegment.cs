/*
 * Bindable record for one run of straight segments: a length, a SegmentType and a repeat count.
 * Each setter goes through Prism's SetProperty, so bound views are notified only when a value
 * actually changes.
 */
using Prism.Mvvm;
using System;

namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public class MoudleSegment:BindableBase
    {
        double _Length;
        /// <summary>
        /// 直段长度
        /// </summary>
        public double Length { get => _Length; set=>SetProperty(ref _Length,value); }

        SegmentType _Type;
        /// <summary>
        /// 直段种类
        /// </summary>
        public SegmentType Type { get => _Type; set => SetProperty(ref _Type, value); }

        int _Count;
        /// <summary>
        /// 重复片数
        /// </summary>
        public int Count { get => _Count; set => SetProperty(ref _Count, value); }

        /// <summary>
        /// Leaves Length at 0, Type at its default and Count at 0.
        /// </summary>
        public MoudleSegment()
        {

        }
        public MoudleSegment(double l,SegmentType t,int c)
        {
            Length = l;
            Type = t;
            Count = c;
        }
    }
}
