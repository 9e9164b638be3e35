/*
 * Five message box styles, Confirm through Tip, numbered 0 to 4 in declaration order.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum MessageBoxStyle
    {
        Confirm,
        Warn,
        Success,
        Fail,
        Tip
    }
}
