/*
 * Two counting modes, Increased (0) and Decreased (1); DirectionType orders the same names the
 * other way.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum CntModes
    {
        Increased,
        Decreased
    }
}
