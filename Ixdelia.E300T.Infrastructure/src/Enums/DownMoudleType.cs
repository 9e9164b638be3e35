/*
 * Three options; None is 0, so an unset value reads as None.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum DownMoudleType
    {
        None,
        StandardDownMoudle,
        ComplexDownMoudle
    }
}
