/*
 * Sets the shell's pressure unit, length unit and culture from the first stored app settings
 * record, and switches the translation language when it differs from the current one. Import()[0]
 * relies on App.InitTheApp saving a record whenever none exists.
 */
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.Infrastructure.Models;
using Ixdelia.E300T.Infrastructure.ViewModelBase;

using Prism.Ioc;

namespace E300T.ViewModels
{
    public class ShellViewModel : ViewModelBase
    {
        public ShellViewModel(IContainerProvider provider):base(provider)
        {
            IFileManager<TheApp> theAppManager = provider.Resolve<IFileManager<TheApp>>();
            var app = theAppManager.Import()[0];
            this.PressureUnit = app.CurrentPressureUnit;
            this.LengthUnit = app.CurrentLengthUnit;
            this.Culture = app.CurrentLanguage;
            if (app.CurrentLanguage != TranslationManager.GetCurrentLanguage()) TranslationManager.UpdateLanguage(app.CurrentLanguage);
        }
    }
}
