/*
 * Disable is 0 and Enable is 1, so integer 0 or 1 casts directly.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum EnableType
    {
        Disable,
        Enable
    }
}
