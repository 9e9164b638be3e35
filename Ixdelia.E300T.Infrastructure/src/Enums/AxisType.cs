/*
 * Six axis choices numbered by declaration order, from X at 0 to FixedThree at 5.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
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
