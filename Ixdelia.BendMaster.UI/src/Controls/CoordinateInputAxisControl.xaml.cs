/*
 * Provides the code behind for a per-axis jog control with increase and decrease buttons. Each
 * press or release of a button builds an AxisCommandParameter from the control's AxisId, AxisLabel
 * and StepValue and routes it to one of four bindable commands. The pressed button is tinted until
 * it is released. Press and release go to separate commands, so a consumer can act on both edges
 * of a press. Every event is marked handled, which stops it from bubbling to parent elements.
 */
using Ixdelia.BendMaster.UI.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixdelia.BendMaster.UI.Controls
{
    /// <summary>
    /// Interaction logic for CoordinateInputAxisControl.xaml
    /// </summary>
    public partial class CoordinateInputAxisControl : UserControl
    {
        /// <summary>
        /// AxisLabel, AxisId and AxisValue register no metadata, so they default to null, 0 and
        /// null.
        /// </summary>
        public static readonly DependencyProperty AxisLabelProperty = DependencyProperty.Register(
            "AxisLabel", typeof(string), typeof(CoordinateInputAxisControl));
        public static readonly DependencyProperty AxisIdProperty = DependencyProperty.Register(
            "AxisId", typeof(int), typeof(CoordinateInputAxisControl));
        public static readonly DependencyProperty AxisValueProperty = DependencyProperty.Register(
            "AxisValue", typeof(string), typeof(CoordinateInputAxisControl));
        /// <summary>
        /// StepValue defaults to 0.1 and is the value carried in each command parameter's
        /// AxisValue; the AxisValue string property here is never put into a parameter.
        /// </summary>
        public static readonly DependencyProperty StepValueProperty = DependencyProperty.Register(
            "StepValue", typeof(double), typeof(CoordinateInputAxisControl), new PropertyMetadata(0.1));

        /// <summary>
        /// None of the four command properties has a default; a command left unbound is skipped by
        /// the null-conditional checks in the handlers.
        /// </summary>
        public static readonly DependencyProperty IncreaseButtonPressedCommandProperty = DependencyProperty.Register
           (
            "IncreaseButtonPressedCommand", typeof(ICommand), typeof(CoordinateInputAxisControl));
        public static readonly DependencyProperty IncreaseButtonReleasedCommandProperty = DependencyProperty.Register
           (
            "IncreaseButtonReleasedCommand", typeof(ICommand), typeof(CoordinateInputAxisControl));
        public static readonly DependencyProperty DecreaseButtonPressedCommandProperty = DependencyProperty.Register
           (
            "DecreaseButtonPressedCommand", typeof(ICommand), typeof(CoordinateInputAxisControl));
        public static readonly DependencyProperty DecreaseButtonReleasedCommandProperty = DependencyProperty.Register
           (
            "DecreaseButtonReleasedCommand", typeof(ICommand), typeof(CoordinateInputAxisControl));
        public int AxisId
        {
            get { return (int)GetValue(AxisIdProperty); }
            set { SetValue(AxisIdProperty, value); }
        }
        public string AxisLabel
        {
            get { return (string)GetValue(AxisLabelProperty); }
            set { SetValue(AxisLabelProperty, value); }
        }
        public string AxisValue
        {
            get { return (string)GetValue(AxisValueProperty); }
            set { SetValue(AxisValueProperty, value); }
        }
        public double StepValue
        {
            get { return (double)GetValue(StepValueProperty); }
            set { SetValue(StepValueProperty, value); }
        }


        /// <summary>
        /// InitializeComponent loads the XAML that defines DecreaseButton and IncreaseButton, which
        /// the handlers repaint.
        /// </summary>
        public CoordinateInputAxisControl()
        {
            InitializeComponent();
        }

        public ICommand IncreaseButtonPressedCommand
        {
            get { return (ICommand)GetValue(IncreaseButtonPressedCommandProperty); }
            set { SetValue(IncreaseButtonPressedCommandProperty, value); }
        }
        public ICommand IncreaseButtonReleasedCommand
        {
            get { return (ICommand)GetValue(IncreaseButtonReleasedCommandProperty); }
            set { SetValue(IncreaseButtonReleasedCommandProperty, value); }
        }
        public ICommand DecreaseButtonPressedCommand
        {
            get { return (ICommand)GetValue(DecreaseButtonPressedCommandProperty); }
            set { SetValue(DecreaseButtonPressedCommandProperty, value); }
        }
        public ICommand DecreaseButtonReleasedCommand
        {
            get { return (ICommand)GetValue(DecreaseButtonReleasedCommandProperty); }
            set { SetValue(DecreaseButtonReleasedCommandProperty, value); }
        }

        /// <summary>
        /// Paints DecreaseButton with a new fixed-colour brush as pressed feedback; the matching
        /// release handler sets it back to transparent.
        /// </summary>
        private void OnDecreaseButtonPressed(object sender, RoutedEventArgs e)
        {
            DecreaseButton.Background = new SolidColorBrush(Color.FromRgb(28, 86, 106));

            // 创建AxisCommandParameter对象
            var parameter = new AxisCommandParameter
            {
                AxisId = AxisId,
                AxisLabel = AxisLabel,
                AxisValue = StepValue,
                IsPressed = true,
                IsIncrease = false
            };
            // With AxisId 2, AxisLabel "X" and the default StepValue, the parameter is {2, "X",
            // 0.1, IsPressed true, IsIncrease false}. The == true comparison treats a null command
            // as not executable, so nothing runs.
            if (DecreaseButtonPressedCommand?.CanExecute(parameter) == true)
            {
                DecreaseButtonPressedCommand.Execute(parameter);
            }
            // Marking the event handled stops it from bubbling to ancestor elements, so they do
            // not also react to the same press.
            e.Handled = true;
        }
        /// <summary>
        /// Mirrors the press handler: it restores a transparent background and sends the same
        /// values with IsPressed false, so a receiver can pair the two calls by AxisId and
        /// IsIncrease.
        /// </summary>
        private void OnDecreaseButtonReleased(object sender, RoutedEventArgs e)
        {
            DecreaseButton.Background = Brushes.Transparent;
            // 创建AxisCommandParameter对象
            var parameter = new AxisCommandParameter
            {
                AxisId = AxisId,
                AxisLabel = AxisLabel,
                AxisValue = StepValue,
                IsPressed = false,
                IsIncrease = false
            };
            if (DecreaseButtonReleasedCommand?.CanExecute(parameter) == true)
            {
                DecreaseButtonReleasedCommand.Execute(parameter);
            }
            e.Handled = true;
        }
        /// <summary>
        /// Works like the decrease press but sets IsIncrease to true, so one command handler can
        /// serve both directions by reading that flag.
        /// </summary>
        private void OnIncreaseButtonPressed(object sender, RoutedEventArgs e)
        {
            IncreaseButton.Background = new SolidColorBrush(Color.FromRgb(28, 86, 106));
            // 创建AxisCommandParameter对象
            var parameter = new AxisCommandParameter
            {
                AxisId = AxisId,
                AxisLabel = AxisLabel,
                AxisValue = StepValue,
                IsPressed = true,
                IsIncrease = true
            };
            
            if (IncreaseButtonPressedCommand?.CanExecute(parameter) == true)
            {
                IncreaseButtonPressedCommand.Execute(parameter);
            }
            e.Handled = true;
        }
        /// <summary>
        /// Ends an increase press: transparent background, IsPressed false, IsIncrease true.
        /// </summary>
        private void OnIncreaseButtonReleased(object sender, RoutedEventArgs e)
        {
            IncreaseButton.Background = Brushes.Transparent;
            // 创建AxisCommandParameter对象
            var parameter = new AxisCommandParameter
            {
                AxisId = AxisId,
                AxisLabel = AxisLabel,
                AxisValue = StepValue,
                IsPressed = false,
                IsIncrease = true
            };
            if (IncreaseButtonReleasedCommand?.CanExecute(parameter) == true)
            {
                IncreaseButtonReleasedCommand.Execute(parameter);
            }
            e.Handled = true;
        }
    }
}
