/*
 * Supplies the default license checker: each call returns a new DefaultEnsureSafe, which
 * LicenseApplication uses unless a subclass overrides OnLoadSafeTragedy.
 */
using Ixdelia.BendMaster.License.Interfaces;

namespace Ixdelia.BendMaster.License.DefaultEnsureSafe
{
    /// <summary>
    /// 默认授权检测函数加载
    /// </summary>
   public class DefaultEnsureSafeLoadTragedy : IEnsureSafeLoadTragedy
    {
        /// <summary>
        /// 默认加载方式
        /// </summary>
        /// <returns></returns>
        public IEnsureSafe LoadSafeTrangedy()
        {
            return new DefaultEnsureSafe();
        }
    }
}
