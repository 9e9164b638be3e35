/*
 * Increased is 0 and Decreased is 1, the reverse of DirectionType's numbering.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum CntModes
    {
        Increased,
        Decreased
    }
}
