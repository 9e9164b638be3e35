namespace Ixdelia.E300T.Infrastructure.Enums
{
    /// <summary>
    /// Direction of a file transfer, either import or export.
    /// </summary>
    public enum IOType
    {
        /// <summary>
        /// 导入
        /// </summary>
        Import,

        /// <summary>
        /// 导出
        /// </summary>
        Export
    }
}
