/*
 * Panel that stacks all children on top of each other. It reports the largest child width and
 * largest child height as its size (children of 100x20 and 50x40 give 100x40) and arranges each
 * child over the full area.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.BendMaster.UI.Controls
{
	public class SimplePanel : Panel
	{
		protected override Size MeasureOverride(Size constraint)
		{
			var size = new Size();
			foreach (UIElement child in InternalChildren)
			{
				if (child != null)
				{
					child.Measure(constraint);
					size.Width = Math.Max(size.Width, child.DesiredSize.Width);
					size.Height = Math.Max(size.Height, child.DesiredSize.Height);
				}
			}
			return size;
		}
		protected override Size ArrangeOverride(Size arrangeSize)
		{
			foreach (UIElement child in InternalChildren)
			{
				if (child != null)
				{
					child.Arrange(new Rect(arrangeSize));
				}
			}
			return arrangeSize;
		}
	}
}
