/*
 * Draws a horizontal scale into a template Canvas named canv. There are 60 tick slots across the
 * control's width, with taller marks every fifth slot and the tallest, labelled, every tenth; the
 * labels rise in sixths of Length up to Length. OnRender rebuilds all children from ActualWidth,
 * Length and Vertical on each pass, while the Length change callback redraws immediately once the
 * canvas exists. Vertical picks which canvas edge the ticks start from.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class Ruler : Control
    {
        static Ruler()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Ruler), new FrameworkPropertyMetadata(typeof(Ruler)));
        }

        /// <summary>
        /// Length is the value printed at the last label and defaults to 3000. Its change callback
        /// is OnWidthChanged, which fires on Length changes rather than on width changes.
        /// </summary>
        public static readonly DependencyProperty LengthProperty =
            DependencyProperty.Register("Length", typeof(int), typeof(Ruler), new PropertyMetadata(3000, OnWidthChanged));

        /// <summary>
        /// Only Bottom and Top draw anything; any other alignment leaves the canvas empty after it
        /// is cleared.
        /// </summary>
        public static readonly DependencyProperty VerticalProperty =
            DependencyProperty.Register("Vertical", typeof(VerticalAlignment), typeof(Ruler), new PropertyMetadata(VerticalAlignment.Bottom, OnVerticalChanged));

        private Canvas canv;

        public int Length
        {
            get { return (int)GetValue(LengthProperty); }
            set { SetValue(LengthProperty, value); }
        }

        public VerticalAlignment Vertical
        {
            get { return (VerticalAlignment)GetValue(VerticalProperty); }
            set { SetValue(VerticalProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            canv = GetTemplateChild("canv") as Canvas;
        }

        /// <summary>
        /// Number of labelled sections; section * 10 gives 60 tick slots.
        /// </summary>
        private int section = 6;

        /// <summary>
        /// Returns early until OnApplyTemplate has stored the canvas, so a Length set before
        /// templating is drawn by the next OnRender.
        /// </summary>
        private static void OnWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (Ruler)d;
            if (item.canv == null)
            {
                return;
            }

            item.canv.Children.Clear();
            // Integer pixel step per slot: 600 px gives 600 / 60 = 10, and 650 px also gives 10,
            // leaving 50 px unused at the right. Widths under 60 give 0 and stack every tick at X
            // 0.
            int interval = (int)item.ActualWidth / (item.section * 10);
            if (item.Vertical == VerticalAlignment.Bottom)
            {
                for (int i = 1; i <= item.section * 10; i++)
                {
                    int y2 = 10;

                    if (i % 5 == 0)
                        y2 = 18;

                    if (i % 10 == 0)
                    {
                        y2 = 25;
                        TextBlock text = new TextBlock();
                        // The label value is i * Length / 60 in integer arithmetic: Length 3000 at
                        // i = 10 gives 500, and Length 1000 gives 166.
                        text.Text = (i * item.Length / (item.section * 10)).ToString();
                        text.FontSize = 12;
                        text.Width = 45;
                        text.Height = text.FontSize + 4;
                        text.HorizontalAlignment = HorizontalAlignment.Left;
                        text.Foreground = Brushes.White;
                        // Each label starts at the previous slot's X and is turned 90 degrees by
                        // LayoutTransform, so the text runs vertically.
                        Canvas.SetLeft(text, (i - 1) * interval);
                        text.LayoutTransform = new RotateTransform() { Angle = 90 };
                        item.canv.Children.Add(text);
                    }

                    // Slot 60 gets a label but no line, so no tick appears at the far right.
                    if (i < item.section * 10)
                        item.canv.Children.Add(new Line() { X1 = i * interval, X2 = i * interval, Y1 = 0, Y2 = y2, Stroke = Brushes.White, StrokeThickness = 1 });
                }
            }

            if (item.Vertical == VerticalAlignment.Top)
            {
                for (int i = 1; i <= item.section * 10; i++)
                {
                    int y2 = 10;

                    if (i % 5 == 0)
                        y2 = 18;

                    if (i % 10 == 0)
                    {
                        y2 = 25;
                        TextBlock text = new TextBlock();
                        text.Text = (i * item.Length / (item.section * 10)).ToString();
                        text.FontSize = 12;
                        text.Width = 45;
                        text.Height = text.FontSize + 4;
                        text.HorizontalAlignment = HorizontalAlignment.Right;
                        text.Foreground = Brushes.White;
                        Canvas.SetLeft(text, (i - 1) * interval);
                        text.LayoutTransform = new RotateTransform() { Angle = 90 };
                        item.canv.Children.Add(text);
                    }

                    if (i < item.section * 10)
                        item.canv.Children.Add(new Line() { X1 = i * interval, X2 = i * interval, Y1 = 0, Y2 = y2, Stroke = Brushes.White, StrokeThickness = 1, VerticalAlignment = VerticalAlignment.Bottom });
                }
            }
        }

        private static void OnVerticalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// OnRender needs canv from the template. All children are discarded and rebuilt on every
        /// render pass, picking up the current ActualWidth.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            canv.Children.Clear();
            int interval = (int)this.ActualWidth / (section * 10);

            // In the Bottom case, ticks run from Y 0 down to y2, so they hang from the canvas's
            // top edge.
            if (Vertical == VerticalAlignment.Bottom)
            {
                for (int i = 1; i <= section * 10; i++)
                {
                    int y2 = 10;

                    if (i % 5 == 0)
                        y2 = 18;

                    if (i % 10 == 0)
                    {
                        y2 = 25;
                        TextBlock text = new TextBlock();
                        text.Text = (i * Length / (section * 10)).ToString();
                        text.FontSize = 12;
                        text.Width = 45;
                        text.Height = text.FontSize + 4;
                        text.HorizontalAlignment = HorizontalAlignment.Left;
                        text.Foreground = Brushes.White;
                        Canvas.SetLeft(text, (i - 1) * interval);
                        text.LayoutTransform = new RotateTransform() { Angle = 90 };
                        canv.Children.Add(text);
                    }

                    if (i < section * 10)
                        canv.Children.Add(new Line() { X1 = i * interval, X2 = i * interval, Y1 = 0, Y2 = y2, Stroke = Brushes.White, StrokeThickness = 1 });
                }
            }

            if (Vertical == VerticalAlignment.Top)
            {
                for (int i = 1; i <= section * 10; i++)
                {
                    int y2 = 10;

                    if (i % 5 == 0)
                        y2 = 18;

                    if (i % 10 == 0)
                    {
                        y2 = 25;
                        TextBlock text = new TextBlock();
                        text.Text = (i * Length / (section * 10)).ToString();
                        text.FontSize = 12;
                        text.Width = 45;
                        text.Height = text.FontSize + 4;
                        text.HorizontalAlignment = HorizontalAlignment.Right;
                        text.VerticalAlignment = VerticalAlignment.Bottom;
                        text.Foreground = Brushes.White;
                        Canvas.SetLeft(text, (i - 1) * interval);
                        text.LayoutTransform = new RotateTransform() { Angle = 90 };
                        canv.Children.Add(text);
                    }

                    // In the Top case, ticks span canv.ActualHeight - y2 to canv.ActualHeight,
                    // rising from the bottom edge; a 40 px canvas gives a labelled tick from 15 to
                    // 40.
                    if (i < section * 10)
                        canv.Children.Add(new Line() { X1 = i * interval, X2 = i * interval, Y1 = canv.ActualHeight - y2, Y2 = canv.ActualHeight, Stroke = Brushes.White, StrokeThickness = 1 });
                }
            }
        }
    }
}
