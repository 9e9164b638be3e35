/*
 * Content control that adds one bool dependency property, IsShowSimple, which defaults to true and
 * is only stored here for setting or binding.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class SingleStepPanel : ContentControl
    {
        public static readonly DependencyProperty IsShowSimpleProperty =
            DependencyProperty.Register("IsShowSimple", typeof(bool), typeof(SingleStepPanel), new PropertyMetadata(true));

        public bool IsShowSimple
        {
            get { return (bool)GetValue(IsShowSimpleProperty); }
            set { SetValue(IsShowSimpleProperty, value); }
        }
    }
}
