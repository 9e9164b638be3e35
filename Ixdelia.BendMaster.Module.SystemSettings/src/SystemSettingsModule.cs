/*
 * Prism module for the system settings screen: RegisterTypes maps SystemSettingsView to
 * SystemSettingsViewModel for navigation, and OnInitialized, which Prism calls after registration,
 * shows that view in the region named ContentRegion.
 */
using Ixdelia.BendMaster.Module.SystemSettings.ViewModels;
using Ixdelia.BendMaster.Module.SystemSettings.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace Ixdelia.BendMaster.Module.SystemSettings
{
    public class SystemSettingsModule : IModule
    {
        private readonly IRegionManager _regionManager;
        public SystemSettingsModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // The region name must match a region the shell defines.
            _regionManager.RegisterViewWithRegion("ContentRegion", typeof(SystemSettingsView));
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<SystemSettingsView, SystemSettingsViewModel>();
        }
    }
}
