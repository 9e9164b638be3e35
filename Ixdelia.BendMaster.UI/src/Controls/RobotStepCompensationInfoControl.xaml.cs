/*
 * Code-behind for a XAML user control: the constructor loads its markup, and IsInputEnable is a
 * bool dependency property, defaulting to true, that hosts can set or bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.BendMaster.UI.Controls
{
    public partial class RobotStepCompensationInfoControl : UserControl
    {
        public static readonly DependencyProperty IsInputEnableProperty =
            DependencyProperty.Register("IsInputEnable", typeof(bool), typeof(RobotStepCompensationInfoControl), new PropertyMetadata(true));

        public RobotStepCompensationInfoControl()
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
