using Ixdelia.BendMaster.Infrastructure.Events;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Module.Production.Views;
using Prism.Ioc;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BendMaster.ViewModels
{
    public class ShellViewModel : Ixdelia.BendMaster.Infrastructure.ViewModelBase.ViewModelBase
    {
        public Visibility DialogIsShow
        {
            get { return _dialogIsShow; }
            set { SetProperty(ref _dialogIsShow, value); }
        }
        private Visibility _dialogIsShow = Visibility.Collapsed;
        public ShellViewModel(IContainerProvider provider) : base(provider)
        {
            // 订阅对话框显示事件（如果需要更新Shell的状态）
            EventAggregator.GetEvent<DialogEvent>().Subscribe(DialogShowChanged);
        }

        /// <summary>
        /// DialogEvent carries true while a dialog is open; the shell overlay follows that flag.
        /// </summary>
        private void DialogShowChanged(bool obj)
        {
           // Any value other than true, including false, collapses the overlay.
           DialogIsShow = obj is true ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
