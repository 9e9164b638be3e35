using Ixdelia.E300T.Infrastructure.ViewModelBase;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Mvvm;
using System;
using System.Windows.Input;

namespace Ixdelia.E300T.Infrastructure.ViewModels
{
    /// <summary>
    /// Asks how to treat a file that already exists ("FileRepeatAware"): the WrapContent passed as "PassInfo"
    /// goes back under the same key with the chosen HandlerType and Remember.
    /// </summary>
    public class FileRepeatAwareViewModel : BindableBase, IDialogAware
    {
        private WrapContent _passInfo = new WrapContent();
        public WrapContent PassInfo
        {
            get { return _passInfo; }
            set { SetProperty(ref _passInfo, value); }
        }
        public ICommand HandleCommand { get; }
        public DialogCloseListener RequestClose { get; }
        public FileRepeatAwareViewModel()
        {
            HandleCommand = new DelegateCommand<string>(type =>
            {
                PassInfo.HandlerType = Enum.Parse<FileRepeatHandleType>(type);
                RequestClose.Invoke(new DialogResult(ButtonResult.OK, new DialogParameters { { "PassInfo", PassInfo } }));
            });
        }

        public bool CanCloseDialog() => true;

        public void OnDialogClosed() { }

        public void OnDialogOpened(IDialogParameters parameters) => PassInfo = parameters.GetValue<WrapContent>("PassInfo");
    }
}
