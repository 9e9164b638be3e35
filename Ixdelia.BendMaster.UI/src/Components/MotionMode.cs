/*
 * Motion modes numbered from 1, so step is 1 and Unknown is 4.
 */
namespace Ixdelia.BendMaster.UI.Components
{
    public enum MotionMode
    {
        step = 1,
        sustain,
        errRunMode,
        Unknown
    }
}
