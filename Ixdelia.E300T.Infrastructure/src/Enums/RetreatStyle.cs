/*
 * NoWait is 0 and the default, and Wait is 1.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum RetreatStyle
    {
        NoWait,
        Wait
    }
}
