/*
 * Lays out children in equal cells that fill column by column, top to bottom, instead of
 * UniformGrid's row-first order. Measure and arrange both first recompute the row and column
 * counts from Rows, Columns and the child count. Arrange then either fills each column up to the
 * row count or, when IsEvenlyDistributed is set, spreads the visible children across the columns
 * as evenly as possible.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Ixdelia.E300T.UI.Controls
{
    public class VerticalUniformGrid : UniformGrid
    {
        public static readonly DependencyProperty IsEvenlyDistributedProperty =
            DependencyProperty.Register("IsEvenlyDistributed", typeof(bool), typeof(VerticalUniformGrid),
                new PropertyMetadata(false));

        private int _rows;
        private int _columns;

        public bool IsEvenlyDistributed
        {
            get => (bool)GetValue(IsEvenlyDistributedProperty);
            set => SetValue(IsEvenlyDistributedProperty, value);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            UpdateComputedValues();
            // Each child is measured against one cell. An infinite constraint divides to infinity,
            // so that child is measured unbounded in that direction.
            var childConstraint = new Size(constraint.Width / _columns, constraint.Height / _rows);
            var maxWidth = 0.0;
            var maxHeight = 0.0;

            foreach (UIElement child in InternalChildren)
            {
                child.Measure(childConstraint);
                maxWidth = System.Math.Max(maxWidth, child.DesiredSize.Width);
                maxHeight = System.Math.Max(maxHeight, child.DesiredSize.Height);
            }

            // Takes the whole constraint; an infinite dimension from a scrolling parent is sized
            // from the largest child instead.
            return new Size(double.IsInfinity(constraint.Width) ? maxWidth * _columns : constraint.Width,
                double.IsInfinity(constraint.Height) ? maxHeight * _rows : constraint.Height);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UpdateComputedValues();

            // "height" holds the cell width and "width" the cell height. Every Rect below passes
            // them in that order, with x taken from the column and y from the position within it.
            var height = arrangeSize.Width / _columns;
            var width = arrangeSize.Height / _rows;

            var rows = _rows;
            var columns = _columns;

            // Collapsed children get no slot, but the counts from UpdateComputedValues include
            // them, so collapsing children can leave empty cells at the end.
            var visibleChildren = InternalChildren.Cast<UIElement>().Where(c => c.Visibility != Visibility.Collapsed)
                .ToList();
            var count = visibleChildren.Count;

            if (IsEvenlyDistributed)
            {
                // Example: 7 visible children over 3 columns give 3, 2 and 2 per column, with the
                // extra child going to the leftmost column. In this mode the row count does not
                // cap a column.
                var itemsPerColumn = count / columns;
                var remainingItems = count % columns;
                var index = 0;

                for (var row = 0; row < columns && index < count; row++)
                {
                    var itemsInThisColumn = itemsPerColumn + (row < remainingItems ? 1 : 0);

                    for (var col = 0; col < itemsInThisColumn && index < count; col++)
                    {
                        var finalRect = new Rect(row * height, col * width, height, width);
                        visibleChildren[index].Arrange(finalRect);
                        index++;
                    }
                }
            }
            else
            {
                var currentRow = 0;
                var currentColumn = 0;

                for (var index = 0; index < count; index++)
                {
                    // Example with 2 rows: children 0 and 1 fill column 0, and child 2 wraps to
                    // the top of column 1. Children beyond Rows × Columns are left unarranged.
                    if (currentRow >= rows)
                    {
                        currentRow = 0;
                        currentColumn++;
                    }

                    if (currentColumn >= columns) break;
                    var finalRect = new Rect(currentColumn * height, currentRow * width, height, width);
                    visibleChildren[index].Arrange(finalRect);
                    currentRow++;
                }
            }

            return arrangeSize;
        }

        private void UpdateComputedValues()
        {
            // This counts collapsed children too, unlike the visible list used in arrange.
            var childCount = InternalChildren.Count;

            // Only when Rows or Columns is unset; 5 children give 3 columns and 2 rows. The values
            // are recomputed on each call, so they follow the child count.
            _rows = Rows;
            _columns = Columns;
            if (_rows == 0 || _columns == 0)
            {
                if (_columns == 0)
                    _columns = _rows == 0
                        ? (int)System.Math.Ceiling(System.Math.Sqrt(childCount))
                        : (int)System.Math.Ceiling((double)childCount / _rows);
                _columns = System.Math.Max(1, _columns);
                if (_rows == 0)
                    _rows = System.Math.Max(1, (int)System.Math.Ceiling((double)childCount / _columns));
            }
        }
    }
}
