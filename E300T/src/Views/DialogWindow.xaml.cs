/*
 * Hosts Prism dialogs in a window laid over the main window. It copies the main window's size and
 * position, follows its moves and resizes while open, and uses a nearly transparent background for
 * the on-screen keyboard and a half-dark overlay for every other dialog. A keyboard dialog closes
 * when the mouse is both pressed and released on this window.
 */
using Ixdelia.E300T.Infrastructure.Views;
using Prism.Dialogs;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace E300T.Views
{
    /// <summary>
    /// DialogWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DialogWindow : Window,IDialogWindow
    {
        public IDialogResult Result { get; set; }
        /// <summary>
        /// Set only by MouseDown, so a release whose press happened before this window received a
        /// mouse press does not close the keyboard.
        /// </summary>
        bool canClose = false;
        public DialogWindow()
        {
            InitializeComponent();
            this.Loaded += DialogWindow_Loaded;
            this.MouseDown += DialogWindow_MouseDown;
            this.MouseUp += DialogWindow_MouseUp;
            this.Width = Application.Current.MainWindow.Width;
            this.Height = Application.Current.MainWindow.Height;
            this.Left = Application.Current.MainWindow.Left;
            this.Top = Application.Current.MainWindow.Top;
            // These handlers are attached to the main window and are detached when this dialog closes.
            Window mainWindow = Application.Current.MainWindow;
            mainWindow.LocationChanged += MainWindow_LocationChanged;
            mainWindow.SizeChanged += MainWindow_SizeChanged;
            this.Closed += (s, args) =>
            {
                mainWindow.LocationChanged -= MainWindow_LocationChanged;
                mainWindow.SizeChanged -= MainWindow_SizeChanged;
            };
            canClose = false;
        }

        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            this.Left = Application.Current.MainWindow.Left;
            this.Top = Application.Current.MainWindow.Top;
        }

        private void DialogWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            canClose = true;
        }

        /// <summary>
        /// Only the position is copied on resize; Width and Height keep the values taken in the
        /// constructor.
        /// </summary>
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Left = Application.Current.MainWindow.Left;
            this.Top = Application.Current.MainWindow.Top;
        }

        /// <summary>
        /// Closes only when the content is a KeyBoard and a MouseDown has already reached this
        /// window; empty content returns early, and any exception is caught and ignored.
        /// </summary>
        private void DialogWindow_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if((sender as DialogWindow).Content==null) return;
                if ((sender as DialogWindow).Content.GetType() == typeof(KeyBoard) && canClose)
                {
                    this.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// ARGB 01 gives the keyboard a backdrop that is almost invisible, and 88 gives other
        /// dialogs a half-opaque dark gray overlay.
        /// </summary>
        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if ((sender as DialogWindow).Content.GetType() == typeof(KeyBoard))
            {
                this.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#01FFFFFF"));
            }
            else 
            {
                this.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#883E3E3E"));
            }
        }
    }
}
