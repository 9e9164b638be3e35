/*
 * Lets XAML turn on a DataGrid flag that marks every ManipulationBoundaryFeedback event as
 * handled. In WPF, that feedback otherwise shifts the window when a touch pan reaches the end of
 * the grid. Setting the attached property to true adds one shared static handler, and setting it
 * to false removes it. Targets that are not DataGrids are ignored. The change callback runs only
 * when the value changes, so setting true twice does not subscribe twice.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.E300T.UI.Components;

public static class DataGridBehavior
{
    public static readonly DependencyProperty HandleManipulationBoundaryFeedbackProperty =
        DependencyProperty.RegisterAttached("HandleManipulationBoundaryFeedback", typeof(bool), typeof(DataGridBehavior),
            new PropertyMetadata(false, OnHandleManipulationBoundaryFeedbackChanged));

    public static bool GetHandleManipulationBoundaryFeedback(DependencyObject obj)
    {
        return (bool)obj.GetValue(HandleManipulationBoundaryFeedbackProperty);
    }

    public static void SetHandleManipulationBoundaryFeedback(DependencyObject obj, bool value)
    {
        obj.SetValue(HandleManipulationBoundaryFeedbackProperty, value);
    }

    private static void OnHandleManipulationBoundaryFeedbackChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is DataGrid dataGrid)
        {
            if ((bool)e.NewValue)
                dataGrid.ManipulationBoundaryFeedback += DataGrid_ManipulationBoundaryFeedback;
            else
                dataGrid.ManipulationBoundaryFeedback -= DataGrid_ManipulationBoundaryFeedback;
        }
    }

    private static void DataGrid_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
    {
        e.Handled = true;
    }
}
