/*
 * Edits an IP address as four text parts kept in step with one IPAddress string through two
 * dependency-property callbacks. Setting any part rebuilds IPAddress by joining the four parts
 * with dots. Setting IPAddress splits it on dots and writes the parts back, but only when there
 * are exactly four pieces. The loop ends because WPF raises a changed callback only when a value
 * actually differs, and writing back the same part values changes nothing. A separate handler
 * screens typed text down to digits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.UI.Controls
{
    public partial class IPAddressControl : UserControl
    {
        public IPAddressControl()
        {
            InitializeComponent();

            Part1 = "0";
            Part2 = "0";
            Part3 = "2";
            Part4 = "0";
        }

        // IP地址字符串属性
        public string IPAddress
        {
            get => (string)GetValue(IPAddressProperty);
            set => SetValue(IPAddressProperty, value);
        }

        public static readonly DependencyProperty IPAddressProperty =
            DependencyProperty.Register("IPAddress", typeof(string), typeof(IPAddressControl),
                new PropertyMetadata("0.0.0.0", OnIPAddressChanged));

        // 处理IP地址变更的静态方法
        private static void OnIPAddressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is IPAddressControl control && e.NewValue is string ipAddress)
            {
                // 将IP地址拆分为四个部分
                var parts = ipAddress.Split('.');
                // A null value fails the pattern test above and is ignored. A string with other
                // than four dot-separated pieces, such as "10.0.1", stays in IPAddress but leaves
                // the parts unchanged, so the two disagree until a part is next set.
                if (parts.Length == 4)
                {
                    // 更新各部分属性
                    control.Part1 = parts[0];
                    control.Part2 = parts[1];
                    control.Part3 = parts[2];
                    control.Part4 = parts[3];
                }
            }
        }

        // 属性定义
        public string Part1
        {
            get => (string)GetValue(Part1Property);
            set => SetValue(Part1Property, value);
        }
        public string Part2
        {
            get => (string)GetValue(Part2Property);
            set => SetValue(Part2Property, value);
        }
        public string Part3
        {
            get => (string)GetValue(Part3Property);
            set => SetValue(Part3Property, value);
        }
        public string Part4
        {
            get => (string)GetValue(Part4Property);
            set => SetValue(Part4Property, value);
        }

        public static readonly DependencyProperty Part1Property =
            DependencyProperty.Register("Part1", typeof(string), typeof(IPAddressControl),
                new PropertyMetadata("", OnPartChanged));

        public static readonly DependencyProperty Part2Property =
            DependencyProperty.Register("Part2", typeof(string), typeof(IPAddressControl),
                new PropertyMetadata("", OnPartChanged));

        public static readonly DependencyProperty Part3Property =
            DependencyProperty.Register("Part3", typeof(string), typeof(IPAddressControl),
                new PropertyMetadata("", OnPartChanged));

        public static readonly DependencyProperty Part4Property =
            DependencyProperty.Register("Part4", typeof(string), typeof(IPAddressControl),
                new PropertyMetadata("", OnPartChanged));

        // 任何部分变更时，更新整体IP地址
        private static void OnPartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is IPAddressControl control)
            {
                // Empty parts still produce their dots, so four empty parts give "...".
                control.IPAddress = $"{control.Part1}.{control.Part2}.{control.Part3}.{control.Part4}";
            }
        }

        // 输入验证 - 只允许数字
        private void NumberOnly(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled stops text that int.TryParse rejects, such as "a" or ".",
            // from reaching the box.
            e.Handled = !int.TryParse(e.Text, out _);
        }
    }
}
