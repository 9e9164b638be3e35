/*
 * Factory contract that produces the license checker run at application startup.
 */
namespace Ixdelia.BendMaster.License.Interfaces
{
    /// <summary>
    /// 授权检查加载函数
    /// </summary>
    public interface IEnsureSafeLoadTragedy
    {
        IEnsureSafe LoadSafeTrangedy();
    }
}
