/*
 * Declares a content control whose look comes from a default style keyed to its own type. It
 * exposes one bindable flag, IsShowSimple, which starts true, for templates or bindings to read.
 */
using Ixdelia.E300T.UI.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Ixdelia.E300T.UI.Controls
{
    public class SingleStepPanel : ContentControl
    {
        static SingleStepPanel()
        {
            // Without this override the control would keep the ContentControl style instead of a
            // theme style keyed to SingleStepPanel.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SingleStepPanel), new FrameworkPropertyMetadata(typeof(SingleStepPanel)));
        }

        public static readonly DependencyProperty IsShowSimpleProperty =
            DependencyProperty.Register(nameof(IsShowSimple), typeof(bool), typeof(SingleStepPanel), new PropertyMetadata(true));

        public bool IsShowSimple
        {
            get { return (bool)GetValue(IsShowSimpleProperty); }
            set { SetValue(IsShowSimpleProperty, value); }
        }
    }
}
