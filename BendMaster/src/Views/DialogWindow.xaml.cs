using Prism.Services.Dialogs;
using System.Windows;

namespace BendMaster.Views
{
    /// <summary>
    /// Borderless window hosting every dialog; the dialog views drag it themselves.
    /// </summary>
    public partial class DialogWindow : Window, IDialogWindow
    {
        public IDialogResult Result { get; set; }

        public DialogWindow()
        {
            InitializeComponent();
        }
    }
}
