/*
 * Group box whose template may supply an add button and an edit button. OnApplyTemplate hooks each
 * one found to a click handler that runs the matching command, but only when the command is set
 * and CanExecute returns true. IsEditing is a plain bindable flag that this class stores but never
 * reads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.UI.Controls
{
    /// <summary>
    /// 自定义 GroupBox，支持添加和编辑按钮
    /// </summary>
    public class MyGroupbox : GroupBox
    {
        static MyGroupbox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MyGroupbox), new FrameworkPropertyMetadata(typeof(MyGroupbox)));
        }

        public static readonly DependencyProperty AddCommandProperty =
           DependencyProperty.Register("AddCommand", typeof(ICommand), typeof(MyGroupbox), new PropertyMetadata(null));

        public ICommand AddCommand
        {
            get => (ICommand)GetValue(AddCommandProperty);
            set => SetValue(AddCommandProperty, value);
        }
        
        public static readonly DependencyProperty EditCommandProperty =
            DependencyProperty.Register("EditCommand", typeof(ICommand), typeof(MyGroupbox), new PropertyMetadata(null));

        public ICommand EditCommand
        {
            get => (ICommand)GetValue(EditCommandProperty);
            set => SetValue(EditCommandProperty, value);
        }
        
        public static readonly DependencyProperty IsEditingProperty =
            DependencyProperty.Register("IsEditing", typeof(bool), typeof(MyGroupbox), new PropertyMetadata(false));

        public bool IsEditing
        {
            get => (bool)GetValue(IsEditingProperty);
            set => SetValue(IsEditingProperty, value);
        }


        public MyGroupbox()
        {
        }

        public override void OnApplyTemplate()
        {
            // A template with no element of this name, or with a non-Button element under it,
            // simply leaves that action unwired.
            if (GetTemplateChild("PART_AddButton") is Button addBtn)
            {
                addBtn.Click += AddButton_Click;
            }

            if (GetTemplateChild("PART_EditButton") is Button editBtn)
            {
                editBtn.Click += EditButton_Click;
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // CanExecute and Execute both receive null as the parameter, so the command works from
            // its own state.
            if (AddCommand != null && AddCommand.CanExecute(null))
            {
                AddCommand.Execute(null);
            }
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            // Same gate as the add button, applied to EditCommand.
            if (EditCommand != null && EditCommand.CanExecute(null))
            {
                EditCommand.Execute(null);
            }
        }

    }
}
