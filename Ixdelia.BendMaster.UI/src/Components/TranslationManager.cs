/*
 * Switches and queries the UI language through the merged resource dictionaries whose source path
 * starts with the Translations prefix, scanning Application.Current.Resources.MergedDictionaries
 * in order. UpdateLanguage replaces a translation dictionary at the same index and raises
 * CultureUpdateEvent. GetTranslation looks keys up across those dictionaries. The language getters
 * read the first one's path and default to zh_CN.
 */
using Ixdelia.BendMaster.UI.Interfaces;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Ixdelia.BendMaster.UI.Components
{
    public enum LangageType { zh_CN, en_US };
    public class TranslationManager : ITranslationManager
    {
        public event EventHandler CultureUpdateEvent;
        public void UpdateLanguage(LangageType language)
        {
            for (int i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
            {
                var dict = Application.Current.Resources.MergedDictionaries[i];
                if (!string.IsNullOrEmpty(dict.Source?.OriginalString) &&
                    dict.Source.OriginalString.StartsWith("/Ixdelia.BendMaster.UI;component/Translations/"))
                {
                    // A dictionary whose path already names the requested language is skipped, so
                    // asking for the current language changes nothing and raises no event. With
                    // several translation dictionaries merged, the next non-matching one is
                    // replaced instead.
                    if (dict.Source.OriginalString.Contains(language.ToString()))
                    {
                        continue;
                    }
                    Application.Current.Resources.MergedDictionaries.Remove(dict);

                    var newDict = new ResourceDictionary
                    {
                        Source = new Uri(
                            $"/Ixdelia.BendMaster.UI;component/Translations/{language}.xaml",
                            UriKind.RelativeOrAbsolute)
                    };

                    // Reinserting at index i keeps the dictionary's place in the merged list,
                    // where later entries win on duplicate keys.
                    Application.Current.Resources.MergedDictionaries.Insert(i, newDict);
                    CultureUpdateEvent?.Invoke(this, EventArgs.Empty);
                    break;
                }
            }
        }

        public string GetTranslation(string key)
        {
            for (int i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
            {
                var dict = Application.Current.Resources.MergedDictionaries[i];
                if (!string.IsNullOrEmpty(dict.Source?.OriginalString) &&
                    dict.Source.OriginalString.StartsWith("/Ixdelia.BendMaster.UI;component/Translations/"))
                {
                    // The first translation dictionary holding the key wins; a key found nowhere,
                    // or stored with a null value, yields null.
                    if (dict.Contains(key))
                    {
                        return dict[key]?.ToString();
                    }
                }
            }
            return null;
        }
        public LangageType GetCurrentLanguage()
        {
            for (int i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
            {
                var dict = Application.Current.Resources.MergedDictionaries[i];
                if (!string.IsNullOrEmpty(dict.Source?.OriginalString) &&
                    dict.Source.OriginalString.StartsWith("/Ixdelia.BendMaster.UI;component/Translations/"))
                {
                    // Only the first translation dictionary decides: zh_CN in its path means
                    // Chinese, and any other path means English.
                    if (dict.Source.OriginalString.Contains("zh_CN"))
                    {
                        return LangageType.zh_CN;
                    }
                    else
                    {
                        return LangageType.en_US;
                    }
                }
            }
            return LangageType.zh_CN;
        }
        /// <summary>
        /// Static form of GetCurrentLanguage with identical logic, for callers without an instance.
        /// </summary>
        public static LangageType GetLanguageType()
        {
            for (int i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
            {
                var dict = Application.Current.Resources.MergedDictionaries[i];
                if (!string.IsNullOrEmpty(dict.Source?.OriginalString) &&
                    dict.Source.OriginalString.StartsWith("/Ixdelia.BendMaster.UI;component/Translations/"))
                {
                    if (dict.Source.OriginalString.Contains("zh_CN"))
                    {
                        return LangageType.zh_CN;
                    }
                    else
                    {
                        return LangageType.en_US;
                    }
                }
            }
            return LangageType.zh_CN;
        }
        public static ResourceDictionary GetCurrentResources()
        {
            // Picks merged dictionary 1 by position alone, without checking its source, so the
            // result depends on the order in which dictionaries were merged.
            return Application.Current.Resources.MergedDictionaries[1];
        }
    }
}
