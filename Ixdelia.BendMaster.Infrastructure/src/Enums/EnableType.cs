/*
 * Explicitly numbered flag, with Disable as 0 and Enable as 1.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum EnableType
    {
        Disable = 0,
        Enable = 1
    }
}
