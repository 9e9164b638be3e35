using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.E300T.UI.Controls;

/// <summary>
/// Button that shows a formatted parameter value; its command gets the Parameter in
/// CommandParameter and opens the keyboard for it.
/// </summary>
public class InputButton : Button
{
    static InputButton()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(InputButton), new FrameworkPropertyMetadata(typeof(InputButton)));
    }

    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(nameof(Value), typeof(object), typeof(InputButton), new PropertyMetadata(null));

    public object Value
    {
        get { return GetValue(ValueProperty); }
        set { SetValue(ValueProperty, value); }
    }
}
