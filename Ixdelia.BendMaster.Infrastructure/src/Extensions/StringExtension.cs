/*
 * Formats numbers as text with a fixed count of decimals. GetPointString returns empty text for
 * null or empty input; otherwise it rounds half away from zero with Get45RuleValue and then pads
 * or cuts digits with _GetPointString. In the number methods the receiver string is never read.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.StaticMethods;
using System;
using System.Globalization;
using System.Linq;

namespace Ixdelia.BendMaster.Infrastructure.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// Works on the invariant-culture decimal text: it pads with zeros or cuts extra digits
        /// without rounding. For example, (1.5, 3) gives "1.500" and (1.2567, 2) gives "1.25". A
        /// count of zero or less drops the point and fraction. Unparsable input yields zero in the
        /// requested form, such as "0.00".
        /// </summary>
        public static string _GetPointString<T>(this string str,T t,int numberOfPoint)
        {
            try
            {
                decimal d = decimal.Parse(t.ToString());
                string valStr = d.ToString(CultureInfo.InvariantCulture);
                if (valStr.Contains("."))
                {
                    int pointIndex = valStr.IndexOf('.');
                    int length = valStr.Length;
                    int existedPoint = length - pointIndex - 1;
                    if (numberOfPoint <= 0)
                    {
                        str = new string(valStr.Take(pointIndex).ToArray());
                        return str;
                    }
                    if (numberOfPoint > existedPoint)
                    {
                        for (int i = 0; i < numberOfPoint - existedPoint; i++)
                        {
                            valStr += "0";
                        }
                    }
                    else if (numberOfPoint < existedPoint)
                    {
                        valStr = new string(valStr.Take(length - (existedPoint - numberOfPoint)).ToArray());
                    }
                    str = valStr;
                }
                else
                {
                    str = valStr + ".";
                    for (int i = 0; i < numberOfPoint; i++)
                    {
                        str += "0";
                    }
                    if (numberOfPoint <= 0)
                    {
                        str = valStr;
                    }
                }
            }
            catch (Exception)
            {
                if (numberOfPoint <= 0)
                {
                    str = "0";

                }
                else
                {
                    str = "0.";
                    for (int i=0;i<numberOfPoint;i++)
                    {
                        str += "0";
                    }
                }
            }
            return str;
        }

        public static string GetPointString<T>(this string str,T t,int numberOfPoint)
        {
            if (object.Equals(t, null) || object.Equals(t, ""))
            {
                return "";
            }
            return str.GetPointStringWith45Rule(t, numberOfPoint);
        }
        public static string GetPointStringWith45Rule<T>(this string str,T t,int numberOfPoint)
        {
            decimal rule45Value = str.Get45RuleValue(t, numberOfPoint);
            return str._GetPointString(rule45Value, numberOfPoint);
        }

        /// <summary>
        /// Truncates to one extra digit and checks it. For example, 2.345 with two decimals gives
        /// floor(2345), last digit 5, so 2350, returned as 2.350; -2.344 gives -2.340.
        /// </summary>
        public static decimal Get45RuleValue<T>(this string str, T t, int effecientBit)
        {
            // Parsing goes through double, so text that double.Parse rejects throws here, and
            // _GetPointString's zero fallback is never reached.
            decimal d = (decimal)double.Parse(t.ToString());
            var flag = d < 0;
            if (flag)
            {
                d = -d;
            }
            d = Math.Floor(d * (decimal)Math.Pow(10, effecientBit + 1));
            if (d % 10 >= 5)
            {
                d = d - d % 10 + 10;
            }
            else
            {
                d -= d % 10;
            }
            if (flag)
            {
                d = -d;
            }
            return d / (decimal)Math.Pow(10, effecientBit + 1);
        }

        /// <summary>
        /// Cuts the text at its last underscore, so "Bend_Angle_3" gives "Bend_Angle". Without an
        /// underscore, LastIndexOf returns -1 and Substring throws.
        /// </summary>
        public static string GetKeyNoStepIndex(this string str)
        {
            int lastIndex = str.LastIndexOf('_');
            return str.Substring(0, lastIndex);
        }
    }
}
