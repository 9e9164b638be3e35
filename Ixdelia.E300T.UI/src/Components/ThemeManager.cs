/*
 * Switches the application theme by swapping a merged resource dictionary. It finds the first
 * merged dictionary loaded from the Themes folder and replaces it, at the same index, with the
 * file named after the ThemeType value. If no such dictionary is merged, nothing happens.
 */
using System;
using System.Windows;
using Ixdelia.E300T.UI.Interfaces;

namespace Ixdelia.E300T.UI.Components;

public class ThemeManager : IThemeManager
{
    public void UpdateTheme(ThemeType theme)
    {
        for (var i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
        {
            var dict = Application.Current.Resources.MergedDictionaries[i];
            if (string.IsNullOrEmpty(dict.Source?.OriginalString))
                continue;

            if (dict.Source.OriginalString.StartsWith("/Ixdelia.E300T.UI;component/Themes/"))
            {
                // Removing and then inserting at index i keeps the theme's place in the merge
                // order, so dictionaries later in the list still override it as before.
                Application.Current.Resources.MergedDictionaries.Remove(dict);
                var newDict = new ResourceDictionary
                {
                    Source = new Uri($"/Ixdelia.E300T.UI;component/Themes/{theme}.xaml",
                        UriKind.RelativeOrAbsolute)
                };
                Application.Current.Resources.MergedDictionaries.Insert(i, newDict);
                return;
            }
        }
    }
}

public enum ThemeType
{
    DarkBlue, //深蓝色
    IxdeliaGreen //绿色
}
