/*
 * Four parameter categories, NonCommunication through GeneralParamter, numbered 0 to 3.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum ParameterType
    {
        NonCommunication,
        RealTime,
        MachineParameter,
        GeneralParamter
    }
}
