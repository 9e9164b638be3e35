/*
 * Draws a horizontal ruler from Line and TextBlock children on the template's canv canvas. The
 * width is split into section * 10 (60) equal steps with short, medium and long ticks, and every
 * tenth step carries a rotated label scaled to Length. The same construction runs in two places:
 * in the Length change callback once the template has supplied the canvas, and in OnRender on
 * every render. Each clears the canvas first, so ticks are never duplicated.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Ixdelia.E300T.UI.Controls
{
    public class Ruler : Control
    {
        static Ruler()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Ruler), new FrameworkPropertyMetadata(typeof(Ruler)));
        }

        /// <summary>
        /// The template canvas named canv; null until OnApplyTemplate runs.
        /// </summary>
        private Canvas canv;

        /// <summary>
        /// The value at the right end. The label for step i reads i * Length / 60 in integer
        /// arithmetic, so Length 3000 gives labels 500, 1000, ... 3000.
        /// </summary>
        public static readonly DependencyProperty LengthProperty =
            DependencyProperty.Register(nameof(Length), typeof(int), typeof(Ruler),
                new PropertyMetadata(3000, OnWidthChanged));

        public int Length
        {
            get => (int)GetValue(LengthProperty);
            set => SetValue(LengthProperty, value);
        }


        public override void OnApplyTemplate()
        {
            this.canv = base.GetTemplateChild("canv") as Canvas;
        }

        /// <summary>
        /// Returns while the template canvas is not yet available, and OnRender builds the ticks
        /// once it is; any change to the tick layout here must be mirrored in OnRender.
        /// </summary>
        private static void OnWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (Ruler)d;
            if (c.canv == null)
            {
                return;
            }
            c.canv.Children.Clear();
            // Integer pixel spacing: an ActualWidth of 600 gives 10, and widths below 60 give 0,
            // which stacks every tick at the left edge.
            var specing = (int)c.ActualWidth / (c.section * 10);
            for (int i = 1; i <= c.section * 10; i++)
            {
                // Tick heights are 25 on every tenth step (with a label), 18 on other multiples of
                // five and 10 otherwise.
                var h = 10;
                if (i % 5 == 0)
                {
                    h = 18;
                }
                if (i % 10 == 0)
                {
                    h = 25;
                    var t = new TextBlock
                    {
                        Text = (i * c.Length / (c.section * 10)).ToString(),
                        FontSize = 16,
                        Width = 45,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };
                    t.Height = t.FontSize + 4;
                    // The label starts one step left of its tick and is turned 90 degrees by a
                    // LayoutTransform.
                    Canvas.SetLeft(t, (i - 1) * specing);
                    t.LayoutTransform = new RotateTransform { Angle = 90 };
                    c.canv.Children.Add(t);
                }

                // The final step, at the ruler's right end, gets a label but no tick line.
                if (i < c.section * 10)
                {
                    c.canv.Children.Add(new Line { X1 = i * specing, X2 = i * specing, Y1 = 0, Y2 = h, Stroke = Brushes.Black, StrokeThickness = 1 });
                }
            }
        }

        /// <summary>
        /// Number of labelled sections; 6 gives 60 steps.
        /// </summary>
        int section = 6;

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Unlike the Length callback, this assumes the canvas exists, so the template must
            // contain canv.
            this.canv.Children.Clear();
            var specing = (int)base.ActualWidth / (this.section * 10);
            for (int i = 1; i <= this.section * 10; i++)
            {
                var h = 10;
                if (i % 5 == 0)
                {
                    h = 18;
                }
                if (i % 10 == 0)
                {
                    h = 25;
                    var t = new TextBlock
                    {
                        Text = (i * this.Length / (this.section * 10)).ToString(),
                        FontSize = 16,
                        Width = 45,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };
                    t.Height = t.FontSize + 4;
                    Canvas.SetLeft(t, (i - 1) * specing);
                    t.LayoutTransform = new RotateTransform { Angle = 90 };
                    this.canv.Children.Add(t);
                }

                if (i < this.section * 10)
                {
                    this.canv.Children.Add(new Line { X1 = i * specing, X2 = i * specing, Y1 = 0, Y2 = h, Stroke = Brushes.Black, StrokeThickness = 1 });
                }
            }
        }
    }
}
