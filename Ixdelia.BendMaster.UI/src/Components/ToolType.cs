/*
 * Distinguishes the two tool kinds, Punch and Die, numbered 0 and 1.
 */
namespace Ixdelia.BendMaster.UI.Components
{
    public enum ToolType
    {
        Punch,
        Die
    }
}
