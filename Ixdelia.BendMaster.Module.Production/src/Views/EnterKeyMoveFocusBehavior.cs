/*
 * A XAML behavior that makes the Enter key in a TextBox move keyboard focus to the next control in
 * tab order.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.Production.Views
{
    public class EnterKeyMoveFocusBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.KeyDown += OnKeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unsubscribing on detach keeps the behavior from holding a handler on a TextBox it no
            // longer belongs to.
            AssociatedObject.KeyDown -= OnKeyDown;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                TraversalRequest traversalRequest = new TraversalRequest(FocusNavigationDirection.Next);
                AssociatedObject.MoveFocus(traversalRequest);
            }
        }
    }
}
