/*
 * Templated content control whose HeatBackground colour tracks where Value sits between MinValue
 * and MaxValue. A change to any of those three properties recomputes the brush. The colour goes
 * from red at the minimum, through orange at the midpoint, to green at the maximum, with each half
 * interpolated linearly per colour channel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class TrayHeatMap : ContentControl
    {
        static TrayHeatMap()
        {
            // Makes the control use the default style keyed by TrayHeatMap instead of the one
            // inherited from ContentControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TrayHeatMap), new FrameworkPropertyMetadata(typeof(TrayHeatMap)));
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public Brush HeatBackground
        {
            get { return (Brush)GetValue(HeatBackgroundProperty); }
            set { SetValue(HeatBackgroundProperty, value); }
        }

        private static readonly Color MinColor = Color.FromRgb(244, 89, 105);   // 对应 #F45969
        private static readonly Color MidColor = Color.FromRgb(250, 143, 11);   // 对应 #FA8F0B
        private static readonly Color MaxColor = Color.FromRgb(72, 197, 101);   // 对应 #48C565
        // 定义依赖属性
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(TrayHeatMap), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int), typeof(TrayHeatMap),
                new PropertyMetadata(0, OnRangeRelatedPropertyChanged));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(int), typeof(TrayHeatMap),
                new PropertyMetadata(0, OnRangeRelatedPropertyChanged));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(int), typeof(TrayHeatMap),
                new PropertyMetadata(0, OnRangeRelatedPropertyChanged));

        /// <summary>
        /// Starts at the midpoint colour, the same colour shown whenever MinValue equals MaxValue.
        /// </summary>
        public static readonly DependencyProperty HeatBackgroundProperty =
            DependencyProperty.Register("HeatBackground", typeof(Brush), typeof(TrayHeatMap), new PropertyMetadata(new SolidColorBrush(MidColor)));

        // 当 Value、MaxValue 或 MinValue 发生变化时的回调函数
        private static void OnRangeRelatedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TrayHeatMap trayHeatMap = (TrayHeatMap)d;
            trayHeatMap.UpdateHeatBackground();
        }

        // 更新 HeatBackground 属性的方法
        private void UpdateHeatBackground()
        {
            var minValue = MinValue;
            var maxValue = MaxValue;
            var value = Value;


            // This also covers the initial state, where all three properties are 0.
            if (maxValue == minValue) // 防止除零错误
            {
                HeatBackground = new SolidColorBrush(MidColor);
                return;
            }

            // A value outside the range is pinned to the nearer bound, so it shows that end's
            // colour.
            double clampedValue = Math.Max(minValue, Math.Min(maxValue, value));

            double middleValue = (minValue + maxValue) / 2.0;

            Color interpolatedColor;
            if (clampedValue <= middleValue)
            {
                // Lower half example: a range of 0 to 100 puts the middle at 50, so value 25 gives
                // t = 25 / 50 = 0.5, halfway from MinColor to MidColor. The denominator never
                // drops below 1.
                var t = (clampedValue - minValue) / Math.Max(1.0, (middleValue - minValue));
                interpolatedColor = Lerp(MinColor, MidColor, t);
            }
            else
            {
                // Upper half example: value 75 in 0 to 100 gives t = (75 - 50) / 50 = 0.5, halfway
                // from MidColor to MaxColor.
                var t = (clampedValue - middleValue) / Math.Max(1.0, (maxValue - middleValue));
                interpolatedColor = Lerp(MidColor, MaxColor, t);
            }

            HeatBackground = new SolidColorBrush(interpolatedColor);
        }
        private static Color Lerp(Color a, Color b, double t)
        {
            // Clamping t to 0..1 keeps each channel between the two colours' values, so the byte
            // casts stay within 0 to 255.
            t = Math.Max(0, Math.Min(1, t));
            // Channels are rounded separately; red at t 0.5 between 244 and 250 becomes 247.
            byte r = (byte)Math.Round(a.R + (b.R - a.R) * t);
            byte g = (byte)Math.Round(a.G + (b.G - a.G) * t);
            byte bl = (byte)Math.Round(a.B + (b.B - a.B) * t);
            return Color.FromRgb(r, g, bl);
        }
    }
}
