/*
 * Lays every child on top of the others in the same rectangle. The panel asks for the largest
 * width and the largest height that any child wants, then gives each child the whole arranged
 * area.
 */
using Ixdelia.E300T.UI.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.E300T.UI.Controls
{
    public class SimplePanel : Panel
    {
        protected override Size MeasureOverride(Size constraint)
        {
            Size desiredSize = new Size();

            foreach (UIElement child in this.InternalChildren)
            {
                if (child != null)
                {
                    child.Measure(constraint);
                    // Width and height are maximized separately, so children of 100x20 and 40x60
                    // give a desired size of 100x60.
                    desiredSize.Width = Math.Max(desiredSize.Width, child.DesiredSize.Width);
                    desiredSize.Height = Math.Max(desiredSize.Height, child.DesiredSize.Height);
                }
            }

            return desiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            foreach (UIElement child in this.InternalChildren)
            {
                child?.Arrange(new Rect(arrangeSize));
            }

            return arrangeSize;
        }
    }
}
