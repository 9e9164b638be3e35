/*
 * Lets the user exchange license files for this machine. GenerateFile writes an encrypted request,
 * built from the board number and the CPU value, to the desktop. ImportLicense decrypts a chosen
 * .eli file and accepts it only if its text matches this machine's hardware in the form
 * DefaultEnsureSafe checks. It then copies the file into the roaming application data folder and
 * calls the callback given to the constructor.
 */
using Ixdelia.E300T.Safe;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Ixdelia.BendMaster.License
{
    /// <summary>
    /// LicenseManagementWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LicenseManagementWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Callback run after a successful import, before the window closes; it may be null.
        /// </summary>
        private Action LicenseConfirm;

        public event PropertyChangedEventHandler PropertyChanged;

        public LicenseManagementWindow(Action action)
        {

            InitializeComponent();
            LicenseConfirm = action;
        }

        /// <summary>
        /// 生成注册文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GenerateFile(object sender, RoutedEventArgs e)
        {
            string board = HardwareHelper.GetBoradNo();
            string cpu = HardwareHelper.GetCpu()?.ToString();
            // The request text places fixed markers between the values, so for board "B1" and CPU
            // "C2" it is "B1IxdeliaC2IxdeliaBendMaster", a different form from the accepted
            // license text.
            string str = board + "Ixdelia" + cpu + "IxdeliaBendMaster";
            var bs = AES.Encrypt(System.Text.Encoding.UTF8.GetBytes(str), SystemSetting.SafeKey);
            // FileMode.Create overwrites any earlier request file on the desktop.
            using (var fs = new System.IO.FileStream(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "//BendMasterLicense.re", System.IO.FileMode.Create))
            {
                fs.Write(bs, 0, bs.Length);
            }
                MessageBox.Show("生成成功，位于桌面,文件名：BendMasterLicense.re");
        }

        /// <summary>
        /// 导入注册文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImportLicense(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".eli";
            dlg.Filter = "License documents (.eli)|*.eli";
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            bool? result = dlg.ShowDialog();
            // Cancelling the dialog gives false, so no file is read.
            if (result.Value)
            {
                var filename = dlg.FileName;
                using (var fs = new System.IO.FileStream(filename, System.IO.FileMode.Open))
                {
                    byte[] buffer = new byte[1000];
                    var i = fs.Read(buffer, 0, 1000);
                    var data = buffer.Take(i).ToArray();
                    var str = System.Text.Encoding.UTF8.GetString(AES.Decrypt(data, SystemSetting.SafeKey));
                    string board = HardwareHelper.GetBoradNo();
                    string cpu = HardwareHelper.GetCpu()?.ToString();
                    if (str == board + cpu + "BendMaster")
                    {
                        // The copy keeps the chosen file's own name and overwrites any file of
                        // that name.
                        var dlgname = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "//" + System.IO.Path.GetFileName(filename);
                        System.IO.File.Copy(filename, dlgname, true);
                        MessageBox.Show("注册成功,请在软件关闭后重启软件！");
                        // The callback runs before Close, so it executes while the window is still
                        // open.
                        LicenseConfirm?.Invoke();
                        this.Close();
                    }
                    else
                    {
                        MessageBox.Show("License与本机器不匹配！");
                    }
                }
            }
        }
    }
}
