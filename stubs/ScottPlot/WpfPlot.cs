// Stand-in for ScottPlot 4's WpfPlot and Plot: draws scatter lines and crosshair lines in plain WPF.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ScottPlot.Plottable;

namespace ScottPlot
{
    public class Configuration
    {
        /// <summary>
        /// These flags are only stored and nothing reads them: this stub handles no mouse pan, zoom
        /// or double-click, unlike ScottPlot's WpfPlot.
        /// </summary>
        public bool DoubleClickBenchmark { get; set; } = true;
        public bool LockHorizontalAxis { get; set; }
        public bool LockVerticalAxis { get; set; }
    }

    public class Plot
    {
        internal readonly List<(double[] xs, double[] ys)> Scatters = new();
        internal readonly List<VLine> VLines = new();
        internal readonly List<HLine> HLines = new();
        internal string XLabelText, YLabelText;
        internal double XMin = -10, XMax = 10, YMin = -10, YMax = 10;

        public void XLabel(string label) => XLabelText = label;

        public void YLabel(string label) => YLabelText = label;

        /// <summary>
        /// Returns nothing and draws every series with one fixed blue pen, whereas ScottPlot 4
        /// returns the new scatter plottable and gives each series its own palette color.
        /// </summary>
        public void AddScatterLines(double[] xs, double[] ys) => Scatters.Add((xs, ys));

        public VLine AddVerticalLine(double x)
        {
            var line = new VLine { X = x };
            VLines.Add(line);
            return line;
        }

        public HLine AddHorizontalLine(double y)
        {
            var line = new HLine { Y = y };
            HLines.Add(line);
            return line;
        }

        /// <summary>Fits the axes to the scatter data with a 5 % margin.</summary>
        public void AxisAuto()
        {
            var xs = Scatters.SelectMany(s => s.xs).ToList();
            var ys = Scatters.SelectMany(s => s.ys).ToList();
            if (xs.Count == 0) return;
            (XMin, XMax) = Fit(xs.Min(), xs.Max());
            (YMin, YMax) = Fit(ys.Min(), ys.Max());
        }

        private static (double, double) Fit(double min, double max)
        {
            var pad = max > min ? (max - min) * 0.05 : 1;
            return (min - pad, max + pad);
        }
    }

    public class WpfPlot : FrameworkElement
    {
        public Configuration Configuration { get; } = new();
        public Plot Plot { get; } = new();

        public void Refresh() => InvalidateVisual();

        public (double x, double y) GetMouseCoordinates()
        {
            var p = Mouse.GetPosition(this);
            return (Plot.XMin + p.X / Math.Max(ActualWidth, 1) * (Plot.XMax - Plot.XMin),
                    Plot.YMax - p.Y / Math.Max(ActualHeight, 1) * (Plot.YMax - Plot.YMin));
        }

        private Point ToPixel(double x, double y) => new(
            (x - Plot.XMin) / (Plot.XMax - Plot.XMin) * ActualWidth,
            (Plot.YMax - y) / (Plot.YMax - Plot.YMin) * ActualHeight);

        private static Brush ToBrush(System.Drawing.Color c) => new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B));

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), new Rect(0, 0, ActualWidth, ActualHeight));
            foreach (var (xs, ys) in Plot.Scatters)
            {
                var pen = new Pen(Brushes.SteelBlue, 2);
                for (int i = 1; i < Math.Min(xs.Length, ys.Length); i++)
                    dc.DrawLine(pen, ToPixel(xs[i - 1], ys[i - 1]), ToPixel(xs[i], ys[i]));
            }
            foreach (var v in Plot.VLines.Where(l => l.IsVisible))
            {
                var x = ToPixel(v.X, 0).X;
                dc.DrawLine(new Pen(ToBrush(v.Color), 1), new Point(x, 0), new Point(x, ActualHeight));
                if (v.PositionLabel) DrawLabel(dc, v.X.ToString("0.###"), new Point(x, ActualHeight - 16), v.PositionLabelBackground);
            }
            foreach (var h in Plot.HLines.Where(l => l.IsVisible))
            {
                var y = ToPixel(0, h.Y).Y;
                dc.DrawLine(new Pen(ToBrush(h.Color), 1), new Point(0, y), new Point(ActualWidth, y));
                if (h.PositionLabel) DrawLabel(dc, h.Y.ToString("0.###"), new Point(0, y), h.PositionLabelBackground);
            }
            if (Plot.XLabelText != null) DrawLabel(dc, Plot.XLabelText, new Point(ActualWidth / 2, ActualHeight - 16), System.Drawing.Color.Transparent);
            if (Plot.YLabelText != null) DrawLabel(dc, Plot.YLabelText, new Point(2, 2), System.Drawing.Color.Transparent);
        }

        private void DrawLabel(DrawingContext dc, string text, Point at, System.Drawing.Color background)
        {
            var ft = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), 12, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            dc.DrawRectangle(ToBrush(background), null, new Rect(at, new Size(ft.Width, ft.Height)));
            dc.DrawText(ft, at);
        }
    }
}

namespace ScottPlot.Plottable
{
    public abstract class AxisLine
    {
        public bool IsVisible { get; set; } = true;
        /// <summary>
        /// Dragging, its limits and snapping are only stored here, so lines never move with the
        /// mouse; in ScottPlot, DragEnabled lets the user drag a line within the limits, snapped by
        /// DragSnap.
        /// </summary>
        public bool DragEnabled { get; set; }
        public double DragLimitMin { get; set; } = double.NegativeInfinity;
        public double DragLimitMax { get; set; } = double.PositiveInfinity;
        public System.Drawing.Color Color { get; set; } = System.Drawing.Color.Black;
        public bool PositionLabel { get; set; }
        public System.Drawing.Color PositionLabelBackground { get; set; } = System.Drawing.Color.Black;
        public ScottPlot.SnapLogic.ISnap2D DragSnap { get; set; }
    }

    public class VLine : AxisLine
    {
        public double X { get; set; }
    }

    public class HLine : AxisLine
    {
        public double Y { get; set; }
    }
}

namespace ScottPlot.SnapLogic
{
    public interface ISnap1D
    {
    }

    public interface ISnap2D
    {
    }

    public class NoSnap1D : ISnap1D
    {
    }

    public class Custom1D : ISnap1D
    {
        /// <summary>
        /// The snap function is discarded.
        /// </summary>
        public Custom1D(Func<double, double> snapFunction) { }
    }

    public class Independent2D : ISnap2D
    {
        public Independent2D(ISnap1D x, ISnap1D y) { }
    }
}
