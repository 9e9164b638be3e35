namespace Ixdelia.E300T.Infrastructure.Enums
{
    /// <summary>
    /// 长度测量单位
    /// </summary>
    public enum LengthUnit
    {
        /// <summary>
        /// mm is 0 and is therefore the default unit.
        /// </summary>
        mm,
        inch
    }
}
