/*
 * Provides a templated content control for one analog value, with edit and delete image buttons.
 * When the template is applied, a mouse-up on either named image part runs EditCommand or
 * DeleteCommand. Each change of Value first makes the nearest ListBox ancestor select this
 * control's DataContext, then passes the new value to ValueChangedCommand, so the list selection
 * is already set when the command runs. IsEditing, IOType and Describe are bindable state for the
 * template; Index is a plain property that bindings cannot target.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class AnalogControl : ContentControl
    {
        static AnalogControl()
        {
            // Makes the control use the default style keyed to AnalogControl, so the template
            // holding PART_EditButton and PART_DeleteButton comes from that style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AnalogControl), new FrameworkPropertyMetadata(typeof(AnalogControl)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Both parts are optional: if one is missing or is not an Image, its command cannot be
            // reached from the template. The final true argument makes the handler run even when
            // an inner element has already marked the mouse-up handled.
            if (GetTemplateChild("PART_EditButton") is Image editButton)
            {
                editButton.AddHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(EditButton_Click), true);
            }

            if (GetTemplateChild("PART_DeleteButton") is Image deleteButton)
            {
                // Button.MouseUpEvent is the same routed event as UIElement.MouseUpEvent,
                // inherited through Button.
                deleteButton.AddHandler(Button.MouseUpEvent, new MouseButtonEventHandler(DeleteButton_Click), true);
            }
        }

        public static readonly DependencyProperty EditCommandProperty = DependencyProperty.Register
          (
              "EditCommand", typeof(ICommand), typeof(AnalogControl),
              new PropertyMetadata(null));
        public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register
          (
              "DeleteCommand", typeof(ICommand), typeof(AnalogControl),
              new PropertyMetadata(null));
        public static readonly DependencyProperty ValueChangedCommandProperty = DependencyProperty.Register
        (
            "ValueChangedCommand", typeof(ICommand), typeof(AnalogControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Runs EditCommand with a null parameter, and only when it is set and CanExecute(null)
        /// returns true.
        /// </summary>
        private void EditButton_Click(object sender, MouseButtonEventArgs e)
        {
            if (EditCommand != null)
            {
                if (EditCommand.CanExecute(null))
                {
                    EditCommand.Execute(null);
                }
            }
        }

        private void DeleteButton_Click(object sender, MouseButtonEventArgs e)
        {
            if (DeleteCommand != null)
            {
                if (DeleteCommand.CanExecute(null))
                {
                    DeleteCommand.Execute(null);
                }
            }
        }

        public ICommand EditCommand
        {
            get { return (ICommand)GetValue(EditCommandProperty); }
            set { SetValue(EditCommandProperty, value); }
        }
        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }

        public ICommand ValueChangedCommand
        {
            get { return (ICommand)GetValue(ValueChangedCommandProperty); }
            set { SetValue(ValueChangedCommandProperty, value); }
        }

        public int Index { get; set; }

        public static readonly DependencyProperty DescribeProperty = DependencyProperty.Register
         (
            "Describe", typeof(string), typeof(AnalogControl),
            new PropertyMetadata(""));
        public string Describe
        {
            get { return (string)GetValue(DescribeProperty); }
            set { SetValue(DescribeProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register
         (
            "Value", typeof(double), typeof(AnalogControl),
            new PropertyMetadata(0.0, OnValueChanged));
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// WPF calls this only when Value's effective value actually changes, so setting the same
        /// number twice runs nothing, and the default 0.0 does not trigger it.
        /// </summary>
        static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cc = (AnalogControl)d;

            // 模拟 SelectedItem
            var listBox = FindAncestorListBox(cc);
            if (listBox != null)
            {
                // The ListBox selection is set before the command runs, so a handler that reads
                // SelectedItem finds the item that owns this control.
                listBox.SelectedItem = cc.DataContext;
            }

            // 执行 ValueChangedCommand
            var command = cc.ValueChangedCommand;
            if (command != null)
            {
                // The command receives the new value boxed as a double; for example, moving from
                // 1.5 to 2.0 passes 2.0 to both CanExecute and Execute.
                var value = e.NewValue;
                if (command.CanExecute(value))
                {
                    command.Execute(value);
                }
            }
        }

        // FindAncestorListBox 函数实现
        private static ListBox FindAncestorListBox(DependencyObject element)
        {
            // Starts at the element itself and climbs visual parents until it finds a ListBox;
            // returns null when the control is not inside one.
            while (element != null)
            {
                if (element is ListBox lb)
                {
                    return lb;
                }
                element = VisualTreeHelper.GetParent(element);
            }
            return null;
        }

        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register
         (
            "IsEditing", typeof(bool), typeof(AnalogControl),
            new PropertyMetadata(false));
        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        public static readonly DependencyProperty IOTypeProperty = DependencyProperty.Register
        (
            "IOType", typeof(int), typeof(AnalogControl),
            new PropertyMetadata(0));
        public int IOType
        {
            get { return (int)GetValue(IOTypeProperty); }
            set { SetValue(IOTypeProperty, value); }
        }
    }
}
