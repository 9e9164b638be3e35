namespace Ixdelia.E300T.Infrastructure.Models
{
    public enum EditOrRead
    {
        None,   //空
        Edit,  //可编辑
        Read   //只读
    }
}
