/*
 * Contract for the startup license check, where VerifyLicense reports pass or fail.
 */
namespace Ixdelia.E300T.License.Interfaces
{
    public interface IEnsureSafe
    {
        bool VerifyLicense();
    }
}
