/*
 * Two-member enum, Items and Index, taking default values 0 and 1.
 */
namespace Ixdelia.BendMaster.Infrastructure.Attributes
{
    public enum  EnumType
    {
        Items,
        Index
    }
}
