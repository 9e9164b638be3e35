/*
 * Code-behind that only loads this control's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace Ixdelia.E300T.Infrastructure.Views
{
    public partial class FileRepeatAware : UserControl
    {
        public FileRepeatAware()
        {
            InitializeComponent();
        }
    }
}
