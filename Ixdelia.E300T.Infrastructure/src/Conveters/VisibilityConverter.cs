/*
 * Shows an element only when the bound value's text equals one of the '|'-separated options in the
 * parameter; for example, parameter "A|B" makes "B" Visible and "C" Collapsed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using System.Text.Json.Serialization;

namespace Ixdelia.E300T.Infrastructure.Conveters
{
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Without a parameter there are no options, so the element stays Collapsed.
            if (parameter == null)
            {
                return Visibility.Collapsed;
            }

            string[] visibilityOptions = parameter.ToString().Split(['|'], StringSplitOptions.RemoveEmptyEntries);

            // Matching is exact and case-sensitive; a null value never matches, since the split
            // leaves no null entries.
            if (visibilityOptions.Contains(value?.ToString()))
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("ConvertBack is not supported.");
        }
    }
}
