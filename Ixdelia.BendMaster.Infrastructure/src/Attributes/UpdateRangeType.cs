/*
 * Enum selecting Max or Min, with Max fixed at 0 and Min at 1.
 */
namespace Ixdelia.BendMaster.Infrastructure.Attributes
{
    public enum UpdateRangeType
    {
        Max = 0,
        Min = 1
    }
}
