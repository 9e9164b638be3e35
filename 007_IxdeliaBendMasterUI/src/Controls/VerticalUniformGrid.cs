using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Ixdelia.BendMaster.UI.Controls
{
    /// <summary>
    /// UniformGrid that fills column by column, top to bottom, instead of row by row.
    /// </summary>
    public class VerticalUniformGrid : UniformGrid
    {
        public static readonly DependencyProperty IsEvenlyDistributedProperty =
            DependencyProperty.Register("IsEvenlyDistributed", typeof(bool), typeof(VerticalUniformGrid), new PropertyMetadata(false));

        public bool IsEvenlyDistributed
        {
            get { return (bool)GetValue(IsEvenlyDistributedProperty); }
            set { SetValue(IsEvenlyDistributedProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            UpdateComputedValues();

            // Each child gets one cell's share of the space. The panel always asks for the whole
            // constraint.
            Size childConstraint = new Size(constraint.Width / Columns, constraint.Height / Rows);
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(childConstraint);
            }

            return constraint;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UpdateComputedValues();
            double childWidth = arrangeSize.Width / Columns;
            double childHeight = arrangeSize.Height / Rows;

            int rows = Rows;
            int columns = Columns;

            // Collapsed children take no slot and are never arranged.
            var visibleChildren = InternalChildren.Cast<UIElement>().Where(c => c.Visibility != Visibility.Collapsed).ToList();
            int totalVisibleChildren = visibleChildren.Count;

            if (IsEvenlyDistributed)
            {
                // Even mode spreads the items across all columns, and the first columns take the
                // remainder. For example, 7 items in 3 columns gives 3, 2 and 2.
                int itemsPerColumn = totalVisibleChildren / columns;
                int extraItems = totalVisibleChildren % columns;

                for (int i = 0, col = 0; col < columns && i < totalVisibleChildren; col++)
                {
                    int itemsInCurrentColumn = itemsPerColumn + (col < extraItems ? 1 : 0);

                    for (int j = 0; j < itemsInCurrentColumn && i < totalVisibleChildren; i++, j++)
                    {
                        Rect bounds = new Rect(col * childWidth, j * childHeight, childWidth, childHeight);
                        visibleChildren[i].Arrange(bounds);
                    }
                }
            }
            else
            {
                // Fill mode packs each column to Rows before moving right. Items beyond Rows ×
                // Columns are left unarranged.
                int currentRow = 0;
                int currentColumn = 0;
                for (int i = 0; i < totalVisibleChildren; i++)
                {
                    if (currentRow >= rows)
                    {
                        currentRow = 0;
                        currentColumn++;
                    }

                    if (currentColumn >= columns)
                    {
                        break;
                    }

                    Rect bounds = new Rect(currentColumn * childWidth, currentRow * childHeight, childWidth, childHeight);
                    visibleChildren[i].Arrange(bounds);
                    currentRow++;
                }
            }

            return arrangeSize;
        }
        private void UpdateComputedValues()
        {
            // This counts all children, including collapsed ones, so auto-sizing can reserve slots
            // that stay empty.
            var itemCount = this.InternalChildren.Count;
            // If either count is unset, both are derived as a near-square shape. For example, 10
            // children gives 4 columns and 3 rows. With zero children both stay 0 and the
            // divisions above produce infinity or NaN.
            if (Rows == 0 || Columns == 0)
            {
                Columns = (int)System.Math.Ceiling(System.Math.Sqrt(itemCount));
                Rows = (int)System.Math.Ceiling((double)itemCount / Columns);
            }
        }
    }
}
