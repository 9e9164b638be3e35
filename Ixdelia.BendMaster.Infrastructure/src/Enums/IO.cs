/*
 * Two-member enum in which Input is 0 and Output is 1 by default.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum IO
    {
        Input,
        Output
    }
}
