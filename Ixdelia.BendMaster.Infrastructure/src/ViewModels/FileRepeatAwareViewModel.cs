/*
 * A Prism dialog view model whose only state is one WrapContent. OnDialogOpened takes it from the
 * opening parameters. HandleCommand writes the chosen handling type onto that same object, then
 * closes with OK and returns it under the same key.
 */
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Infrastructure.ViewModels
{
    /// <summary>
    /// Asks how to treat a file that already exists ("FileRepeatAware"); the WrapContent passed as
    /// "PassInfo" comes back with the chosen HandlerType and Remember.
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

        public FileRepeatAwareViewModel()
        {
            HandleCommand = new DelegateCommand<object>(type =>
            {
                // The command parameter's text must be a FileRepeatHandleType member name, matched
                // case-sensitively, or a number; other text makes Enum.Parse throw before
                // RequestClose is raised.
                PassInfo.HandlerType = (FileRepeatHandleType)Enum.Parse(typeof(FileRepeatHandleType), type.ToString());
                RequestClose?.Invoke(new DialogResult(ButtonResult.OK, new DialogParameters { { "PassInfo", PassInfo } }));
            });
        }

        public string Title => "";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog() => true;

        public void OnDialogClosed() { }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Replaces the default instance with the passed object, so the dialog result returns
            // that same object.
            PassInfo = parameters.GetValue<WrapContent>("PassInfo");
        }
    }
}
