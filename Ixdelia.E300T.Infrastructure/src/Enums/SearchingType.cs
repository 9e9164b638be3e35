/*
 * DDBDatum is 0 and the default, and DDBTeaching is 1.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum SearchingType
    {
        DDBDatum,
        DDBTeaching
    }
}
