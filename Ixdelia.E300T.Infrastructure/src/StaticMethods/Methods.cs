using Ixdelia.E300T.Infrastructure.Attributes;
using System;
using System.Linq;
using System.Reflection;

namespace Ixdelia.E300T.Infrastructure.StaticMethods
{
    public static class Methods
    {
        /// <summary>
        /// Compares the [NeedCompare] properties of two entities with each attribute's
        /// CompareMethod; any difference, or a null entity, gives false.
        /// </summary>
        public static bool Compare<T>(this T a, T b)
        {
            if (a == null || b == null) return false;
            foreach (var prop in typeof(T).GetProperties())
            {
                var attr = prop.GetCustomAttribute<NeedCompareAttribute>();
                if (attr == null || !attr.NeedCompare) continue;
                if (!attr.CompareMethod(prop.GetValue(a), prop.GetValue(b))) return false;
            }
            return true;
        }

        /// <summary>
        /// A typed value is close to the calculated one when they differ by less than 0.01, the
        /// tolerance NeedCompare uses for parameter values.
        /// </summary>
        public static bool IsClose(object calc, object value)
        {
            try
            {
                return Math.Abs(Convert.ToDecimal(calc) - Convert.ToDecimal(value)) < 0.01m;
            }
            catch
            {
                return false;
            }
        }
    }
}
