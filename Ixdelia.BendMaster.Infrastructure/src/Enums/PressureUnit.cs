/*
 * Pressure units kN and ton, where kN is the zero default value.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum PressureUnit
    {
        kN,
        ton
    }
}
