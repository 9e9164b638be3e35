/*
 * A content switch that turns any mouse press on itself or its content into ClickCommand and holds
 * an IsRuning flag for its template to show.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.E300T.UI.Controls
{
    public class RunSwitch : ContentControl
    {
        static RunSwitch()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RunSwitch), new FrameworkPropertyMetadata(typeof(RunSwitch)));
        }

        public RunSwitch()
        {
            // handledEventsToo is true, so the command still runs when a child element has already
            // marked MouseDown as handled.
            this.AddHandler(MouseDownEvent, new MouseButtonEventHandler(RunSwitch_MouseDown), true);
        }

        /// <summary>
        /// Executes with a null parameter and does not consult CanExecute first.
        /// </summary>
        private void RunSwitch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ClickCommand?.Execute(null);
        }

        public static readonly DependencyProperty ClickCommandProperty =
            DependencyProperty.Register(nameof(ClickCommand), typeof(ICommand), typeof(RunSwitch));

        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        public static readonly DependencyProperty IsRuningProperty =
            DependencyProperty.Register(nameof(IsRuning), typeof(bool), typeof(RunSwitch), new PropertyMetadata(false));

        public bool IsRuning
        {
            get => (bool)GetValue(IsRuningProperty);
            set => SetValue(IsRuningProperty, value);
        }
    }
}
