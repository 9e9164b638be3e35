// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served here): Behavior<T>, Interaction.Triggers/Behaviors,
// EventTrigger and InvokeCommandAction. All are Freezables, so bindings on them find the element's DataContext.
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>Something attached to an element: a behavior, a trigger or a trigger's action.</summary>
    public abstract class AttachedObject : Freezable
    {
        public DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// Attaching again just replaces the element and calls OnAttached once more; the library
        /// throws instead when an object already attached elsewhere is attached again, or when the
        /// element is not of the behavior's type.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    /// <summary>A collection that attaches its items to the element it belongs to, also items added later.</summary>
    public class AttachableCollection<T> : FreezableCollection<T> where T : AttachedObject
    {
        DependencyObject owner;

        public AttachableCollection() => ((INotifyCollectionChanged)this).CollectionChanged += OnChanged;

        internal void Attach(DependencyObject element)
        {
            owner = element;
            foreach (var item in this) item.Attach(element);
        }

        void OnChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (owner == null) return;
            if (e.OldItems != null) foreach (T item in e.OldItems) item.Detach();
            if (e.NewItems != null) foreach (T item in e.NewItems) item.Attach(owner);
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public class BehaviorCollection : AttachableCollection<Behavior> { }

    public class TriggerCollection : AttachableCollection<TriggerBase> { }

    public class TriggerActionCollection : AttachableCollection<TriggerAction> { }

    public abstract class Behavior : AttachedObject { }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    public abstract class TriggerAction : AttachedObject
    {
        /// <summary>
        /// Always invokes, as this stub has no IsEnabled; the library's TriggerAction skips
        /// disabled actions.
        /// </summary>
        internal void CallInvoke(object parameter) => Invoke(parameter);

        protected abstract void Invoke(object parameter);
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : AttachedObject
    {
        static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly(
            "Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata(null));

        protected TriggerBase() => SetValue(ActionsPropertyKey, new TriggerActionCollection());

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsPropertyKey.DependencyProperty);

        protected override void OnAttached() => Actions.Attach(AssociatedObject);

        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions) action.CallInvoke(parameter);
        }
    }

    /// <summary>Runs its actions, with the event's arguments, each time the named event of the element is raised.</summary>
    public class EventTrigger : TriggerBase
    {
        Delegate handler;

        public string EventName { get; set; } = "Loaded";

        /// <summary>
        /// Listens only on the element itself; the library's EventTrigger can also take its source
        /// from SourceName or SourceObject.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            var info = AssociatedObject.GetType().GetEvent(EventName)
                ?? throw new ArgumentException($"{AssociatedObject.GetType().Name} has no event {EventName}");
            handler = Delegate.CreateDelegate(info.EventHandlerType, this, typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            info.AddEventHandler(AssociatedObject, handler);
        }

        protected override void OnDetaching() => AssociatedObject.GetType().GetEvent(EventName)?.RemoveEventHandler(AssociatedObject, handler);

        void OnEvent(object sender, EventArgs e) => InvokeActions(e);
    }

    /// <summary>Executes a command: with CommandParameter when set, else with the event's arguments when asked to.</summary>
    public class InvokeCommandAction : TriggerAction
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command", typeof(ICommand), typeof(InvokeCommandAction));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            "CommandParameter", typeof(object), typeof(InvokeCommandAction));

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public bool PassEventArgsToCommand { get; set; }

        protected override void Invoke(object parameter)
        {
            // Passes the raw event arguments; the library can first convert them through
            // EventArgsConverter or EventArgsParameterPath, which this stub lacks.
            var argument = CommandParameter ?? (PassEventArgsToCommand ? parameter : null);
            if (Command?.CanExecute(argument) == true) Command.Execute(argument);
        }
    }

    /// <summary>Owner of the attached Triggers and Behaviors collections used in XAML.</summary>
    public static class Interaction
    {
        static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        public static TriggerCollection GetTriggers(DependencyObject obj) => Get<TriggerCollection, TriggerBase>(obj, TriggersProperty);

        public static BehaviorCollection GetBehaviors(DependencyObject obj) => Get<BehaviorCollection, Behavior>(obj, BehaviorsProperty);

        static TCollection Get<TCollection, TItem>(DependencyObject obj, DependencyProperty property)
            where TCollection : AttachableCollection<TItem>, new() where TItem : AttachedObject
        {
            if (obj.GetValue(property) is TCollection found) return found;
            var collection = new TCollection();
            obj.SetValue(property, collection);
            collection.Attach(obj);
            return collection;
        }
    }
}
