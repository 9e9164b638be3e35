/*
 * Connection kinds with fixed values: ModbusTCP is 0 and PCMotion is 1.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum ConnectionType
    {
        ModbusTCP = 0,

        PCMotion = 1
    }
}
