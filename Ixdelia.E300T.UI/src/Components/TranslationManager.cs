/*
 * Switches the UI language by replacing the merged dictionary loaded from the Translations folder
 * with the file named after a LangageType value. Lookups and the current-language query read that
 * same dictionary, so they follow the latest swap. CultureUpdateEvent fires only when a swap
 * actually happens, letting views reload their text.
 */
using System;
using System.Windows;
using Ixdelia.E300T.UI.Interfaces;

namespace Ixdelia.E300T.UI.Components;

public class TranslationManager : ITranslationManager
{
    public event EventHandler CultureUpdateEvent;

    public void UpdateLanguage(LangageType language)
    {
        for (var i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
        {
            var dict = Application.Current.Resources.MergedDictionaries[i];
            if (string.IsNullOrEmpty(dict.Source?.OriginalString))
                continue;

            if (dict.Source.OriginalString.StartsWith("/Ixdelia.E300T.UI;component/Translations/"))
            {
                // A substring test: if the loaded path already contains the language name, nothing
                // is replaced and no event is raised.
                if (!dict.Source.OriginalString.Contains(language.ToString()))
                {
                    Application.Current.Resources.MergedDictionaries.Remove(dict);
                    var newDict = new ResourceDictionary
                    {
                        Source = new Uri($"/Ixdelia.E300T.UI;component/Translations/{language}.xaml",
                            UriKind.RelativeOrAbsolute)
                    };
                    Application.Current.Resources.MergedDictionaries.Insert(i, newDict);

                    // Raised after the new dictionary is inserted, so handlers that read resources
                    // already see the new strings.
                    CultureUpdateEvent?.Invoke(this, EventArgs.Empty);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Returns the value's ToString from the first translation dictionary holding the key. It
    /// returns null when no dictionary has the key or the stored value is null.
    /// </summary>
    public string GetTranslation(string key)
    {
        for (var i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
        {
            var dict = Application.Current.Resources.MergedDictionaries[i];
            if (string.IsNullOrEmpty(dict.Source?.OriginalString))
                continue;

            if (dict.Source.OriginalString.StartsWith("/Ixdelia.E300T.UI;component/Translations/"))
                if (dict.Contains(key))
                    return dict[key]?.ToString();
        }

        return null;
    }

    /// <summary>
    /// A path containing "zh_CN" gives zh_CN, and any other translation file gives en_US. With no
    /// translation dictionary merged, the result is zh_CN.
    /// </summary>
    public LangageType GetCurrentLanguage()
    {
        for (var i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
        {
            var dict = Application.Current.Resources.MergedDictionaries[i];
            if (string.IsNullOrEmpty(dict.Source?.OriginalString))
                continue;

            if (dict.Source.OriginalString.StartsWith("/Ixdelia.E300T.UI;component/Translations/"))
                return dict.Source.OriginalString.Contains("zh_CN") ? LangageType.zh_CN : LangageType.en_US;
        }

        return LangageType.zh_CN;
    }

    /// <summary>
    /// Same logic as GetCurrentLanguage, for callers without an instance.
    /// </summary>
    public static LangageType GetLanguageType()
    {
        for (var i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
        {
            var dict = Application.Current.Resources.MergedDictionaries[i];
            if (string.IsNullOrEmpty(dict.Source?.OriginalString))
                continue;

            if (dict.Source.OriginalString.StartsWith("/Ixdelia.E300T.UI;component/Translations/"))
                return dict.Source.OriginalString.Contains("zh_CN") ? LangageType.zh_CN : LangageType.en_US;
        }

        return LangageType.zh_CN;
    }

    public static ResourceDictionary GetCurrentResources()
    {
        // Chosen by position only, with no check of its source. This throws
        // ArgumentOutOfRangeException when fewer than two dictionaries are merged.
        return Application.Current.Resources.MergedDictionaries[1];
    }
}

public enum LangageType
{
    zh_CN,
    en_US
}
