/*
 * Shows a bound millimetre value in the unit given by the converter parameter. For mm the value
 * passes through as a string; for any other LengthUnit it is multiplied by 0.0394, so 100 becomes
 * 3.9400. ConvertBack divides by the same factor.
 */
namespace Ixdelia.E300T.Infrastructure.Conveters
{
    using Ixdelia.E300T.Infrastructure.Enums;
    using Ixdelia.E300T.Infrastructure.Extensions;
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class LengthUnitCalculateConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
             // The parameter must be a boxed LengthUnit, for example from x:Static; a plain string
             // parameter fails the as-cast and the value is returned unchanged.
             if (parameter == null || !(parameter as LengthUnit?).HasValue) return value;
             LengthUnit para = (parameter as LengthUnit?).Value;
             // Parsing uses the current thread culture, so the value's text must match its decimal
             // separator.
             var retValue = para == LengthUnit.mm ? value.ToString() : ((decimal.Parse(value.ToString()) * (decimal)0.0394)).ToString();
             return retValue; 
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(parameter is LengthUnit?))
                return value;

            LengthUnit para = (parameter as LengthUnit?).Value;
            
            if (para == LengthUnit.mm) return value;

            // Returns a decimal, for example 3.94 / 0.0394 = 100, while the mm branch returns the
            // incoming object as it is.
            return decimal.Parse(value.ToString()) / (decimal)0.0394;
        }
    }
}
