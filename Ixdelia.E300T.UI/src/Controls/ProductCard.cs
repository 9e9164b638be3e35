/*
 * A product card that shows a program name and a thumbnail decoded from a Base64 string. Setting
 * ImageStr triggers a callback that decodes the string into a frozen BitmapImage and stores it in
 * ProductImage, which the template can bind. The two visibility values are independent settings,
 * and nothing here changes them when an image arrives.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Ixdelia.E300T.UI.Controls;
/// <summary>
/// 产品卡
/// </summary>
public class ProductCard : Control
{
    static ProductCard()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ProductCard), new FrameworkPropertyMetadata(typeof(ProductCard)));
    }

    public static readonly DependencyProperty IconVisibityProperty =
      DependencyProperty.Register(nameof(IconVisibity), typeof(Visibility), typeof(ProductCard), new PropertyMetadata(Visibility.Visible));
    public static readonly DependencyProperty ImageVisibityProperty =
      DependencyProperty.Register(nameof(ImageVisibity), typeof(Visibility), typeof(ProductCard), new PropertyMetadata(Visibility.Collapsed));
    /// <summary>
    /// Defaults to empty, which the callback skips, so no image is built until a non-empty string
    /// is set.
    /// </summary>
    public static readonly DependencyProperty ImageStrProperty =
      DependencyProperty.Register(nameof(ImageStr), typeof(string), typeof(ProductCard), new PropertyMetadata("", new PropertyChangedCallback(OnImageStrChanged)));
    public static readonly DependencyProperty ProgramNameProperty =
      DependencyProperty.Register(nameof(ProgramName), typeof(string), typeof(ProductCard), new PropertyMetadata(""));
    public static readonly DependencyProperty ProductImageProperty =
        DependencyProperty.Register(nameof(ProductImage), typeof(BitmapImage), typeof(ProductCard), new PropertyMetadata());

    /// <summary>
    /// 图标可见性
    /// </summary>
    public Visibility IconVisibity
    {
        get { return (Visibility)GetValue(IconVisibityProperty); }
        set { SetValue(IconVisibityProperty, value); }
    }
    /// <summary>
    /// 图片可见性
    /// </summary>
    public Visibility ImageVisibity
    {
        get { return (Visibility)GetValue(ImageVisibityProperty); }
        set { SetValue(ImageVisibityProperty, value); }
    }
    /// <summary>
    /// 图片的Base64字符串
    /// </summary>
    public string ImageStr
    {
        get { return (string)GetValue(ImageStrProperty); }
        set { SetValue(ImageStrProperty, value); }
    }

    /// <summary>
    /// 程序名称
    /// </summary>
    public string ProgramName
    {
        get { return (string)GetValue(ProgramNameProperty); }
        set { SetValue(ProgramNameProperty, value); }
    }
    /// <summary>
    /// 产品缩略图
    /// </summary>
    public BitmapImage ProductImage
    {
        get { return (BitmapImage)GetValue(ProductImageProperty); }
        set { SetValue(ProductImageProperty, value); }
    }

    private static void OnImageStrChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {

        var product = (ProductCard)d;
        // An empty or null string returns without touching ProductImage, so any previously decoded
        // image stays. A string that is not valid Base64 makes FromBase64String throw a
        // FormatException, which passes out through the property setter.
        if (product.ImageStr != "" && product.ImageStr is not null)
        {
            var imageBytes = Convert.FromBase64String(product.ImageStr); // 将Base64编码的字符串转换为字节数组

            using var ms = new MemoryStream(imageBytes);
            product.ProductImage = new BitmapImage();
            product.ProductImage.BeginInit();
            product.ProductImage.StreamSource = ms;
            // OnLoad reads the whole stream during EndInit. That lets the using declaration
            // dispose the MemoryStream when the callback returns, without leaving the image
            // unreadable.
            product.ProductImage.CacheOption = BitmapCacheOption.OnLoad;
            product.ProductImage.EndInit();
            product.ProductImage.Freeze(); // 让图片变为线程安全资源（重要）
        }
    }
}
