namespace Ixdelia.BendMaster.Infrastructure.Models
{    /// <summary>
     /// 可编辑 or 可读
     /// </summary>
    public enum EditOrRead
    {
        /// <summary>
        /// None means neither editing nor reading has been chosen.
        /// </summary>
        None,
        Edit,
        Read
    }
}
