/*
 * Die kinds STANDARD_DIE and STANDARD_HEM_DIE, valued 0 and 1 by default.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum DieType
    {
        STANDARD_DIE,
        STANDARD_HEM_DIE
    }
}
