using Ixdelia.BendMaster.Module.ProductionStates.ViewModels;
using Ixdelia.BendMaster.Module.ProductionStates.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace Ixdelia.BendMaster.Module.ProductionStates
{
    /// <summary>
    /// Prism module for the statistics screen: it registers the view for navigation.
    /// </summary>
    public class ProductionStatesModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<ProductionStatsView, ProductionStatsViewModel>();
        }
    }
}
