/*
 * Switches the colour theme by replacing the merged resource dictionary whose source path starts
 * with the Themes prefix, and reads back which theme is loaded. Both methods scan
 * Application.Current.Resources.MergedDictionaries in order and act only on the first matching
 * entry. After a swap, ThemeUpdateEvent is raised, and every open window has its content detached
 * and reattached.
 */
using Ixdelia.BendMaster.UI.Interfaces;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Ixdelia.BendMaster.UI.Components
{
    public enum ThemeType { Dark, Light };
    public class ThemeManager : IThemeManager
    {
        public event EventHandler ThemeUpdateEvent;
        public void UpdateTheme(ThemeType theme)
        {
            // With no theme dictionary merged, nothing is replaced and no event is raised.
            for (int i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
            {
                var dict = Application.Current.Resources.MergedDictionaries[i];
                if (!string.IsNullOrEmpty(dict.Source?.OriginalString) &&
                    dict.Source.OriginalString.StartsWith("/Ixdelia.BendMaster.UI;component/Themes/"))
                {
                    Application.Current.Resources.MergedDictionaries.Remove(dict);
                    var newDict = new ResourceDictionary
                    {
                        Source = new Uri(
                            $"/Ixdelia.BendMaster.UI;component/Themes/{theme}.xaml",
                            UriKind.RelativeOrAbsolute)
                    };
                    // Inserting at the old index keeps the theme's place in the merged list, where
                    // later dictionaries win on duplicate keys.
                    Application.Current.Resources.MergedDictionaries.Insert(i, newDict);
                    ThemeUpdateEvent?.Invoke(this, EventArgs.Empty);
                    // 强制刷新所有窗口
                    foreach (Window window in Application.Current.Windows)
                    {
                        var content = window.Content;
                        // Setting Content to null and back makes each window's elements unload and
                        // load again.
                        window.Content = null;
                        window.Content = content;
                    }
                    break;  // 找到目标主题字典后退出循环
                }
            }
        }

        public ThemeType GetCurrentTheme()
        {
            for (int i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
            {
                var dict = Application.Current.Resources.MergedDictionaries[i];
                if (!string.IsNullOrEmpty(dict.Source?.OriginalString) &&
                    dict.Source.OriginalString.StartsWith("/Ixdelia.BendMaster.UI;component/Themes/"))
                {
                    // Dark is tested before Light, so a theme path with neither name, or no theme
                    // dictionary at all, reads as Dark.
                    if (dict.Source.OriginalString.Contains("Dark"))
                    {
                        return ThemeType.Dark;
                    }
                    else if (dict.Source.OriginalString.Contains("Light"))
                    {
                        return ThemeType.Light;
                    }
                    else
                    {
                        return ThemeType.Dark;
                    }
                }
            }
            return ThemeType.Dark;
        }
    }
}
