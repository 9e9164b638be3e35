/*
 * Converts a length between millimetres and inches by the factor 0.0394, with the target unit
 * passed as the ConverterParameter; a parameter that isn't a LengthUnit leaves the value
 * untouched.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ixdelia.BendMaster.Infrastructure.Conveters
{
    public class LengthUnitCalculateConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is LengthUnit lengthUi)
            {
                if (lengthUi == LengthUnit.mm)
                {
                    return value.ToString();
                }
                // The result keeps decimal's scale: 50 mm gives 50 × 0.0394 = "1.9700".
                return (decimal.Parse(value.ToString()) * 0.0394m).ToString();
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is LengthUnit lengthUi)
            {
                if (lengthUi == LengthUnit.mm)
                {
                    return value;
                }
                // Inverse of Convert: 1.97 / 0.0394 = 50. Unlike the mm branch, this returns a
                // decimal rather than the input object.
                return decimal.Parse(value.ToString()) / 0.0394m;
            }
            return value;
        }
    }
}
