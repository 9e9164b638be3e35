/*
 * Stepper-style control that exposes range, value and display dependency properties for binding
 * and forwards presses on its increase and decrease buttons to bound commands. Mouse down runs
 * IncreaseCommand or DecreaseCommand and mouse up runs IncreaseUp or DecreaseUp, so a view model
 * can start an action on press and stop it on release. EditValue forwards a click to EditCommand.
 * Each command is called with a null parameter, and only after a non-null command's CanExecute
 * returns true. Nothing in this code changes Value itself; stepping is left to the bound commands.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixdelia.E300T.Infrastructure.Controls;

/// <summary>
/// signalControl.xaml 的交互逻辑
/// </summary>
public partial class SignalControl : UserControl
{
    public SignalControl()
    {
        InitializeComponent();
        // 添加事件订阅
        BtnIncrease.AddHandler(MouseDownEvent, new MouseButtonEventHandler(BtnIncrease_MouseDown), true);
        BtnIncrease.AddHandler(MouseUpEvent, new MouseButtonEventHandler(BtnIncrease_MouseUp), true);

        BtnDecrease.AddHandler(MouseDownEvent, new MouseButtonEventHandler(BtnDecrease_MouseDown), true);
        BtnDecrease.AddHandler(MouseUpEvent, new MouseButtonEventHandler(BtnDecrease_MouseUp), true);
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        base.OnRender(drawingContext);
    }

    public int Maximum
    {
        get => (int)GetValue(MaximumProperty);
        set => SetValue(MaximumProperty, value);
    }


    public int Minimum
    {
        get => (int)GetValue(MinimumProperty);
        set => SetValue(MinimumProperty, value);
    }

    public int Value
    {
        get => (int)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public object DisplayContent
    {
        get => (object)GetValue(DisplayContentProperty);
        set => SetValue(DisplayContentProperty, value);
    }


    /// <summary>
    /// Defaults are Maximum 100, Minimum -100 and Value 0; no coerce or validate callback ties
    /// Value to that range.
    /// </summary>
    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(int),
        typeof(SignalControl), new PropertyMetadata(100));

    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(int),
        typeof(SignalControl), new PropertyMetadata(-100));

    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int),
        typeof(SignalControl), new PropertyMetadata(0));

    /// <summary>
    /// DisplayContent is typed object and defaults to null, so any content can be bound for
    /// display.
    /// </summary>
    public static readonly DependencyProperty DisplayContentProperty = DependencyProperty.Register("DisplayContent",
        typeof(object), typeof(SignalControl), new PropertyMetadata());


    public ICommand IncreaseCommand
    {
        get { return (ICommand)GetValue(IncreaseCommandProperty); }
        set { SetValue(IncreaseCommandProperty, value); }
    }

    public ICommand DecreaseCommand
    {
        get { return (ICommand)GetValue(DecreaseCommandProperty); }
        set { SetValue(DecreaseCommandProperty, value); }
    }

    public ICommand EditCommand
    {
        get { return (ICommand)GetValue(EditCommandProperty); }
        set { SetValue(EditCommandProperty, value); }
    }

    /// <summary>
    /// DecreaseUp and IncreaseUp are the release counterparts of DecreaseCommand and
    /// IncreaseCommand.
    /// </summary>
    public ICommand DecreaseUp
    {
        get { return (ICommand)GetValue(DecreaseUpProperty); }
        set { SetValue(DecreaseUpProperty, value); }
    }

    public ICommand IncreaseUp
    {
        get { return (ICommand)GetValue(IncreaseUpProperty); }
        set { SetValue(IncreaseUpProperty, value); }
    }


    public static readonly DependencyProperty IncreaseCommandProperty =
        DependencyProperty.Register("IncreaseCommand", typeof(ICommand),
            typeof(SignalControl));

    public static readonly DependencyProperty DecreaseCommandProperty =
        DependencyProperty.Register("DecreaseCommand", typeof(ICommand),
            typeof(SignalControl));

    public static readonly DependencyProperty EditCommandProperty =
        DependencyProperty.Register("EditCommand", typeof(ICommand),
            typeof(SignalControl));


    public static readonly DependencyProperty DecreaseUpProperty = DependencyProperty.Register("DecreaseUp",
        typeof(ICommand), typeof(SignalControl));

    public static readonly DependencyProperty IncreaseUpProperty = DependencyProperty.Register("IncreaseUp",
        typeof(ICommand), typeof(SignalControl));


    private void EditValue(object sender, MouseButtonEventArgs e)
    {
        // Runs only when a command is bound and allows execution; unlike the button handlers, this
        // leaves the event unhandled so it keeps routing.
        if (EditCommand?.CanExecute(null) == true) EditCommand.Execute(null);
    }


    /// <summary>
    /// Press on the decrease button; Handled is set even when no command runs, so the press does
    /// not bubble further.
    /// </summary>
    private void BtnDecrease_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // 确保command执行
        if (DecreaseCommand != null && DecreaseCommand.CanExecute(null)) DecreaseCommand.Execute(null);

        // 阻止事件传播
        e.Handled = true;
    }

    /// <summary>
    /// Release on the decrease button, paired with the press above.
    /// </summary>
    private void BtnDecrease_MouseUp(object sender, MouseButtonEventArgs e)
    {
        // 确保command执行
        if (DecreaseUp != null && DecreaseUp.CanExecute(null)) DecreaseUp.Execute(null);

        // 阻止事件传播
        e.Handled = true;
    }

    /// <summary>
    /// Press on the increase button, with the same null check and handling as the decrease press.
    /// </summary>
    private void BtnIncrease_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // 确保command执行
        if (IncreaseCommand != null && IncreaseCommand.CanExecute(null)) IncreaseCommand.Execute(null);

        // 阻止事件传播
        e.Handled = true;
    }

    /// <summary>
    /// Release on the increase button, paired with its press.
    /// </summary>
    private void BtnIncrease_MouseUp(object sender, MouseButtonEventArgs e)
    {
        // 确保command执行
        if (IncreaseUp != null && IncreaseUp.CanExecute(null)) IncreaseUp.Execute(null);
        // 阻止事件传播
        e.Handled = true;
    }
}
