namespace Ixdelia.BendMaster.License.Interfaces
{
    /// <summary>
    /// 授权核查函数
    /// </summary>
    public interface IEnsureSafe
    {
        /// <summary>
        /// 授权检查
        /// </summary>
        bool VerifyLicense();
    }
}
