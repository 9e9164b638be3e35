/*
 * Provides a templated content control for one on/off value, with edit and delete image buttons.
 * Applying the template hooks mouse-up on the whole control and on the two named image parts. The
 * part handlers run EditCommand and DeleteCommand, while a mouse-up anywhere on the control runs
 * ClickCommand, but only when IOType is 1 and IsEditing is false. Because mouse-up bubbles, a
 * release on an image part reaches that part's handler first and then the control-wide one. Value,
 * Describe, IsEditing and IOType are bindable; Index is a plain property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class DigitalControl : ContentControl
    {
        static DigitalControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DigitalControl), new FrameworkPropertyMetadata(typeof(DigitalControl)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Registered with handledEventsToo set to true, so the click still arrives when a
            // child element has marked the mouse-up handled.
            AddHandler(Button.MouseUpEvent, new MouseButtonEventHandler(MouseDown_Click), true);
            // A missing part, or one that is not an Image, leaves that command unreachable from
            // the template.
            if (GetTemplateChild("PART_EditButton") is Image editButton)
            {
                editButton.AddHandler(Button.MouseUpEvent, new MouseButtonEventHandler(EditButton_Click), true);
            }
            if (GetTemplateChild("PART_DeleteButton") is Image deleteButton)
            {
                deleteButton.AddHandler(Button.MouseUpEvent, new MouseButtonEventHandler(DeleteButton_Click), true);
            }
        }

        public static readonly DependencyProperty EditCommandProperty = DependencyProperty.Register
          (
              "EditCommand", typeof(ICommand), typeof(DigitalControl),
              new PropertyMetadata(null));
        public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register
          (
              "DeleteCommand", typeof(ICommand), typeof(DigitalControl),
              new PropertyMetadata(null));
        public static readonly DependencyProperty ClickCommandProperty = DependencyProperty.Register
          (
              "ClickCommand", typeof(ICommand), typeof(DigitalControl),
              new PropertyMetadata(null));
        /// <summary>
        /// Runs on mouse-up and goes on only when IOType equals 1 and IsEditing is false; it then
        /// needs ClickCommand to be set and CanExecute(null) to return true. For example, IOType 0
        /// or an editing state ignores the click entirely.
        /// </summary>
        private void MouseDown_Click(object sender, MouseButtonEventArgs e)
        {
            if (IOType == 1)
            {
                if (!IsEditing)
                {
                    if (ClickCommand != null)
                    {
                        if (ClickCommand.CanExecute(null))
                        {
                            ClickCommand.Execute(null);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Both part handlers pass null as the command parameter, so the bound command must find
        /// its item through its own context.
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
        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        public int Index { get; set; }

        public static readonly DependencyProperty DescribeProperty = DependencyProperty.Register
         (
            "Describe", typeof(string), typeof(DigitalControl),
            new PropertyMetadata(""));
        public string Describe
        {
            get { return (string)GetValue(DescribeProperty); }
            set { SetValue(DescribeProperty, value); }
        }

        /// <summary>
        /// Has no change callback, unlike AnalogControl's Value, so setting it runs no command.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register
         (
            "Value", typeof(bool), typeof(DigitalControl),
            new PropertyMetadata(false));
        public bool Value
        {
            get { return (bool)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register
         (
            "IsEditing", typeof(bool), typeof(DigitalControl),
            new PropertyMetadata(false));
        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        /// <summary>
        /// Defaults to 0, which keeps ClickCommand from firing until IOType is set to 1.
        /// </summary>
        public static readonly DependencyProperty IOTypeProperty = DependencyProperty.Register
        (
            "IOType", typeof(int), typeof(DigitalControl),
            new PropertyMetadata(0));
        public int IOType
        {
            get { return (int)GetValue(IOTypeProperty); }
            set { SetValue(IOTypeProperty, value); }
        }
    }
}
