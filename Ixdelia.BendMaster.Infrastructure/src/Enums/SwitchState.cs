/*
 * Off and On are valued 0 and 1, so the default state is Off.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum SwitchState
    {
        Off,
        On
    }
}
