/*
 * Selects FirstFinger (0, the default) or SecondFinger (1).
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum StopFingerLevel
    {
        FirstFinger,
        SecondFinger
    }
}
