/*
 * Formats a millimetre length from values[0] for the unit in values[1], one way only, with 4
 * digits for mm and 5 for inches. A null or unset unit counts as mm. A length that can't be read
 * falls back to zero with the unit's digit count.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using System;
using System.Globalization;
using System.Windows.Data;
using Ixdelia.BendMaster.Infrastructure.Extensions;

namespace Ixdelia.BendMaster.Infrastructure.Conveters
{
    public class LengthUnitDetailConveter : IMultiValueConverter
    {
        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string res = "0.00";
            try
            {
                if (values[1] == null || values[1] == System.Windows.DependencyProperty.UnsetValue || (LengthUnit)values[1] == LengthUnit.mm)
                {
                    res = "".GetPointString(values[0].ToString(), 4);
                }
                else
                {
                    // For example 25 mm gives 25 × 0.0394 = 0.985, formatted with 5 digits.
                    decimal entity = decimal.Parse(values[0].ToString()) * 0.0394m;
                    res = "".GetPointString(entity, 5);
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
                            return "".GetPointString(0, 4);

                        case LengthUnit.inch:
                            return "".GetPointString(0, 5);

                        default:
                            break;
                    }
                }
                // When the unit is null or unset, the fallback is the initial "0.00".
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
