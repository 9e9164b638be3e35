/*
 * Defines servo power states and robot run states, each with an unknown fallback.
 */
namespace Ixdelia.BendMaster.UI.Components
{
    public enum ServoState
    {
        ServoOn,
        ServoOff,
        errStatus,
        UnknownStatus
    }
    public enum RobotStatus
    {
        Running,
        Paused,
        Stopped,
        UnknownStatus
    }
}
