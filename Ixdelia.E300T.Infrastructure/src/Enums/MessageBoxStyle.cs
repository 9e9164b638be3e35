/*
 * Five message box styles numbered from Confirm at 0 to Tip at 4.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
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
