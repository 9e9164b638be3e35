/*
 * Code-behind for the product management dialog. It loads the markup, lets a border drag the
 * hosting window, and suppresses touch overscroll feedback. It also carries dialog-style members:
 * RequestClose is raised through RaiseRequestClose, and CanCloseDialog always returns true.
 */
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.Production.Views
{
    /// <summary>
    /// ProductManagementView.xaml 的交互逻辑
    /// </summary>
    public partial class ProductManagementView : UserControl
    {
        private readonly IDialogService _dialogService;

        // 在 ProductManagementView 类中添加事件处理
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The left-button check is required because DragMove throws otherwise.
            if (e.ChangedButton == MouseButton.Left)
                Window.GetWindow(this)?.DragMove();
        }

        /// <summary>
        /// Prism resolves the view through the container, which supplies the dialog service.
        /// </summary>
        public ProductManagementView(IDialogService dialogService)
        {
            _dialogService = dialogService;
            InitializeComponent();

        }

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
            // 接收父 ViewModel 传递的参数
            if (!parameters?.ContainsKey("ProductJson") == true) return;
        }
        protected virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
        }
        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
