// Stand-in for Prism's dialog service (Prism 8: Prism.Services.Dialogs; Prism 9: Prism.Dialogs); Prism is not served here.
// A dialog is a view registered by name; its view model is auto-wired, opened with the parameters and shown in the
// registered dialog window; the view model closes it through RequestClose.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Common
{
    public class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> entries = new();

        /// <summary>
        /// Adding a key that already exists replaces its value here. Prism's parameters append to a
        /// list, so a repeated key is stored as a second entry.
        /// </summary>
        public void Add(string key, object value) => entries[key] = value;

        public bool ContainsKey(string key) => entries.ContainsKey(key);

        /// <summary>The value under the key, or the type's default when the key is absent.</summary>
        public T GetValue<T>(string key) => TryGetValue(key, out T value) ? value : default;

        public bool TryGetValue<T>(string key, out T value)
        {
            value = default;
            if (!entries.TryGetValue(key, out var found)) return false;
            if (found is T typed) value = typed;
            else if (found != null) value = (T)Convert.ChangeType(found, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
            return true;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal static class DialogHost
    {
        /// <summary>Creates the named view with its view model and the registered window that will host it.</summary>
        internal static (FrameworkElement view, object viewModel, Window window) Create(string name, Type windowType)
        {
            var view = (FrameworkElement)ContainerLocator.Container.Resolve(typeof(object), name);
            if (view.DataContext == null)
                ViewModelLocationProvider.AutoWireViewModelChanged(view, (v, vm) => ((FrameworkElement)v).DataContext = vm);
            var window = (Window)ContainerLocator.Container.Resolve(windowType);
            window.Content = view;
            window.DataContext = view.DataContext;
            // The owner here is the application's main window, and only once it is loaded. Prism's
            // dialog service uses the currently active window instead.
            if (Application.Current?.MainWindow is Window main && main != window && main.IsLoaded) window.Owner = main;
            return (view, view.DataContext, window);
        }

        internal static void Open(Window window, bool modal, Func<bool> canClose, Action closed)
        {
            window.Closing += (s, e) => e.Cancel = !canClose();
            window.Closed += (s, e) => { closed(); window.Content = null; };
            if (modal) window.ShowDialog(); else window.Show();
        }
    }
}

namespace Prism.Services.Dialogs
{
    using Prism.Common;

    public enum ButtonResult { OK = 1, Cancel = 2, Abort = 3, Yes = 6, No = 7 }

    public interface IDialogParameters
    {
        bool ContainsKey(string key);

        T GetValue<T>(string key);
    }

    public class DialogParameters : ParametersBase, IDialogParameters
    {
    }

    public interface IDialogResult
    {
        IDialogParameters Parameters { get; }

        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult() { }

        public DialogResult(ButtonResult result) => Result = result;

        public DialogResult(ButtonResult result, IDialogParameters parameters) : this(result) => Parameters = parameters;

        public IDialogParameters Parameters { get; private set; } = new DialogParameters();

        public ButtonResult Result { get; private set; }
    }

    public interface IDialogAware
    {
        string Title { get; }

        event Action<IDialogResult> RequestClose;

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }

    public interface IDialogWindow
    {
        IDialogResult Result { get; set; }
    }

    public interface IDialogService
    {
        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback);

        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public class DialogService : IDialogService
    {
        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback) => Open(name, parameters, callback, false);

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback) => Open(name, parameters, callback, true);

        static void Open(string name, IDialogParameters parameters, Action<IDialogResult> callback, bool modal)
        {
            var (_, viewModel, window) = DialogHost.Create(name, typeof(IDialogWindow));
            var aware = (IDialogAware)viewModel;
            var dialogWindow = (IDialogWindow)window;
            window.Title = aware.Title;
            Action<IDialogResult> requestClose = r => { dialogWindow.Result = r; window.Close(); };
            aware.RequestClose += requestClose;
            aware.OnDialogOpened(parameters ?? new DialogParameters());
            DialogHost.Open(window, modal, aware.CanCloseDialog, () =>
            {
                aware.RequestClose -= requestClose;
                aware.OnDialogClosed();
                callback?.Invoke(dialogWindow.Result ?? new DialogResult());
            });
        }
    }
}

namespace Prism.Dialogs
{
    using Prism.Common;

    public enum ButtonResult { None = 0, OK = 1, Cancel = 2, Abort = 3, Yes = 6, No = 7 }

    public interface IDialogParameters
    {
        T GetValue<T>(string key);
    }

    public class DialogParameters : ParametersBase, IDialogParameters
    {
    }

    public interface IDialogResult
    {
        IDialogParameters Parameters { get; }

        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult() { }

        public DialogResult(ButtonResult result) => Result = result;

        public DialogResult(ButtonResult result, IDialogParameters parameters) : this(result) => Parameters = parameters;

        public IDialogParameters Parameters { get; private set; } = new DialogParameters();

        public ButtonResult Result { get; private set; }
    }

    /// <summary>Handed to a view model by the dialog service; invoking it closes the dialog with the result.</summary>
    public struct DialogCloseListener
    {
        readonly Action<IDialogResult> callback;

        internal DialogCloseListener(Action<IDialogResult> callback) => this.callback = callback;

        public void Invoke(IDialogResult result) => callback?.Invoke(result);

        public void Invoke(ButtonResult result = ButtonResult.None) => Invoke(new DialogResult(result));
    }

    public interface IDialogAware
    {
        DialogCloseListener RequestClose { get; }

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }

    public interface IDialogWindow
    {
        IDialogResult Result { get; set; }
    }

    public interface IDialogService
    {
        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback);

        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public class DialogService : IDialogService
    {
        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback) => Open(name, parameters, callback, false);

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback) => Open(name, parameters, callback, true);

        static void Open(string name, IDialogParameters parameters, Action<IDialogResult> callback, bool modal)
        {
            var (_, viewModel, window) = DialogHost.Create(name, typeof(IDialogWindow));
            var aware = (IDialogAware)viewModel;
            var dialogWindow = (IDialogWindow)window;
            SetListener(aware, new DialogCloseListener(r => { dialogWindow.Result = r; window.Close(); }));
            aware.OnDialogOpened(parameters ?? new DialogParameters());
            DialogHost.Open(window, modal, aware.CanCloseDialog, () =>
            {
                aware.OnDialogClosed();
                callback?.Invoke(dialogWindow.Result ?? new DialogResult());
            });
        }

        /// <summary>Stores the listener in the view model's DialogCloseListener field(s), as Prism 9 does.</summary>
        internal static void SetListener(object viewModel, DialogCloseListener listener)
        {
            for (var type = viewModel.GetType(); type != null; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => f.FieldType == typeof(DialogCloseListener)))
                    field.SetValue(viewModel, listener);
        }
    }
}
