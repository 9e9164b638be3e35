/*
 * Search directions CCW and CW, with CCW as the default value 0.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum SearchingDir
    {
        CCW,
        CW
    }
}
