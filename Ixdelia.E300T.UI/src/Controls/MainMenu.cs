/*
 * A menu entry control that shows an icon string, text and a selected flag through its default
 * style, and turns a mouse press into a command call. Selection is not toggled here; Selected
 * changes only when the owner sets or binds it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.E300T.UI.Controls;

/// <summary>
/// 主菜单项
/// </summary>
public class MainMenu : Control
{
    static MainMenu()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(MainMenu), new FrameworkPropertyMetadata(typeof(MainMenu)));
    }

    /// <summary>
    /// Null by default; with no command bound, a press is ignored.
    /// </summary>
    public static readonly DependencyProperty ClickCommandProperty =
        DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(MainMenu), new PropertyMetadata(null));
    public static readonly DependencyProperty SelectedProperty =
        DependencyProperty.Register("Selected", typeof(bool), typeof(MainMenu), new PropertyMetadata(false));
    public static readonly DependencyProperty IconProperty =
        DependencyProperty.Register("Icon", typeof(string), typeof(MainMenu), new PropertyMetadata(""));
    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(string), typeof(MainMenu), new PropertyMetadata(""));

    /// <summary>
    /// 点击命令
    /// </summary>
    public ICommand ClickCommand
    {
        get { return (ICommand)GetValue(ClickCommandProperty); }
        set { SetValue(ClickCommandProperty, value); }
    }
    /// <summary>
    /// 是否选中
    /// </summary>
    public bool Selected
    {
        get { return (bool)GetValue(SelectedProperty); }
        set { SetValue(SelectedProperty, value); }
    }
    /// <summary>
    /// 图标
    /// </summary>
    public string Icon
    {
        get { return (string)GetValue(IconProperty); }
        set { SetValue(IconProperty, value); }
    }
    /// <summary>
    /// 文本
    /// </summary>
    public string Text
    {
        get { return (string)GetValue(TextProperty); }
        set { SetValue(TextProperty, value); }
    }

    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        base.OnMouseDown(e);
        // Any mouse button reaches here. The nullable comparison with true skips the call when the
        // command is null or CanExecute returns false. Null is passed to both CanExecute and
        // Execute.
        if (ClickCommand?.CanExecute(null) == true)
        {
            ClickCommand.Execute(null);
        }
    }
}
