// Stand-in for Prism's regions (Prism 8: Prism.Regions; Prism 9: Prism.Navigation.Regions); Prism is not served here.
// A region is a ContentControl named with RegionManager.RegionName; navigation puts the named view into it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Navigation.Regions
{
    public interface IRegionManager
    {
        void RequestNavigate(string regionName, string source);

        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }
}

namespace Prism.Regions
{
    public interface IRegionManager : Prism.Navigation.Regions.IRegionManager
    {
    }

    public class NavigationContext
    {
        public NavigationContext(Uri uri) => Uri = uri;

        public Uri Uri { get; }
    }

    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    /// <summary>Owner of the attached RegionName property used in XAML.</summary>
    public static class RegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, (d, e) =>
                ((RegionNavigator)ContainerLocator.Container.Resolve<IRegionManager>()).AddRegion((string)e.NewValue, d)));

        public static string GetRegionName(DependencyObject obj) => (string)obj.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject obj, string value) => obj.SetValue(RegionNameProperty, value);
    }

    /// <summary>The region manager registered in the container for both Prism shapes.</summary>
    public class RegionNavigator : IRegionManager
    {
        readonly Dictionary<string, object> hosts = new();
        readonly Dictionary<string, List<object>> views = new();
        readonly Dictionary<string, List<Type>> pending = new();

        internal void AddRegion(string regionName, object host)
        {
            hosts[regionName] = host;
            if (pending.Remove(regionName, out var types))
                foreach (var type in types) Activate(regionName, CreateView(type.Name, type), true);
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (hosts.ContainsKey(regionName)) Activate(regionName, CreateView(viewType.Name, viewType), true);
            else (pending.TryGetValue(regionName, out var list) ? list : pending[regionName] = new()).Add(viewType);
            return this;
        }

        Prism.Navigation.Regions.IRegionManager Prism.Navigation.Regions.IRegionManager.RegisterViewWithRegion(string regionName, Type viewType)
            => RegisterViewWithRegion(regionName, viewType);

        public void RequestNavigate(string regionName, string source)
        {
            if (!hosts.ContainsKey(regionName)) return;
            var context = new NavigationContext(new Uri(source, UriKind.RelativeOrAbsolute));
            // Each region host is cast to ContentControl, so a region placed on an ItemsControl or
            // Selector fails at this cast. Prism supports those hosts through its region adapters.
            var host = (ContentControl)hosts[regionName];
            if (AwareOf(host.Content) is INavigationAware from) from.OnNavigatedFrom(context);
            // An existing view is reused only when its type name equals the navigation source. A
            // view registered under a different name is resolved anew on every navigation, whereas
            // Prism also matches views by the type registered under that name.
            var view = (views.TryGetValue(regionName, out var list) ? list : new List<object>())
                .FirstOrDefault(v => v.GetType().Name == source && (AwareOf(v)?.IsNavigationTarget(context) ?? true))
                ?? CreateView(source, null);
            Activate(regionName, view);
            AwareOf(view)?.OnNavigatedTo(context);
        }

        static INavigationAware AwareOf(object view) => view as INavigationAware ?? (view as FrameworkElement)?.DataContext as INavigationAware;

        static object CreateView(string name, Type type)
        {
            var view = type != null ? ContainerLocator.Container.Resolve(type) : ContainerLocator.Container.Resolve(typeof(object), name);
            if (view is FrameworkElement element && element.DataContext == null)
                ViewModelLocationProvider.AutoWireViewModelChanged(element, (v, vm) => ((FrameworkElement)v).DataContext = vm);
            return view;
        }

        /// <summary>Adds the view to the region and shows it; a view registered with the region shows only when the region is empty, as in Prism.</summary>
        void Activate(string regionName, object view, bool onlyIfEmpty = false)
        {
            var list = views.TryGetValue(regionName, out var l) ? l : views[regionName] = new();
            if (!list.Contains(view)) list.Add(view);
            var host = (ContentControl)hosts[regionName];
            if (!onlyIfEmpty || host.Content == null) host.Content = view;
        }
    }
}
