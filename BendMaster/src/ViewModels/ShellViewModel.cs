/*
 * Acts as the view model of the main window. DialogIsShow follows every DialogEvent, showing the
 * overlay on true and collapsing it on false. At construction it reads the saved TheApp record and
 * switches the translation language if it differs from the current one.
 */
using Ixdelia.BendMaster.Infrastructure.Events;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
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
            // The language saved in the settings replaces the one App.xaml loads, as E300T's shell does.
            var app = provider.Resolve<IFileManager<TheApp>>().Import()[0];
            // Import()[0] relies on App.InitTheApp having saved a record. The comparison skips
            // UpdateLanguage when nothing changed.
            if (app.CurrentLanguage != TranslationManager.GetCurrentLanguage()) TranslationManager.UpdateLanguage(app.CurrentLanguage);
        }

        private void DialogShowChanged(bool obj)
        {
           // Only a boolean true shows the overlay; false collapses it.
           DialogIsShow = obj is true ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
