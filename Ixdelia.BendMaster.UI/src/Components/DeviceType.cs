/*
 * Enumerates three device kinds: E300t, Robot and Delem, numbered 0 to 2.
 */
namespace Ixdelia.BendMaster.UI.Components
{
    public enum DeviceType
    {
        E300t,
        Robot,
        Delem
    }
}
