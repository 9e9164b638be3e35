/*
 * Declares the arc modes Fill, Shape and Pie, and one arc shape, Rectangle.
 */
using System.Windows;
using System.Windows.Shapes;

namespace Ixdelia.BendMaster.UI.Controls
{
    public enum ArcMode { Fill, Shape, Pie }
    public enum ArcShape { Rectangle }
}
