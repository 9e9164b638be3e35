/*
 * One-way WPF value converter that formats any bound value through GetPointString with two decimal
 * places.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Ixdelia.E300T.Infrastructure.Extensions;

namespace Ixdelia.E300T.Infrastructure.Conveters
{
    /// <summary>
    /// Shows a value without a unit with 2 decimals.
    /// </summary>
    public class GeneralDataPointConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return StringExtension.GetPointString("", value, 2);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws, so bindings that use this converter must not write back to their source.
            throw new NotImplementedException();
        }
    }
}
