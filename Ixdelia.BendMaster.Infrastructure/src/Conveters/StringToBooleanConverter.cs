/*
 * Binds a boolean to a shared value by comparing string forms. It gives true when the two texts
 * match, and checking writes the parameter back as the new value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ixdelia.BendMaster.Infrastructure.Conveters
{
    public class StringToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both null gives true, and 2 matches "2" because only text is compared.
            return (value != null ? value.ToString() : null) == (parameter != null ? parameter.ToString() : null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unchecking leaves the source as it is, so a sibling's new selection is kept.
            if ((bool)value == false)
            {
                return Binding.DoNothing;
            }
            else
            {
                return parameter;
            }
        }
    }
}
