// Stand-in for Prism.Wpf's registrations and Prism.Unity's PrismApplication (Prism is not served here).
using System;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]

namespace Prism.Ioc
{
    public static class PrismRegistryExtensions
    {
        /// <summary>Registers a view (and its view model) under a name for RequestNavigate.</summary>
        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null)
        {
            ViewModelLocationProvider.Register(typeof(TView).ToString(), typeof(TViewModel));
            RegisterForNavigation<TView>(registry, name);
        }

        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
            => registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);

        /// <summary>Registers a dialog view (and its view model) under a name for the dialog service.</summary>
        public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry registry, string name = null)
            => RegisterForNavigation<TView, TViewModel>(registry, name);

        public static void RegisterDialog<TView>(this IContainerRegistry registry, string name = null)
            => RegisterForNavigation<TView>(registry, name);

        /// <summary>Registers the window that hosts dialogs, for each dialog-window interface it implements.</summary>
        public static void RegisterDialogWindow<TWindow>(this IContainerRegistry registry) where TWindow : Window
        {
            foreach (var contract in typeof(TWindow).GetInterfaces().Where(i => i.Name == "IDialogWindow"))
                registry.Register(contract, typeof(TWindow));
        }
    }
}

namespace Prism
{
    /// <summary>
    /// Start order: Startup is raised (base.OnStartup), then the view-model locator, then Initialize: container,
    /// module catalog, required types, RegisterTypes, ConfigureModuleCatalog, shell, modules; then OnInitialized shows the shell.
    /// </summary>
    public abstract class PrismApplicationBase : Application
    {
        IContainerExtension containerExtension;
        IModuleCatalog moduleCatalog;

        public IContainerProvider Container => containerExtension;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ConfigureViewModelLocator();
            Initialize();
            OnInitialized();
        }

        protected virtual void ConfigureViewModelLocator()
            => ViewModelLocationProvider.SetDefaultViewModelFactory(type => Container.Resolve(type));

        protected virtual void Initialize()
        {
            containerExtension = CreateContainerExtension();
            ContainerLocator.SetContainerExtension(containerExtension);
            moduleCatalog = CreateModuleCatalog();
            RegisterRequiredTypes(containerExtension);
            RegisterTypes(containerExtension);
            ConfigureModuleCatalog(moduleCatalog);
            // Unlike Prism, this start-up sets up no region adapter mappings or default region
            // behaviors, and it gives the shell no region manager. Regions add themselves to the
            // region navigator when their RegionName attached property is set.
            var shell = CreateShell();
            if (shell != null) MainWindow = shell;
            InitializeModules();
        }

        protected virtual void OnInitialized() => MainWindow?.Show();

        protected abstract IContainerExtension CreateContainerExtension();

        protected virtual IModuleCatalog CreateModuleCatalog() => new ModuleCatalog();

        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance(moduleCatalog);
            containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
            var regions = new Prism.Regions.RegionNavigator();
            containerRegistry.RegisterInstance<Prism.Regions.IRegionManager>(regions);
            containerRegistry.RegisterInstance<Prism.Navigation.Regions.IRegionManager>(regions);
            containerRegistry.RegisterSingleton<Prism.Services.Dialogs.IDialogService, Prism.Services.Dialogs.DialogService>();
            containerRegistry.RegisterSingleton<Prism.Dialogs.IDialogService, Prism.Dialogs.DialogService>();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog) { }

        protected abstract Window CreateShell();

        protected virtual void InitializeModules()
        {
            // Every module in the catalog is resolved and initialized here, in catalog order.
            // Prism runs modules through a module manager that honors module dependencies and
            // on-demand initialization; nothing here does either.
            moduleCatalog.Initialize();
            foreach (var type in moduleCatalog.Modules.ToList())
            {
                var module = (IModule)Container.Resolve(type);
                module.RegisterTypes(containerExtension);
                module.OnInitialized(Container);
            }
        }
    }
}

namespace Prism.Unity
{
    using Prism.Ioc;

    public abstract class PrismApplication : PrismApplicationBase
    {
        protected override IContainerExtension CreateContainerExtension() => new UnityContainerExtension();
    }
}
