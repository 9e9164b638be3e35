/*
 * Four parameter categories numbered 0 to 3 in declaration order.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum ParameterType
    {
        NonCommunication,
        RealTime,
        MachineParameter,
        GeneralParamter
    }
}
