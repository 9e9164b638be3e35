/*
 * Three C-axis settings with explicit values: 0 is Disable, 1 is C_AxisMechanical and 2 is
 * C_AxisHydraulic.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum CAxisEnableType
    {
        Disable = 0,
        C_AxisMechanical = 1,
        C_AxisHydraulic = 2
    }
}
