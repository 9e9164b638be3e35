/*
 * Two-member enum, LineEqual and LineNotEqual, taking default values 0 and 1.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum ArcType
    {
        LineEqual,
        LineNotEqual
    }
}
