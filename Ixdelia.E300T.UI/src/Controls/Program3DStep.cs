/*
 * A display control for one step of a program sequence. It holds the step number and status flags
 * that its default style renders. Every value except PageIndex is a dependency property that can
 * be bound and styled, and the control itself has no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.E300T.UI.Controls;

public class Program3DStep : Control
{
    static Program3DStep()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(Program3DStep), new FrameworkPropertyMetadata(typeof(Program3DStep)));
    }

    /// <summary>
    /// Defaults to the two-character string "00". It is stored as text rather than a number, so any
    /// formatting is up to the caller.
    /// </summary>
    public static readonly DependencyProperty StepNumberProperty =
      DependencyProperty.Register(nameof(StepNumber), typeof(string), typeof(Program3DStep), new PropertyMetadata("00"));
    /// <summary>
    /// IsSelected, IsPrevious and IsFirstStep all start false. Nothing here keeps them consistent
    /// with each other, so the owner sets each one.
    /// </summary>
    public static readonly DependencyProperty IsSelectedProperty =
      DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(Program3DStep), new PropertyMetadata(false));
    public static readonly DependencyProperty IsPreviousProperty =
      DependencyProperty.Register(nameof(IsPrevious), typeof(bool), typeof(Program3DStep), new PropertyMetadata(false));
    public static readonly DependencyProperty IsFirstStepProperty =
      DependencyProperty.Register(nameof(IsFirstStep), typeof(bool), typeof(Program3DStep), new PropertyMetadata(false));
    /// <summary>
    /// Starts true, unlike the other flags, so a new step reads as passed until it is set to false.
    /// </summary>
    public static readonly DependencyProperty IsPassProperty =
      DependencyProperty.Register(nameof(IsPass), typeof(bool), typeof(Program3DStep), new PropertyMetadata(true));
    public static readonly DependencyProperty IsCalculatedProperty =
      DependencyProperty.Register(nameof(IsCalculated), typeof(bool), typeof(Program3DStep), new PropertyMetadata(false));
    /// <summary>
    /// A plain auto-property rather than a dependency property. It cannot be a binding target and
    /// raises no change notification.
    /// </summary>
    public int PageIndex { get; set; }
    /// <summary>
    /// 步骤序号
    /// </summary>
    public string StepNumber
    {
        get { return (string)GetValue(StepNumberProperty); }
        set { SetValue(StepNumberProperty, value); }
    }
    /// <summary>
    /// 是否选中
    /// </summary>
    public bool IsSelected
    {
        get { return (bool)GetValue(IsSelectedProperty); }
        set { SetValue(IsSelectedProperty, value); }
    }
    /// <summary>
    /// 是否上一个
    /// </summary>
    public bool IsPrevious
    {
        get { return (bool)GetValue(IsPreviousProperty); }
        set { SetValue(IsPreviousProperty, value); }
    }
    /// <summary>
    /// 是否第一个步骤
    /// </summary>
    public bool IsFirstStep
    {
        get { return (bool)GetValue(IsFirstStepProperty); }
        set { SetValue(IsFirstStepProperty, value); }
    }
    /// <summary>
    /// 是否完成
    /// </summary>
    public bool IsPass
    {
        get { return (bool)GetValue(IsPassProperty); }
        set { SetValue(IsPassProperty, value); }
    }
    /// <summary>
    /// 已计算图标
    /// </summary>
    public bool IsCalculated
    {
        get { return (bool)GetValue(IsCalculatedProperty); }
        set { SetValue(IsCalculatedProperty, value); }
    }
}
