// Stand-in for Prism.Modularity (Prism is not served here): module catalogs and IModule.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }

    public interface IModuleCatalog
    {
        IEnumerable<Type> Modules { get; }

        IModuleCatalog AddModule(Type moduleType);

        void Initialize();
    }

    public class ModuleCatalog : IModuleCatalog
    {
        readonly List<Type> modules = new();

        public IEnumerable<Type> Modules => modules;

        public IModuleCatalog AddModule(Type moduleType)
        {
            // A type already in the catalog is silently skipped here. Prism's catalog instead
            // rejects duplicate module names with DuplicateModuleException when it is validated.
            if (!modules.Contains(moduleType)) modules.Add(moduleType);
            return this;
        }

        public virtual void Initialize() { }
    }

    /// <summary>Adds every IModule found in the assemblies of a folder.</summary>
    public class DirectoryModuleCatalog : ModuleCatalog
    {
        public string ModulePath { get; set; }

        public override void Initialize()
        {
            if (!Directory.Exists(ModulePath)) return;
            foreach (var file in Directory.GetFiles(ModulePath, "*.dll"))
                foreach (var type in Assembly.LoadFrom(file).GetExportedTypes().Where(t => typeof(IModule).IsAssignableFrom(t) && !t.IsAbstract))
                    AddModule(type);
        }
    }

    public static class ModuleCatalogExtensions
    {
        public static IModuleCatalog AddModule<T>(this IModuleCatalog catalog) where T : IModule => catalog.AddModule(typeof(T));
    }
}
