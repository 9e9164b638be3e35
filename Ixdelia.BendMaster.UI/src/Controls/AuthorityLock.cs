/*
 * Adds a bindable integer Authority, default 0, to a standard Button so that styles or triggers
 * can react to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class AuthorityLock : Button
    {
        public static readonly DependencyProperty AuthorityProperty = DependencyProperty.Register(
            "Authority", typeof(int), typeof(AuthorityLock), new PropertyMetadata(0));

        public int Authority
        {
            get { return (int)GetValue(AuthorityProperty); }
            set { SetValue(AuthorityProperty, value); }
        }
    }
}
