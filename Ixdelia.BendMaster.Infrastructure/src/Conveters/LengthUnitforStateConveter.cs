/*
 * Formats a millimetre length from values[0] in the unit of values[1], one way only, asking for 2
 * digits in mm and 3 in inches. A length that can't be read falls back to zero with those same
 * digit counts.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using System;
using System.Globalization;
using System.Windows.Data;
using Ixdelia.BendMaster.Infrastructure.Extensions;

namespace Ixdelia.BendMaster.Infrastructure.Conveters
{
    public class LengthUnitforStateConveter : IMultiValueConverter
    {
        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string res = "0.00";
            // Always zero here, so the digit counts stay 2 and 3.
            var padgnumber = 0;
            try
            {
                // Only null is tested here. A DependencyProperty.UnsetValue unit fails the cast,
                // and the catch then returns "0.00".
                if (values[1] == null || (LengthUnit)values[1] == LengthUnit.mm)
                {
                    res = "".GetPointString(values[0].ToString(), 2 - padgnumber);
                }
                else
                {
                    //英寸显示 三位小数
                    decimal entity = decimal.Parse(values[0].ToString()) * 0.0394m;
                    // For example 10 mm gives 10 × 0.0394 = 0.394, formatted with 3 digits.
                    res = "".GetPointString(entity, 3 - padgnumber);
                }
            }
            catch (Exception)
            {
                var unit = values[1];
                if (unit != null && unit != System.Windows.DependencyProperty.UnsetValue)
                {
                    switch ((LengthUnit)unit)
                    {
                        case LengthUnit.mm:
                            return "".GetPointString(0, 2);

                        case LengthUnit.inch:
                            return "".GetPointString(0, 3);

                        default:
                            break;
                    }
                }
                return res;
            }
            return res;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
