/*
 * Code-behind for the on-screen keyboard view. It stops mouse presses from reaching elements
 * behind the keyboard and lets a ScrollViewer be scrolled horizontally by dragging. A press
 * records the start point and captures the mouse. Each move past a 10-pixel threshold scrolls by
 * the distance moved, and a release after such a drag is marked handled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Infrastructure.Views
{
    /// <summary>
    /// Keyboard.xaml 的交互逻辑
    /// </summary>
    public partial class KeyBoard : UserControl
    {
        private Point _initialMousePosition;
        private bool _isDragging;
        private bool _isMove = false;
        public KeyBoard()
        {
            InitializeComponent();
        }
        #region 阻止事件冒泡
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void UserControlBase_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Handling boundary feedback keeps the window from shifting when a touch scroll reaches
        /// the end.
        /// </summary>
        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
        #endregion
        private void ScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ScrollViewer scrollViewer)
            {
                _initialMousePosition = e.GetPosition(scrollViewer);
                _isDragging = true;
                _isMove = false;
                // Capture keeps move and release events coming to the ScrollViewer even when the
                // pointer leaves it.
                scrollViewer.CaptureMouse();
            }
        }
        private void ScrollViewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDragging)
            {
                if (sender is ScrollViewer scrollViewer)
                {
                    _isDragging = false;
                    scrollViewer.ReleaseMouseCapture();
                    if (_isMove)
                    {
                        _isMove = false;
                        // Marking the release handled after a drag keeps it from being taken as a
                        // key press by the button under the pointer.
                        e.Handled = true;
                    }
                }
            }
        }
        private void ScrollViewer_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging)
            {
                if (sender is ScrollViewer scrollViewer)
                {
                    if (scrollViewer.IsMouseCaptured)
                    {
                        var point = e.GetPosition(scrollViewer);
                        var offsetX = _initialMousePosition.X - point.X;
                        // Pressing at X 100 and moving to 85 gives an offset of 15, so the
                        // horizontal offset grows by 15 and 85 becomes the new start; moves of 10
                        // or less are ignored and leave the press a plain click.
                        if (Math.Abs(offsetX) > 10)
                        {
                            scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + offsetX);
                            _initialMousePosition = point;
                            _isMove = true;
                        }
                    }
                }
            }
        }
    }
}
