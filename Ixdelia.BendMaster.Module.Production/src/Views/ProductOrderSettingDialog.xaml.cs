/*
 * Acts as the Prism dialog for product order settings. It implements IDialogAware itself, supplies
 * the window title, and forwards the open parameters to its view model when the DataContext is
 * one. Closing is never vetoed, and the dialog closes when RaiseRequestClose fires RequestClose
 * with a result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixdelia.BendMaster.Module.Production.ViewModels;
using Prism.Services.Dialogs;

namespace Ixdelia.BendMaster.Module.Production.Views
{
    /// <summary>
    /// ProductOrderSettingDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ProductOrderSettingDialog : UserControl, IDialogAware
    {
        public ProductOrderSettingDialog()
        {
            this.InitializeComponent();
        }

        public string Title => "产品加工信息";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // If the DataContext is another type or null, the parameters are dropped.
            if (this.DataContext is ProductOrderSettingDialogViewModel viewModel)
            {
                viewModel.OnDialogOpened(parameters);
            }
        }

        protected virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
        }

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is held.
            if (e.ChangedButton == MouseButton.Left)
                Window.GetWindow(this)?.DragMove();
        }
    }
}
