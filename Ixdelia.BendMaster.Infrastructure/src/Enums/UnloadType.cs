/*
 * Unload kinds DDBTime (0) and DDBDistance (1), in declaration order.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum UnloadType
    {
        DDBTime,
        DDBDistance
    }
}
