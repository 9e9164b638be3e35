// Stand-in for Panuon.WPF.UI's Pagination (not served here): a previous/next pager over pages 1..MaxPage
// that raises CurrentPageChanged with the new page.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Panuon.WPF;

[assembly: XmlnsDefinition("https://opensource.panuon.com/wpf-ui", "Panuon.WPF.UI")]

namespace Panuon.WPF
{
    public delegate void SelectedValueChangedRoutedEventHandler<T>(object sender, SelectedValueChangedRoutedEventArgs<T> e);

    public class SelectedValueChangedRoutedEventArgs<T> : RoutedEventArgs
    {
        public SelectedValueChangedRoutedEventArgs(RoutedEvent routedEvent, T newValue) : base(routedEvent)
        {
            NewValue = newValue;
        }

        public T NewValue { get; }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
            => ((SelectedValueChangedRoutedEventHandler<T>)genericHandler)(genericTarget, this);
    }
}

namespace Panuon.WPF.UI
{
    public class Pagination : StackPanel
    {
        public static readonly DependencyProperty MaxPageProperty = DependencyProperty.Register(
            "MaxPage", typeof(int), typeof(Pagination), new PropertyMetadata(1, (d, e) => d.CoerceValue(CurrentPageProperty)));

        public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register(
            "CurrentPage", typeof(int), typeof(Pagination),
            new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentPageChanged, CoerceCurrentPage));

        public static readonly RoutedEvent CurrentPageChangedEvent = EventManager.RegisterRoutedEvent(
            "CurrentPageChanged", RoutingStrategy.Bubble, typeof(SelectedValueChangedRoutedEventHandler<int>), typeof(Pagination));

        public Pagination()
        {
            Orientation = Orientation.Horizontal;
            var previous = new Button { Content = "<", MinWidth = 40 };
            previous.Click += (s, e) => CurrentPage--;
            var page = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
            page.SetBinding(TextBlock.TextProperty, new MultiBinding
            {
                StringFormat = "{0} / {1}",
                Bindings = { new Binding(nameof(CurrentPage)) { Source = this }, new Binding(nameof(MaxPage)) { Source = this } }
            });
            var next = new Button { Content = ">", MinWidth = 40 };
            next.Click += (s, e) => CurrentPage++;
            Children.Add(previous);
            Children.Add(page);
            Children.Add(next);
        }

        public int MaxPage { get => (int)GetValue(MaxPageProperty); set => SetValue(MaxPageProperty, value); }

        public int CurrentPage { get => (int)GetValue(CurrentPageProperty); set => SetValue(CurrentPageProperty, value); }

        public event SelectedValueChangedRoutedEventHandler<int> CurrentPageChanged
        {
            add => AddHandler(CurrentPageChangedEvent, value);
            remove => RemoveHandler(CurrentPageChangedEvent, value);
        }

        static object CoerceCurrentPage(DependencyObject d, object value)
            => Math.Max(1, Math.Min((int)value, Math.Max(1, ((Pagination)d).MaxPage)));

        static void OnCurrentPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((Pagination)d).RaiseEvent(new SelectedValueChangedRoutedEventArgs<int>(CurrentPageChangedEvent, (int)e.NewValue));
    }
}
