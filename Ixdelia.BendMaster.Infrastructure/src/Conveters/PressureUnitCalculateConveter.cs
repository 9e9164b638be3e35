/*
 * Converts a force value for display and back for storage, with the displayed PressureUnit passed
 * as the ConverterParameter. Without such a parameter the value passes through unchanged in both
 * directions.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ixdelia.BendMaster.Infrastructure.Conveters
{
    /// <summary>
    /// Converts force for display: kN pass through unchanged, other units divide by 9.81.
    /// </summary>
    public class PressureUnitCalculateConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is PressureUnit unit)
            {
                if (unit == PressureUnit.kN)
                {
                    return value;
                }
                // For example 981 becomes 981 / 9.81 = 100, returned as a double rather than the
                // input type.
                return double.Parse(value.ToString()) / 9.81;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                return value;
            }
            if (parameter is PressureUnit unit)
            {
                if (unit == PressureUnit.kN)
                {
                    return value;
                }
                // Inverse of Convert: 100 × 9.81 = 981.
                return double.Parse(value.ToString()) * 9.81;
            }
            return value;
        }
    }
}
