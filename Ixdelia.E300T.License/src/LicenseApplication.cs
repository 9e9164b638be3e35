/*
 * Base Prism application that runs a license check when WPF raises Startup. OnLoadSafeTragedy
 * picks a factory, the factory yields an IEnsureSafe, and that checker's result is published
 * through EnsureSafeEvent. A null factory or any exception publishes false, so handlers must be
 * attached before Startup fires to see the result.
 */
using Ixdelia.E300T.License.DefaultEnsureSafe;
using Ixdelia.E300T.License.Interfaces;
using Prism.Unity;
using System;
using System.Windows;

namespace Ixdelia.E300T.License
{
    public abstract class LicenseApplication : PrismApplication
    {
        public bool NeedEnsureSafe { get; set; } = true;

        protected IEnsureSafeLoadTragedy EnsureSafeLoadTragedy;

        protected IEnsureSafe EnsureSafe;

        public event Action<bool> EnsureSafeEvent;

        public LicenseApplication()
        {
            Startup += SafeApplication_Startup;
        }

        private void SafeApplication_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                // Subclasses override this to supply another factory; leaving the field null makes
                // the check report false.
                OnLoadSafeTragedy();
                if (EnsureSafeLoadTragedy != null)
                {
                    EnsureSafe = EnsureSafeLoadTragedy.LoadSafeTrangedy();
                    var needVerfity = EnsureSafe.VerifyLicense();
                    EnsureSafeEvent?.Invoke(needVerfity);
                }
                else
                {
                    EnsureSafeEvent?.Invoke(false);
                }
            }
            catch (Exception)
            {
                EnsureSafeEvent?.Invoke(false);
            }
        }

        protected virtual void OnLoadSafeTragedy()
        {
            EnsureSafeLoadTragedy = new DefaultEnsureSafeLoadTragedy();
        }
    }
}
