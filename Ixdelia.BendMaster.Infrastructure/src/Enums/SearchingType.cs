/*
 * DDBDatum and DDBTeaching, valued 0 and 1 in declaration order.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum SearchingType
    {
        DDBDatum,
        DDBTeaching
    }
}
