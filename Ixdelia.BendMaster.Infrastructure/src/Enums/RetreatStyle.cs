/*
 * Two retreat styles, NoWait (0, the default) and Wait (1).
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum RetreatStyle
    {
        NoWait,
        Wait
    }
}
