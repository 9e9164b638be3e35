/*
 * Status values run, pause, stop, error and unknown; IBendingMachine holds this type as nullable.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum BendingMachineStatus
    {
        MachineRun,
        MachinePause,
        MachineStop,
        Error,
        Unknown
    }
}
