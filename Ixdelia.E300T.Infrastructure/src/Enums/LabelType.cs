/*
 * Explicit values 0 and 1 keep stored numbers fixed even if members are reordered.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum LabelType
    {
        InnerType = 0,  //压弯
        OuterType = 1   //打标
    }
}
