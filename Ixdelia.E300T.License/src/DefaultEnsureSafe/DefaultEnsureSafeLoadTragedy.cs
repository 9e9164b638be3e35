/*
 * Supplies LicenseApplication with a fresh DefaultEnsureSafe on every call.
 */
using Ixdelia.E300T.License.Interfaces;

namespace Ixdelia.E300T.License.DefaultEnsureSafe
{
    public class DefaultEnsureSafeLoadTragedy : IEnsureSafeLoadTragedy
    {
        public IEnsureSafe LoadSafeTrangedy()
        {
            return new DefaultEnsureSafe();
        }
    }
}
