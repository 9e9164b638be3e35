/*
 * Decreased is 0 and Increased is 1, the reverse of CntModes' numbering.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum DirectionType
    {
        Decreased,
        Increased
    }
}
