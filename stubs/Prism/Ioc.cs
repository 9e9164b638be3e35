// Stand-in for Prism.Ioc and Prism.Unity's container extension (Prism is not served here), over the Unity container.
using System;
using Unity;
using Unity.Lifetime;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, string name);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry Register(Type from, Type to);

        IContainerRegistry Register(Type from, Type to, string name);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }

    public static class ContainerLocator
    {
        public static IContainerProvider Container { get; private set; }

        public static void SetContainerExtension(IContainerExtension container) => Container = container;
    }

    public static class ContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
    }

    public static class ContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry registry, TInterface instance)
            => registry.RegisterInstance(typeof(TInterface), instance);

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
            => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry)
            => registry.RegisterSingleton(typeof(T), typeof(T));
    }
}

namespace Prism.Unity
{
    using Prism.Ioc;

    public class UnityContainerExtension : IContainerExtension
    {
        public IUnityContainer Instance { get; }

        public UnityContainerExtension() : this(new UnityContainer()) { }

        public UnityContainerExtension(IUnityContainer container)
        {
            Instance = container;
            Instance.RegisterInstance<IContainerProvider>(this);
            Instance.RegisterInstance<IContainerRegistry>(this);
            Instance.RegisterInstance<IContainerExtension>(this);
        }

        /// <summary>
        /// A failed resolution surfaces as Unity's own exception here. Prism's container extension
        /// wraps such failures in ContainerResolutionException.
        /// </summary>
        public object Resolve(Type type) => Instance.Resolve(type);

        public object Resolve(Type type, string name) => Instance.Resolve(type, name);

        public IContainerRegistry RegisterInstance(Type type, object instance) { Instance.RegisterInstance(type, instance); return this; }

        public IContainerRegistry RegisterSingleton(Type from, Type to) { Instance.RegisterSingleton(from, to); return this; }

        public IContainerRegistry Register(Type from, Type to) { Instance.RegisterType(from, to); return this; }

        public IContainerRegistry Register(Type from, Type to, string name) { Instance.RegisterType(from, to, name); return this; }
    }
}
