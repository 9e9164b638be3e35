/*
 * UniformGrid variant that places children down each column, top to bottom and then left to right.
 * Both layout passes first derive the effective row and column counts into _rows and _columns,
 * then split the available size into equal cells. With IsEvenlyDistributed set, visible children
 * are instead spread over all columns as evenly as possible, with earlier columns taking one extra
 * each.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class VerticalUniformGrid : UniformGrid
    {
        /// <summary>
        /// Defaults to false. Its metadata declares no layout flag, so changing it does not by
        /// itself invalidate the arrangement.
        /// </summary>
        public static readonly DependencyProperty IsEvenlyDistributedProperty =
            DependencyProperty.Register("IsEvenlyDistributed", typeof(bool), typeof(VerticalUniformGrid), new PropertyMetadata(false));

        public bool IsEvenlyDistributed
        {
            get { return (bool)GetValue(IsEvenlyDistributedProperty); }
            set { SetValue(IsEvenlyDistributedProperty, value); }
        }

        /// <summary>
        /// Effective counts written by UpdateComputedValues at the start of each measure and
        /// arrange pass.
        /// </summary>
        private int _rows;
        private int _columns;

        protected override Size MeasureOverride(Size constraint)
        {
            UpdateComputedValues();

            // Each child gets one cell's share of the space. The panel asks for the whole
            // constraint where it is finite, and otherwise for the largest child times the cell count.
            Size childConstraint = new Size(constraint.Width / _columns, constraint.Height / _rows);
            double maxChildWidth = 0;
            double maxChildHeight = 0;
            // Every child is measured, collapsed ones included, whereas ArrangeOverride places
            // only children that are not collapsed.
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(childConstraint);
                maxChildWidth = System.Math.Max(maxChildWidth, child.DesiredSize.Width);
                maxChildHeight = System.Math.Max(maxChildHeight, child.DesiredSize.Height);
            }

            return new Size(
                double.IsInfinity(constraint.Width) ? maxChildWidth * _columns : constraint.Width,
                double.IsInfinity(constraint.Height) ? maxChildHeight * _rows : constraint.Height);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UpdateComputedValues();
            double childWidth = arrangeSize.Width / _columns;
            double childHeight = arrangeSize.Height / _rows;

            int rows = _rows;
            int columns = _columns;

            // Collapsed children get no cell, so the children after them move up to fill it.
            var visibleChildren = InternalChildren.Cast<UIElement>().Where(c => c.Visibility != Visibility.Collapsed).ToList();
            int totalVisibleChildren = visibleChildren.Count;

            if (IsEvenlyDistributed)
            {
                // Example: with Columns 3 and Rows unset, 10 visible children give 4 rows. Here 10
                // / 3 is 3 per column with 1 extra, so the columns hold 4, 3 and 3.
                int itemsPerColumn = totalVisibleChildren / columns;
                int extraItems = totalVisibleChildren % columns;

                for (int i = 0, col = 0; col < columns && i < totalVisibleChildren; col++)
                {
                    int itemsInCurrentColumn = itemsPerColumn + (col < extraItems ? 1 : 0);

                    for (int j = 0; j < itemsInCurrentColumn && i < totalVisibleChildren; i++, j++)
                    {
                        // j restarts at 0 for each column, so each column fills from the top.
                        Rect bounds = new Rect(col * childWidth, j * childHeight, childWidth, childHeight);
                        visibleChildren[i].Arrange(bounds);
                    }
                }
            }
            else
            {
                // With 3 rows, children 0 to 2 fill the first column and child 3 starts the
                // second.
                int currentRow = 0;
                int currentColumn = 0;
                for (int i = 0; i < totalVisibleChildren; i++)
                {
                    if (currentRow >= rows)
                    {
                        currentRow = 0;
                        currentColumn++;
                    }

                    // Children beyond rows times columns are left unarranged.
                    if (currentColumn >= columns)
                    {
                        break;
                    }

                    Rect bounds = new Rect(currentColumn * childWidth, currentRow * childHeight, childWidth, childHeight);
                    visibleChildren[i].Arrange(bounds);
                    currentRow++;
                }
            }

            // The whole offered size is claimed, however many cells are filled.
            return arrangeSize;
        }
        private void UpdateComputedValues()
        {
            var itemCount = this.InternalChildren.Count;
            // An unset count is derived on each call, so it follows the child count: from the
            // other count when that is set, else as a near-square shape. For example, 10 children
            // gives 4 columns and 3 rows. Both stay at least 1.
            _rows = Rows;
            _columns = Columns;
            if (_rows == 0 || _columns == 0)
            {
                if (_columns == 0)
                    _columns = _rows == 0
                        ? (int)System.Math.Ceiling(System.Math.Sqrt(itemCount))
                        : (int)System.Math.Ceiling((double)itemCount / _rows);
                // The floor of 1 covers zero children: with Rows unset, Sqrt(0) gives 0 columns,
                // and both passes divide by these counts.
                _columns = System.Math.Max(1, _columns);
                if (_rows == 0)
                    _rows = System.Math.Max(1, (int)System.Math.Ceiling((double)itemCount / _columns));
            }
        }
    }
}
