/*
 * Button states with explicit values: Normal is 0, Negative 2, Positive 3.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.BendMaster.UI.Controls
{
    public enum MulButtonState
    {
        Normal = 0x0000,
        Negative = 0x0002,
        Positive = 0x0003
    }
}
