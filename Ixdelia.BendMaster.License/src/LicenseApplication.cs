/*
 * Base Prism application that runs a license check when WPF raises Startup and reports the outcome
 * through EnsureSafeEvent. The constructor subscribes the handler. The handler calls the
 * overridable OnLoadSafeTragedy to choose a factory, builds the checker from it and raises the
 * event with the checker's result.
 */
using Ixdelia.BendMaster.License.DefaultEnsureSafe;
using Ixdelia.BendMaster.License.Interfaces;
using Ixdelia.BendMaster.License;
using System;
using System.Windows;

namespace Ixdelia.BendMaster.License
{
    /// <summary>
    /// 提供授权检查的App
    /// </summary>
    public abstract class LicenseApplication : Prism.Unity.PrismApplication
    {
        public bool NeedEnsureSafe { set; get; } = true;

        #region Field

        #region Protected

        protected IEnsureSafeLoadTragedy EnsureSafeLoadTragedy;

        protected IEnsureSafe EnsureSafe;

        #endregion Protected

        #endregion Field

        #region Event

        /// <summary>
        /// 授权检查结果事件
        /// </summary>
        public event Action<bool> EnsureSafeEvent;

        #endregion Event

        public LicenseApplication() : base()
        {
            this.Startup += SafeApplication_Startup;
        }

        /// <summary>
        /// 启动时进行授权检查
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SafeApplication_Startup(object sender, StartupEventArgs e)
        {
            // Any exception is reported as false instead of stopping startup, including file or
            // decryption errors that VerifyLicense lets escape.
            try
            {
                OnLoadSafeTragedy();
                if (EnsureSafeLoadTragedy != null)
                {
                    EnsureSafe = EnsureSafeLoadTragedy.LoadSafeTrangedy();
                    // Handlers attached after Startup has fired miss this result.
                    EnsureSafeEvent?.Invoke(EnsureSafe.VerifyLicense());
                }
                else
                {
                    // A subclass override that leaves the factory null is treated as unlicensed.
                    EnsureSafeEvent?.Invoke(false);
                }
            }
            catch (Exception ex)
            {
                EnsureSafeEvent?.Invoke(false);
            }
        }

        #region 虚方法

        /// <summary>
        /// 授权检查加载方式
        /// </summary>
        protected virtual void OnLoadSafeTragedy()
        {
            EnsureSafeLoadTragedy = new DefaultEnsureSafeLoadTragedy();
        }

        #endregion 虚方法
    }
}
