/*
 * A menu control that exposes a collection of button elements and a content element for its
 * template to place.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.E300T.UI.Controls
{
    public class SecondaryMenu : Control
    {
        static SecondaryMenu()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SecondaryMenu), new FrameworkPropertyMetadata(typeof(SecondaryMenu)));
        }

        /// <summary>
        /// Buttons has no default in its metadata, so this check is true at construction, and each
        /// instance gets its own collection rather than one shared through a default value.
        /// </summary>
        public SecondaryMenu()
        {
            if (Buttons == null)
            {
                Buttons = new ObservableCollection<UIElement>();
            }
        }
        public static readonly DependencyProperty ButtonsProperty =
            DependencyProperty.Register(nameof(Buttons), typeof(ObservableCollection<UIElement>), typeof(SecondaryMenu));

        public ObservableCollection<UIElement> Buttons
        {
            get => (ObservableCollection<UIElement>)GetValue(ButtonsProperty);
            set => SetValue(ButtonsProperty, value);
        }

        /// <summary>
        /// Control itself has no Content property, so this one is declared here and typed as
        /// UIElement.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register(nameof(Content), typeof(UIElement), typeof(SecondaryMenu));

        public UIElement Content
        {
            get => (UIElement)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }
    }
}
