/*
 * Translates resource keys through the current ResourceDictionary returned by TranslationManager.
 * A single string key yields its translated text, and a List<string> yields a new list of
 * translations. A failure on the input as a whole is written to the console, and the converter
 * returns null.
 */
using Ixdelia.BendMaster.UI.Components;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ixdelia.BendMaster.Infrastructure.Conveters
{
    public class MultiKeyToStringConveter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                ResourceDictionary resources = TranslationManager.GetCurrentResources();
                if (values[0].GetType() == typeof(string))
                {
                    // A missing key gives null from the indexer, so ToString throws and the outer
                    // catch returns null.
                    return resources[values[0] as string].ToString();
                }
                else
                {
                    var inList = values[0] as List<string>;
                    // 创建新的字符串列表
                    List<string> translatedList = new List<string>();

                    foreach (var res in inList)
                    {
                        string tempstr = string.Empty;
                        try
                        {
                            tempstr = resources[res].ToString();
                            translatedList.Add(tempstr);
                        }
                        catch (Exception)
                        {
                            // A key with no translation is kept as the trimmed key, so ["Save", "
                            // Other "] gives the translation of Save followed by "Other".
                            tempstr = res.Trim();
                            translatedList.Add(tempstr);
                        }
                    }
                    return translatedList;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e); ;
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
