/*
 * Three punch kinds, with STANDARD_PUNCH as 0 and therefore the default value.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum PunchType
    {
        STANDARD_PUNCH,
        STANDARD_HEM_PUNCH,
        STANDARD_AIR_HEM_PUNCH
    }
}
