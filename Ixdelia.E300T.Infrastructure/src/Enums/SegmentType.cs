/*
 * Four segment kinds numbered 0 to 3, with NONE_SEGMENT as the default value.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum SegmentType
    {
        NONE_SEGMENT,  //标准式折弯上模(无下线槽)
        LEFT_SEGMENT, //标准式折弯上模(左下线槽)
        RIGHT_SEGMENT, //标准式折弯上模(右下线槽)
        BOTH_SEGMENT //标准式折弯上模(左右侧下线槽)

    }
}
