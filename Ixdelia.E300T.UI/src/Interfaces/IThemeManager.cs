/*
 * Contract for switching the application's colour theme by ThemeType.
 */
using Ixdelia.E300T.UI.Components;

namespace Ixdelia.E300T.UI.Interfaces;

public interface IThemeManager
{
    void UpdateTheme(ThemeType theme);
}
