namespace Ixdelia.E300T.Infrastructure.ViewModelBase;
/// <summary>
/// Choice for when a target file already exists. None means no choice was made.
/// </summary>
public enum FileRepeatHandleType
{
    /// <summary>
    /// 重命名
    /// </summary>
    Rename,
    /// <summary>
    /// 覆盖目标文件
    /// </summary>
    OverWrite,
    /// <summary>
    /// 不复制
    /// </summary>
    NoCopy,
    /// <summary>
    /// 没有处理
    /// </summary>
    None,
}
