using System.Windows;
using System.Windows.Controls;

namespace E300TLauncher
{
    /// <summary>
    /// IxdeViaLogo.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class IxdeViaLogo : UserControl
    {
        /// <summary>
        /// Builds the logo control from its XAML.
        /// </summary>
        public IxdeViaLogo()
        {
            InitializeComponent();
        }
    }
}
