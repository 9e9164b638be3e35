/*
 * Two connection kinds; ModbusTCP is 0 and therefore the default value.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum ConnectionType
    {
        ModbusTCP,
        PCMotion
    }
}
