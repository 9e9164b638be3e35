/*
 * Two searching modes; DDBLimitSwich is 0 and DDBReferencePoint is 1.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum SearchingMode
    {
        DDBLimitSwich,
        DDBReferencePoint
    }
}
