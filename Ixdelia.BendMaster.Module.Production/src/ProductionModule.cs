/*
 * Plugs the production screens into a Prism application. It registers the main production view for
 * navigation and each dialog under a string key, then places the main view in the "ContentRegion"
 * region once the module is initialized. Prism calls RegisterTypes before OnInitialized, so every
 * registration exists before any view is requested.
 */
using Ixdelia.BendMaster.Module.Production.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace Ixdelia.BendMaster.Module.Production
{
    public class ProductionModule : IModule
    {
        /// <summary>
        /// Injected by the container and kept only so OnInitialized can reach the region manager.
        /// </summary>
        private readonly IRegionManager _regionManager;
        public ProductionModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Registers the view for discovery, so it is created and shown whenever the region
            // named "ContentRegion" is created.
            _regionManager.RegisterViewWithRegion("ContentRegion", typeof(ProductionView));
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // 注册主界面
            containerRegistry.RegisterForNavigation<ProductionView, ViewModels.ProductionViewModel>();
            // 注册弹窗
            containerRegistry.RegisterDialog<ProductManagementView, ViewModels.ProductManagementViewModel>("ProductManagementView");
            // Each key must match the name passed to the dialog service when the dialog is opened.
            containerRegistry.RegisterDialog<ProductOrderSettingDialog, ViewModels.ProductOrderSettingDialogViewModel>("ProductOrderSettingDialog");
            containerRegistry.RegisterDialog<AddProduct, ViewModels.AddProductViewModel>("AddProduct");
            containerRegistry.RegisterDialog<AddOrChangeMoudle, ViewModels.AddOrChangeMoudleViewModel>("AddOrChangeMoudle");
            containerRegistry.RegisterDialog<SelectProductFolder, ViewModels.SelectProductFolderViewModel>("SelectProductFolder");
            containerRegistry.RegisterDialog<MaterialPicking, ViewModels.MaterialPickingViewModel>("MaterialPicking");
            containerRegistry.RegisterDialog<RobotBasicOperation, ViewModels.Robot.RobotBasicOperationViewModel>("RobotBasicOperation");
            containerRegistry.RegisterDialog<RobotInstruction, ViewModels.RobotInstructionViewModel>("RobotInstruction");
        }
    }
}
