/*
 * Seven operation kinds numbered from Add at 0 to Copy at 6.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum OperationType
    {
        Add,
        Edit,
        Delete,
        Search,
        ChangeFolder,
        MoveFile,
        Copy
    }
}
