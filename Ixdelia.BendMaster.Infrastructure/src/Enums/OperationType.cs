namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    /// <summary>
    /// OperationModes
    /// </summary>
    public enum OperationType:int
    {
        /// <summary>
        /// Add
        /// </summary>
        Add,
        /// <summary>
        /// Edit
        /// </summary>
        Edit,
        /// <summary>
        /// Delete
        /// </summary>
        Delete,
        /// <summary>
        /// 查找
        /// </summary>
        Search,
        /// <summary>
        /// 更改父目录
        /// </summary>
        ChangeFolder,
        /// <summary>
        /// 移动文件
        /// </summary>
        MoveFile,
        /// <summary>
        /// 拷贝
        /// </summary>
        Copy,
        /// <summary>
        /// 保存
        /// </summary>
        Save,
    }
}
