/*
 * Code-behind for the keyboard view that stops mouse-down events from bubbling and turns
 * horizontal left-button drags on a ScrollViewer into scrolling. A press records the start point
 * and captures the mouse. A move scrolls once the pointer has travelled more than 10 pixels, then
 * re-bases the start point. A release ends the capture and marks the button-up handled if a scroll
 * happened, so a drag is not also taken as a click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.E300T.Infrastructure.Views
{
    /// <summary>
    /// KeyBoard.xaml 的交互逻辑
    /// </summary>
    public partial class KeyBoard : UserControl
    {
        private Point _initialMousePosition;
        private bool _isDragging = false;
        private bool _isMove = false;
        public KeyBoard()
        {
            InitializeComponent();


        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //阻止移动
            e.Handled = true;
        }

        private void UserControlBase_MouseDown(object sender, MouseButtonEventArgs e)
        {

            e.Handled = true;
        }

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling boundary feedback stops the window from shifting when a touch scroll
            // reaches the end.
            e.Handled = true;
        }

        private void ScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ScrollViewer scrollViewer)
            {
                _initialMousePosition = e.GetPosition(scrollViewer);
                _isDragging = true;
                _isMove = false;
                scrollViewer.CaptureMouse();
            }
        }

        private void ScrollViewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDragging && sender is ScrollViewer scrollViewer)
            {
                _isDragging = false;
                scrollViewer.ReleaseMouseCapture();

                if (_isMove)
                {
                    _isMove = false;
                    e.Handled = true;
                }
            }
        }

        private void ScrollViewer_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging && sender is ScrollViewer scrollViewer && scrollViewer.IsMouseCaptured)
            {
                Point currentPoint = e.GetPosition(scrollViewer);
                // The offset is positive when dragging left, e.g. start x 100 → 85 gives 15, which
                // scrolls the content 15 pixels.
                double offset = _initialMousePosition.X - currentPoint.X;

                if (Math.Abs(offset) > 10)
                {
                    scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + offset);
                    _initialMousePosition = currentPoint;
                    _isMove = true;
                }
            }
        }
    }
}
