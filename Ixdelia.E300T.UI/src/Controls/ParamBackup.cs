/*
 * A backup and restore panel built on Button that wires three template parts to three commands. A
 * press on PART_Border runs the inherited Command, and clicks on PART_BackupButton and
 * PART_RecoverButton run BackupCommand and RecoverCommand. If a part is missing or of another
 * type, it is skipped and its command is never invoked from it. Icon, Title and Tip are only
 * values for the template to show.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.E300T.UI.Controls;

public class ParamBackup : Button
{
    static ParamBackup()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ParamBackup), new FrameworkPropertyMetadata(typeof(ParamBackup)));
    }

    #region DependencyProperty
    /// <summary>
    /// An empty PropertyMetadata leaves the default at null for these command types. The click
    /// handlers below then treat an unbound command as nothing to do.
    /// </summary>
    public static readonly DependencyProperty BackupCommandProperty =
        DependencyProperty.Register("BackupCommand", typeof(ICommand), typeof(ParamBackup), new PropertyMetadata());
    public static readonly DependencyProperty RecoverCommandProperty =
        DependencyProperty.Register("RecoverCommand", typeof(ICommand), typeof(ParamBackup), new PropertyMetadata());
    public static readonly DependencyProperty IconProperty =
        DependencyProperty.Register(nameof(Icon), typeof(string), typeof(ParamBackup), new PropertyMetadata(""));
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register(nameof(Title), typeof(string), typeof(ParamBackup), new PropertyMetadata(""));
    public static readonly DependencyProperty TipProperty =
        DependencyProperty.Register(nameof(Tip), typeof(string), typeof(ParamBackup), new PropertyMetadata(""));
    #endregion

    #region Property
    /// <summary>
    /// 备份命令
    /// </summary>
    public ICommand BackupCommand
    {
        get { return (ICommand)GetValue(BackupCommandProperty); }
        set { SetValue(BackupCommandProperty, value); }
    }
    /// <summary>
    /// 恢复命令
    /// </summary>
    public ICommand RecoverCommand
    {
        get { return (ICommand)GetValue(RecoverCommandProperty); }
        set { SetValue(RecoverCommandProperty, value); }
    }
    /// <summary>
    /// 备份图标
    /// </summary>
    public string Icon
    {
        get { return (string)GetValue(IconProperty); }
        set { SetValue(IconProperty, value); }
    }
    /// <summary>
    /// 标题
    /// </summary>
    public string Title
    {
        get { return (string)GetValue(TitleProperty); }
        set { SetValue(TitleProperty, value); }
    }
    /// <summary>
    /// 备份提示
    /// </summary>
    public string Tip
    {
        get { return (string)GetValue(TipProperty); }
        set { SetValue(TipProperty, value); }
    }
    #endregion

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // Handlers are attached each time the template is applied. The is-patterns guard against
        // parts that are absent or of another type.
        if (GetTemplateChild("PART_Border") is Border border)
        {
            border.MouseDown += Border_Click;
        }
        if (GetTemplateChild("PART_BackupButton") is Button b)
        {
            b.Click += BackupButton_Click;
        }
        if (GetTemplateChild("PART_RecoverButton") is Button c)
        {
            c.Click += RecoverButton_Click;
        }
    }

    /// <summary>
    /// Takes RoutedEventArgs so it can serve as the border's MouseDown handler. A press of any
    /// mouse button on the border reaches it, and Command runs with null rather than
    /// CommandParameter.
    /// </summary>
    private void Border_Click(object sender, RoutedEventArgs e)
    {
        if (Command?.CanExecute(null) == true)
        {
            Command?.Execute(null);
        }
    }

    private void RecoverButton_Click(object sender, RoutedEventArgs e)
    {
        if (RecoverCommand?.CanExecute(null) == true)
        {
            RecoverCommand?.Execute(null);
        }
    }

    private void BackupButton_Click(object sender, RoutedEventArgs e)
    {
        if (BackupCommand?.CanExecute(null) == true)
        {
            BackupCommand?.Execute(null);
        }
    }
}
