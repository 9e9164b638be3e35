/*
 * Shows a product card whose picture arrives as a base64 string. Setting ImageStr triggers a
 * change callback that decodes the string into a frozen BitmapImage stored in ProductImage, for a
 * template to bind to. The visibility and program name properties are plain stored values. Nothing
 * here switches them when an image arrives.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using System;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class ProductCard : Control
    {
        /// <summary>
        /// The defaults are icon visible and image collapsed. Showing the picture needs both values
        /// changed by the user of the control.
        /// </summary>
        public static readonly DependencyProperty IconVisibityProperty =
            DependencyProperty.Register("IconVisibity", typeof(Visibility), typeof(ProductCard), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty ImageVisibityProperty =
            DependencyProperty.Register("ImageVisibity", typeof(Visibility), typeof(ProductCard), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Registers OnImageStrChanged, so each new ImageStr value is decoded synchronously, on the
        /// thread that sets it.
        /// </summary>
        public static readonly DependencyProperty ImageStrProperty =
            DependencyProperty.Register("ImageStr", typeof(string), typeof(ProductCard), new PropertyMetadata("", OnImageStrChanged));

        public static readonly DependencyProperty ProgramNameProperty =
            DependencyProperty.Register("ProgramName", typeof(string), typeof(ProductCard), new PropertyMetadata(""));

        public static readonly DependencyProperty ProductImageProperty =
            DependencyProperty.Register("ProductImage", typeof(BitmapImage), typeof(ProductCard), new PropertyMetadata(null));

        /// <summary>
        /// 图标显隐
        /// </summary>
        public Visibility IconVisibity
        {
            get { return (Visibility)GetValue(IconVisibityProperty); }
            set { SetValue(IconVisibityProperty, value); }
        }

        /// <summary>
        /// 影像显隐
        /// </summary>
        public Visibility ImageVisibity
        {
            get { return (Visibility)GetValue(ImageVisibityProperty); }
            set { SetValue(ImageVisibityProperty, value); }
        }

        /// <summary>
        ///  图片字符串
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

        //更新图片
        private static void OnImageStrChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Null or empty strings are ignored and leave the previous ProductImage in place. Text
            // that is not valid base64 makes Convert.FromBase64String throw a FormatException.
            ProductCard card = (ProductCard)d;
            if (card.ImageStr != "" && card.ImageStr != null)
            { 
                //将图像字符串从基64格式转换为二进制数组 
                byte[] bytes = Convert.FromBase64String(card.ImageStr);
                using (MemoryStream ms = new MemoryStream(bytes))
                {
                    card.ProductImage = new BitmapImage();
                    card.ProductImage.BeginInit();
                    card.ProductImage.StreamSource = ms;//以MemoryStream内存流数据作为BitmapSource位图解码器的数据源
                    card.ProductImage.CacheOption = BitmapCacheOption.OnLoad;//放入内存中，图片一旦解码完成，不再占用资源
                    card.ProductImage.EndInit();
                    // Because OnLoad decodes during EndInit, the stream can be disposed when the
                    // using block ends. Freezing then makes the image read-only and usable from
                    // other threads.
                    card.ProductImage.Freeze();
                }
            }
        }

        public BitmapImage ProductImage
        {
            get { return (BitmapImage)GetValue(ProductImageProperty); }
            set { SetValue(ProductImageProperty, value); }
        }
    }
}
