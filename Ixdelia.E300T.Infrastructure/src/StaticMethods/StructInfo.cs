/*
 * Value structs for segments: one pairs a raw pointer with a count, another wraps a managed
 * Segment array.
 */
namespace Ixdelia.E300T.Infrastructure.StaticMethods;

public struct SegmentData
{
    public IntPtr segment;
    public int count;
}

public struct Segment
{
    public float length;
    public int type;
    public int count;
}

public struct SegmentDataArray
{
    public Segment[] segmentInfo;
}
