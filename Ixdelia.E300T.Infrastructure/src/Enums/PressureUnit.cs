/*
 * Two pressure units; kN is 0 and therefore the default, and ton is 1.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum PressureUnit
    {
        kN,
        ton  //吨力
    }
}
