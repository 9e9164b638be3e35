/*
 * Segment side: none, left, right or both, numbered 0 to 3.
 */
namespace Ixdelia.BendMaster.UI.Components
{
    public enum SegmentType
    {
        NONE_SEGMENT,
        LEFT_SEGMENT,
        RIGHT_SEGMENT,
        BOTH_SEGMENT,
    }
}
