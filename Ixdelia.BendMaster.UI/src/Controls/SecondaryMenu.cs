/*
 * Control holding a collection of button elements and a separate content element, both exposed as
 * dependency properties so they can be set or bound.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class SecondaryMenu : Control
    {
        public static readonly DependencyProperty ButtonsProperty =
            DependencyProperty.Register("Buttons", typeof(ObservableCollection<UIElement>), typeof(SecondaryMenu), new PropertyMetadata(null));

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(UIElement), typeof(SecondaryMenu), new PropertyMetadata(null));

        public SecondaryMenu()
        {
            // The metadata default is null, so each instance gets its own collection here. A
            // collection given as the metadata default would be shared by every instance.
            if (Buttons == null)
            {
                Buttons = new ObservableCollection<UIElement>();
            }
        }

        public ObservableCollection<UIElement> Buttons
        {
            get { return (ObservableCollection<UIElement>)GetValue(ButtonsProperty); }
            set { SetValue(ButtonsProperty, value); }
        }

        public UIElement Content
        {
            get { return (UIElement)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
    }
}
