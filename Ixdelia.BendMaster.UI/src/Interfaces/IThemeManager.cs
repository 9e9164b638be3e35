/*
 * Contract for switching the colour theme and reading the active one.
 */
using Ixdelia.BendMaster.UI.Components;

namespace Ixdelia.BendMaster.UI.Interfaces
{
    public interface IThemeManager
    {
        void UpdateTheme(ThemeType theme);

        ThemeType GetCurrentTheme();
    }
}
