/*
 * Three kinds: None (0), StandardDownMoudle (1) and ComplexDownMoudle (2).
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum DownMoudleType
    {
        None,
        StandardDownMoudle,
        ComplexDownMoudle
    }
}
