/*
 * Four segment kinds, from NONE_SEGMENT (0) to BOTH_SEGMENT (3).
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum SegmentType
    {
        NONE_SEGMENT,
        LEFT_SEGMENT,
        RIGHT_SEGMENT,
        BOTH_SEGMENT
    }
}
