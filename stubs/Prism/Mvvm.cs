// Stand-in for Prism.Mvvm (Prism is not served here): BindableBase and the view-model locator.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>Finds a view's view model: X.Views.NameView → X.ViewModels.NameViewModel (or a registered pair).</summary>
    public static class ViewModelLocationProvider
    {
        static readonly Dictionary<string, Type> registered = new();
        static Func<Type, object> factory = Activator.CreateInstance;

        public static void SetDefaultViewModelFactory(Func<Type, object> viewModelFactory) => factory = viewModelFactory;

        public static void Register(string viewTypeName, Type viewModelType) => registered[viewTypeName] = viewModelType;

        public static Type GetViewModelType(Type viewType)
        {
            if (registered.TryGetValue(viewType.ToString(), out var type)) return type;
            var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
            name += name.EndsWith("View") ? "Model" : "ViewModel";
            return viewType.Assembly.GetType(name);
        }

        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContext)
        {
            var type = GetViewModelType(view.GetType());
            if (type != null) setDataContext(view, factory(type));
        }
    }

    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator), new PropertyMetadata(null, AutoWireChanged));

        public static bool? GetAutoWireViewModel(DependencyObject obj) => (bool?)obj.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(DependencyObject obj, bool? value) => obj.SetValue(AutoWireViewModelProperty, value);

        static void AutoWireChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is true && d is FrameworkElement element)
                ViewModelLocationProvider.AutoWireViewModelChanged(element, (v, vm) => ((FrameworkElement)v).DataContext = vm);
        }
    }
}
