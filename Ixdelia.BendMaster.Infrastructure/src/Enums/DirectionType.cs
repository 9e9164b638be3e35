/*
 * Decreased is explicitly 0 and Increased is 1, the reverse of the CntModes ordering, so casting
 * between the two enums swaps meaning.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum DirectionType
    {
        Decreased = 0,
        Increased = 1
    }
}
