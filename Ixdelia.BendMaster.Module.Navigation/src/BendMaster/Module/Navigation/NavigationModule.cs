/*
 * Prism module for navigation. During registration it makes two dialogs available to the dialog
 * service under string names. Once initialized, it uses the region manager passed to its
 * constructor to attach NavigationView to the region named StatusRegion.
 */
using Ixdelia.BendMaster.Infrastructure;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Ixdelia.BendMaster.Module.Navigation.ViewModels;
using Ixdelia.BendMaster.Module.Navigation.Views;
using Ixdelia.E300T.Module.State.ViewModels;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using System.Reflection;

namespace Ixdelia.BendMaster.Module.Navigation
{
    public class NavigationModule : IModule
    {
        private readonly IRegionManager _regionManager;
        public NavigationModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // These names are the keys callers pass to the dialog service. AlarmPopup is backed by
            // AlarmPopupViewModel, which reads a CurrentAlarms parameter when opened.
            containerRegistry.RegisterDialog<AlarmPopup, AlarmPopupViewModel>("AlarmPopup");
            containerRegistry.RegisterDialog<RegisterLicenseInputView, RegisterLicenseInputViewModel>("RegisterLicenseInputView");
        }
        public void OnInitialized(IContainerProvider containerProvider)
        {
            _regionManager.RegisterViewWithRegion("StatusRegion", typeof(NavigationView));
        }
    }
}
