// Stand-in for LiveChartsCore.SkiaSharpView.WPF (CartesianChart, PieChart), which is not served here.
// Each control draws its bound series with the served LiveCharts core (SKCartesianChart, SKPieChart) into an image
// of its own size; it is not interactive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView.SKCharts;
using SkiaSharp;

namespace LiveChartsCore.SkiaSharpView.WPF
{
    public abstract class ChartElement : FrameworkElement
    {
        protected static DependencyProperty Register<T>(string name, Type owner) => DependencyProperty.Register(
            name, typeof(T), owner, new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        protected abstract SKImage Draw(int width, int height);

        /// <summary>
        /// This only redraws when a property is set to a new value or the layout changes.
        /// LiveCharts' WPF charts also follow changes inside the bound series collections and their
        /// values. Here, points added to a bound collection stay unseen until the next redraw.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            int width = (int)RenderSize.Width, height = (int)RenderSize.Height;
            if (width < 1 || height < 1) return;
            using SKImage image = Draw(width, height);
            using SKData png = image.Encode(SKEncodedImageFormat.Png, 100);
            var frame = BitmapFrame.Create(new MemoryStream(png.ToArray()), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            drawingContext.DrawImage(frame, new Rect(RenderSize));
        }
    }

    public class CartesianChart : ChartElement
    {
        public static readonly DependencyProperty SeriesProperty = Register<IEnumerable<ISeries>>(nameof(Series), typeof(CartesianChart));
        public static readonly DependencyProperty XAxesProperty = Register<IEnumerable<ICartesianAxis>>(nameof(XAxes), typeof(CartesianChart));
        public static readonly DependencyProperty YAxesProperty = Register<IEnumerable<ICartesianAxis>>(nameof(YAxes), typeof(CartesianChart));

        public IEnumerable<ISeries> Series { get => (IEnumerable<ISeries>)GetValue(SeriesProperty); set => SetValue(SeriesProperty, value); }
        public IEnumerable<ICartesianAxis> XAxes { get => (IEnumerable<ICartesianAxis>)GetValue(XAxesProperty); set => SetValue(XAxesProperty, value); }
        public IEnumerable<ICartesianAxis> YAxes { get => (IEnumerable<ICartesianAxis>)GetValue(YAxesProperty); set => SetValue(YAxesProperty, value); }

        protected override SKImage Draw(int width, int height)
        {
            var chart = new SKCartesianChart { Width = width, Height = height, Series = Series ?? Array.Empty<ISeries>() };
            if (XAxes != null) chart.XAxes = XAxes;
            if (YAxes != null) chart.YAxes = YAxes;
            return chart.GetImage();
        }
    }

    public class PieChart : ChartElement
    {
        public static readonly DependencyProperty SeriesProperty = Register<IEnumerable<ISeries>>(nameof(Series), typeof(PieChart));

        public IEnumerable<ISeries> Series { get => (IEnumerable<ISeries>)GetValue(SeriesProperty); set => SetValue(SeriesProperty, value); }

        protected override SKImage Draw(int width, int height)
            => new SKPieChart { Width = width, Height = height, Series = Series ?? Array.Empty<ISeries>() }.GetImage();
    }
}
