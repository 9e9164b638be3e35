/*
 * Six members, X, R, C, Z, FixedFour and FixedThree, numbered 0 through 5 in declaration order.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum AxisType
    {
        X,
        R,
        C,
        Z,
        FixedFour,
        FixedThree
    }
}
