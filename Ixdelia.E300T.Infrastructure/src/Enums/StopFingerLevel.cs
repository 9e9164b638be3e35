/*
 * FirstFinger is 0 and SecondFinger is 1, following declaration order.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum StopFingerLevel
    {
        FirstFinger,    //第一级挡指
        SecondFinger    //第二级挡指
    }
}
