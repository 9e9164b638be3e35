/*
 * Attached boolean property that, when true on a DataGrid, marks the grid's
 * ManipulationBoundaryFeedback events handled. This stops WPF from pushing the window when a touch
 * pan runs past the grid's edge. Setting true subscribes one shared static handler, and setting
 * false removes it. Other element types are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.UI.Components
{
    public static class DataGridBehavior
    {
        public static bool GetHandleManipulationBoundaryFeedback(DependencyObject obj)
        {
            return (bool)obj.GetValue(HandleManipulationBoundaryFeedbackProperty);
        }

        public static void SetHandleManipulationBoundaryFeedback(DependencyObject obj, bool value)
        {
            obj.SetValue(HandleManipulationBoundaryFeedbackProperty, value);
        }

        public static readonly DependencyProperty HandleManipulationBoundaryFeedbackProperty =
            DependencyProperty.RegisterAttached("HandleManipulationBoundaryFeedback", typeof(bool),
                typeof(DataGridBehavior), new PropertyMetadata(false, OnHandleManipulationBoundaryFeedbackChanged));
        /// <summary>
        /// Runs only when the value actually changes, so setting true again cannot subscribe the
        /// handler twice to the same grid.
        /// </summary>
        private static void OnHandleManipulationBoundaryFeedbackChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DataGrid dataGrid)
            {
                if ((bool)e.NewValue)
                {
                    dataGrid.ManipulationBoundaryFeedback += DataGrid_ManipulationBoundaryFeedback;
                }
                else
                {
                    dataGrid.ManipulationBoundaryFeedback -= DataGrid_ManipulationBoundaryFeedback;
                }
            }
        }

        private static void DataGrid_ManipulationBoundaryFeedback(object? sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            if (sender != null)
            {
                e.Handled = true;
            }
        }
    }
}
