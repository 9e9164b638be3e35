/*
 * Two directions; CCW is 0 and the default, and CW is 1.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum SearchingDir
    {
        CCW,
        CW
    }
}
