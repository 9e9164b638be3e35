/*
 * Factory contract that LicenseApplication uses to obtain its IEnsureSafe checker at startup.
 */
namespace Ixdelia.E300T.License.Interfaces
{
    public interface IEnsureSafeLoadTragedy
    {
        IEnsureSafe LoadSafeTrangedy();
    }
}
