/*
 * Translates the first bound value through the resource table from
 * TranslationManager.GetCurrentResources. A single string key returns its translated text. A
 * List<string> returns a new list of the same length and order, where a key that fails to
 * translate is kept as its trimmed original. Any other failure is written to the console and the
 * binding receives null. Values after index 0 are ignored.
 */
using Ixdelia.E300T.UI.Components;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Documents;

namespace Ixdelia.E300T.Infrastructure.Conveters
{
    public class MultiKeyToStringConveter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {                   
                var resource = TranslationManager.GetCurrentResources();

                // A null values[0] throws here and ends in the outer catch with null.
                if (values[0].GetType() == typeof(string))
                {                   
                    // A failed lookup for a single key is not caught per key, so it returns null
                    // instead of falling back to the key text.
                    return resource[values[0] as string].ToString();
                }

                // Anything other than a string or List<string> gives null here, so the foreach
                // throws and the result is null.
                var strList = values[0] as List<string>;
                var newStrList = new List<string>();
                foreach (var enStr in strList)
                {
                    var newStr = string.Empty;
                    try
                    {
                        newStr = resource[enStr].ToString();
                        newStrList.Add(newStr);
                    }
                    catch
                    {
                        // A fallback entry keeps list positions aligned with the source keys.
                        newStr = enStr.Trim();
                        newStrList.Add(newStr);
                    }
                }
                return newStrList;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way: write-back throws.
            throw new NotImplementedException();
        }
    }
}
