/*
 * Value type pairing a DateTime with a double reading; each copy is independent.
 */
using System;

namespace Ixdelia.E300T.Infrastructure.Models
{
    /// <summary>
    /// 带有时间的数据
    /// </summary>
    public struct TimeData
    {
        public DateTime Time { get; set; }

        public double Value { get; set; }



    }
}
