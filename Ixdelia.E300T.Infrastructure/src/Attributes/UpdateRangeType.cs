/*
 * Two-member enum; Max is 0 and therefore the default, and Min is 1.
 */
namespace Ixdelia.E300T.Infrastructure.Attributes
{
    public enum UpdateRangeType
    {
        Max,
        Min
    }
}
