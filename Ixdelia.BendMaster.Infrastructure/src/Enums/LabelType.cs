/*
 * Explicitly numbered label kinds, with InnerType as 0 and OuterType as 1.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum LabelType
    {
        InnerType = 0,
        OuterType = 1
    }
}
