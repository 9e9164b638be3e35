/*
 * Three states; Disable is 0, so an uninitialized field holds Disable.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum CAxisEnableType
    {
        Disable,
        C_AxisMechanical,
        C_AxisHydraulic
    }
}
