/*
 * Four choices, Rename, OverWrite, NoCopy and None, valued 0 to 3 in declaration order.
 */
namespace Ixdelia.BendMaster.Infrastructure.ViewModelBase
{
    public enum FileRepeatHandleType
    { 
        Rename,OverWrite,NoCopy,None
    }
}
