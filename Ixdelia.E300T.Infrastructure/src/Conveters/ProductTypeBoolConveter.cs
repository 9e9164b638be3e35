/*
 * Maps a ProductType to true only for P and to false for the other values; any non-ProductType
 * input, null included, yields DependencyProperty.UnsetValue, so the binding falls back to its
 * default, and converting back throws.
 */
using Ixdelia.E300T.Infrastructure.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ixdelia.E300T.Infrastructure.Conveters
{
    public class ProductTypeBoolConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value is ProductType mode)
            {
                return mode == ProductType.P;
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
