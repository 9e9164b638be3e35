/*
 * DDBTime is 0 and the default, and DDBDistance is 1.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum UnloadType
    {
        DDBTime,
        DDBDistance
    }
}
