/*
 * A button that runs its inherited Command on mouse release, but only after a press has been
 * recorded on the same control. OnMouseDown and OnMouseUp replace the base handlers without
 * calling them, and a private flag links the two calls. The other properties, including
 * ClickCommandParameter, are values for the style; execution uses Command and CommandParameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.E300T.UI.Controls;

public class PngButton : Button
{
    static PngButton()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(PngButton), new FrameworkPropertyMetadata(typeof(PngButton)));
    }

    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        // Set by a press of any mouse button. The base handler is not called.
        _isSelfMouseDown = true;
    }

    protected override void OnMouseUp(MouseButtonEventArgs e)
    {
        // Both checks must pass: a recorded press and a CanExecute of true for CommandParameter.
        // The flag is cleared after the command runs.
        if (Command?.CanExecute(CommandParameter) == true && _isSelfMouseDown == true)
        {
            Command?.Execute(CommandParameter);
            _isSelfMouseDown = false;
        }
    }

    public static readonly DependencyProperty ClickCommandParameterProperty =
        DependencyProperty.Register(nameof(ClickCommandParameter), typeof(object), typeof(PngButton), new PropertyMetadata());
    public static readonly DependencyProperty IconTextProperty =
        DependencyProperty.Register(nameof(IconText), typeof(string), typeof(PngButton), new PropertyMetadata());
    public static readonly DependencyProperty DisplayContentProperty =
        DependencyProperty.Register(nameof(DisplayContent), typeof(string), typeof(PngButton), new PropertyMetadata());
    public static readonly DependencyProperty DisplayValueProperty =
        DependencyProperty.Register(nameof(DisplayValue), typeof(object), typeof(PngButton), new PropertyMetadata());
    /// <summary>
    /// Defaults to Collapsed until it is set or bound.
    /// </summary>
    public static readonly DependencyProperty StarVisibilityProperty =
      DependencyProperty.Register(nameof(StarVisibility), typeof(Visibility), typeof(PngButton), new PropertyMetadata(Visibility.Collapsed));


    public object ClickCommandParameter
    {
        get { return GetValue(ClickCommandParameterProperty); }
        set { SetValue(ClickCommandParameterProperty, value); }
    }
    /// <summary>
    /// 图标文本
    /// </summary>
    public string IconText
    {
        get { return (string)GetValue(IconTextProperty); }
        set { SetValue(IconTextProperty, value); }
    }
    /// <summary>
    /// 显示内容
    /// </summary>
    public string DisplayContent
    {
        get { return (string)GetValue(DisplayContentProperty); }
        set { SetValue(DisplayContentProperty, value); }
    }
    /// <summary>
    /// 显示数值
    /// </summary>
    public object DisplayValue
    {
        get { return GetValue(DisplayValueProperty); }
        set { SetValue(DisplayValueProperty, value); }
    }

    public Visibility StarVisibility
    {
        get { return (Visibility)GetValue(StarVisibilityProperty); }
        set { SetValue(StarVisibilityProperty, value); }
    }

    private bool _isSelfMouseDown = false;
}
