/*
 * Two modes, DDBLimitSwich (0) and DDBReferencePoint (1), in declaration order.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum SearchingMode
    {
        DDBLimitSwich,
        DDBReferencePoint
    }
}
