/*
 * Colours an IO indicator from one bit of an integer status word. The bound value supplies the
 * bits and the converter parameter supplies the bit index. The result is a green brush when GetBit
 * reports 1, and a fully transparent brush in every other case, including input that cannot be
 * converted. It is one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Ixdelia.E300T.Infrastructure.Extensions;

namespace Ixdelia.E300T.Infrastructure.Conveters
{
    public class IoStatusToBackgroundConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            try
            {
                // A XAML parameter such as "3" arrives as a string and is parsed to 3; a null
                // parameter becomes 0, as does a null value below.
                byte byteParam = System.Convert.ToByte(parameter);
                int intValue = System.Convert.ToInt32(value);
                if (intValue.GetBit(byteParam) == 1)
                {
                    return (System.Windows.Media.Brush)converter.ConvertFromString("#4CAF50");
                }
                else
                {
                    // The eight-digit form is ARGB with alpha 00, so an unset bit draws nothing
                    // rather than a coloured background.
                    return (System.Windows.Media.Brush)converter.ConvertFromString("#00000000");
                }
            }
            catch
            {
                // Any conversion failure, such as a non-numeric parameter or a value outside the
                // Int32 range, falls back to the same transparent brush.
                return (System.Windows.Media.Brush)converter.ConvertFromString("#00000000");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way: writing back through this binding throws.
            throw new NotImplementedException();
        }
    }
}
