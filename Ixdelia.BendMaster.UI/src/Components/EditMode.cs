/*
 * Selects between single and block editing, numbered 0 and 1.
 */
namespace Ixdelia.BendMaster.UI.Components
{
    public enum EditMode
    {
        Single,
        Block,
    }
}
