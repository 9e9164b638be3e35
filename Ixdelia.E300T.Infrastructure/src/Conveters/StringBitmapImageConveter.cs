/*
 * Decodes a Base64 string into a frozen BitmapImage for image bindings; null input yields null,
 * and converting back throws.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows;

namespace Ixdelia.E300T.Infrastructure.Conveters
{
    public class StringBitmapImageConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string baseStr = "";

            if (value != null)
                baseStr = value.ToString();
            else
                return null;

            BitmapImage image = new BitmapImage();

            if (baseStr != null)
            {
                // Text that is not valid Base64 makes FromBase64String throw out of the converter.
                byte[] binary_image_data = System.Convert.FromBase64String(baseStr);

                using (MemoryStream byteStream = new MemoryStream(binary_image_data))
                {
                    image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = byteStream;
                    // OnLoad reads the whole stream during EndInit, so the image stays usable
                    // after the using block disposes the stream; Freeze makes it read-only and
                    // usable across threads.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.EndInit();
                    image.Freeze();
                }
            }
            else
            {
                image = null;
            }

            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
