/*
 * Shows a bound kN value in the unit given by a PressureUnit converter parameter. For kN, or a
 * parameter that is not a PressureUnit, the value passes through unchanged. Other units divide by
 * 9.81 (98.1 becomes 10), and ConvertBack multiplies by 9.81.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Ixdelia.E300T.Infrastructure.Enums;

namespace Ixdelia.E300T.Infrastructure.Conveters
{
    public class PressureUnitCalculateConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(parameter is PressureUnit?))
                return value;
            PressureUnit para = (parameter as PressureUnit?).Value; 
            if (para == PressureUnit.kN) return value;
            // Returns a double, whereas the pass-through branches return the original object type;
            // parsing follows the current culture.
            return double.Parse(value.ToString())/ 9.81;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
           PressureUnit para;
           if (parameter == null || !(parameter as PressureUnit?).HasValue) return value;
            para = (parameter as PressureUnit?).Value;
            if (para == PressureUnit.kN) return value;
            // Example: 10 becomes 98.1, the inverse of Convert.
            return double.Parse(value.ToString())*9.81;
        }
    }
}
