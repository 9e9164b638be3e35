/*
 * Enumerates fourteen machine states, covering running and stopping, calibration, debug and step
 * modes, back gauge and Y axis servo power, and robot communication failure.
 */
namespace Ixdelia.BendMaster.UI.Components
{
    public enum MachineStatus
    {
        Running,
        WaitingForData,
        NotCalibrated,
        NotInDebugMode,
        NotInStepMode,
        BackGauge_ServoOFF,
        BackGauge_ServoON,
        YAxis_ServoOFF,
        YAxis_ServoON,
        ReadyToRun,
        RobotCommFailed,
        ManualStepRun,
        Stopped,
        ManualOffLineMode,
    }
}
