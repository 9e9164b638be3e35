/*
 * Code-behind that loads the control's XAML in its constructor and adds IsInputEnable, a bool
 * dependency property that hosts can set or bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.BendMaster.UI.Controls
{
    public partial class E300tStepInfoControl : UserControl
    {
        /// <summary>
        /// The default is true, so the property reads true until something sets or binds it.
        /// </summary>
        public static readonly DependencyProperty IsInputEnableProperty =
            DependencyProperty.Register("IsInputEnable", typeof(bool), typeof(E300tStepInfoControl), new
            PropertyMetadata(true));

        public E300tStepInfoControl()
        {
            InitializeComponent();
        }

        public bool IsInputEnable
        {
            get { return (bool)GetValue(IsInputEnableProperty); }
            set { SetValue(IsInputEnableProperty, value); }
        }
    }
}
