using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Ixdelia.E300T.Infrastructure.Extensions;

namespace Ixdelia.E300T.Infrastructure.Conveters
{
    /// <summary>
    /// values[0] is the force in kN and values[1] the PressureUnit; a missing or unset unit is
    /// treated as kN. Tonnes are kN / 9.81. Both show 2 decimals.
    /// </summary>
    public class PressureUnitConveter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values[1] == null || values[1] == DependencyProperty.UnsetValue || (PressureUnit)values[1] == PressureUnit.kN)
                    return StringExtension.GetPointString("", values[0].ToString(), 2);
                return StringExtension.GetPointString("", decimal.Parse(values[0].ToString()) / 9.81m, 2);
            }
            catch (Exception)
            {
                return "0.00";
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
