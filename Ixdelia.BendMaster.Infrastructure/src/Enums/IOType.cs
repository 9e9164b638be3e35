/*
 * Import and Export, taking default values 0 and 1 respectively.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum IOType
    {
        Import,
        Export
    }
}
