/*
 * Carries a flag, true by default, and a settable delegate that judges two Parameter values equal
 * when they differ by less than 0.01.
 */
using System;

namespace Ixdelia.E300T.Infrastructure.Attributes
{
    /// <summary>
    /// 表示上下两个值比较如果相同则不需要再次下发。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NeedCompareAttribute : Attribute
    {
        public NeedCompareAttribute(bool needCompare = true)
        {
            NeedCompare = needCompare;
        }
        public Func<object, object, Boolean> CompareMethod { get; set; } = (obj1, obj2) =>
        {
            try
            {
                var _value1 = decimal.Parse((obj1 as Infrastructure.Models.Parameter)?.Value?.ToString());
                var _value2 = decimal.Parse((obj2 as Infrastructure.Models.Parameter)?.Value?.ToString());
                decimal difference = Math.Abs(_value2 - _value1);
                // Strict less-than: 1.004 and 1.01 differ by 0.006 and match, while 1.00 and 1.01
                // differ by exactly 0.01 and do not.
                var isEqual= difference < 0.01m;
                return isEqual;
            }
            catch
            {
                // A non-Parameter argument, a null Value or text that fails to parse as decimal
                // ends up here and compares unequal.
                return false;
            }


        };

        public bool NeedCompare { get; }
    }
}
