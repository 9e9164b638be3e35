/*
 * Adds the status monitor to a Prism shell by registering its navigable view and two dialogs, then
 * placing the monitor view in the region named ContentRegion.
 */
using Ixdelia.BendMaster.Module.StatusMonitor.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace Ixdelia.BendMaster.Module.StatusMonitor;

public class StatusMonitorModule : IModule
{

    private readonly IRegionManager _regionManager;
    public StatusMonitorModule(IRegionManager regionManager)
    {
        _regionManager = regionManager;
    }
    public void OnInitialized(IContainerProvider containerProvider)
    {
        // Prism calls this after RegisterTypes, so the view type is already registered when the
        // region creates it.
        _regionManager.RegisterViewWithRegion("ContentRegion", typeof(Views.StatusMonitorView));
    }
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterForNavigation<StatusMonitorView>();
        containerRegistry.RegisterDialog<MonitorParameterView>();
        containerRegistry.RegisterDialog<DigitalOutputActionView>();
    }
}
