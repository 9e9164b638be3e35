/*
 * Three button states: Normal is 0, Negative is 2 and Positive is 3.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.E300T.UI.Controls
{
    public enum MulButtonState
    {
        Normal,
        Negative = 2,
        Positive
    }
}
