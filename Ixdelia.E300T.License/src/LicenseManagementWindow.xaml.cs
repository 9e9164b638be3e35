/*
 * Window code-behind that licenses a machine in two steps. GenerateFile writes an AES-encrypted
 * request file to the desktop holding the board number and CPU id. ImportLicense decrypts a chosen
 * .eli file with the same SafeKey and, if it matches this machine, copies it into the
 * application-data folder that DefaultEnsureSafe reads. It then runs the constructor's callback
 * and closes the window.
 */
using Ixdelia.E300T.Safe;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.E300T.License
{
    public partial class LicenseManagementWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Callback from the constructor, invoked only after a license is accepted and copied; it
        /// may be null.
        /// </summary>
        private Action LicenseConfirm;

        public LicenseManagementWindow(Action action)
        {
            InitializeComponent();
            LicenseConfirm = action;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void GenerateFile(object sender, RoutedEventArgs e)
        {
            //生成授权文件
            var boradNo = HardwareHelper.GetBoradNo();
            var cpu = HardwareHelper.GetCpu();
            // Fields here are separated by "Ixdelia", while the import check joins the same values
            // with nothing between them. For example, board "B1" and CPU "C2" give
            // "B1IxdeliaC2IxdeliaE300T" here but "B1C2E300T" on import.
            var licenseContent = boradNo + "Ixdelia" + cpu + "Ixdelia" + "E300T";
            var licenseContentBytes = Encoding.UTF8.GetBytes(licenseContent);
            var loicenseContenetArray = AES.Encrypt(licenseContentBytes, SystemSetting.SafeKey);
            // The file has a fixed name on the desktop, and FileMode.Create overwrites it on each
            // click.
            string saveFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) +
                                  $"//E300TLicense.re";
            using (FileStream fs = new FileStream(saveFilePath, FileMode.Create))
            {
                fs.Write(loicenseContenetArray, 0, loicenseContenetArray.Length);
            }
            MessageBox.Show("生成成功，位于桌面,文件名：E300TLicense.re");
        }

        private void ImportLicense(object sender, RoutedEventArgs e)
        {
            //选择文件
            OpenFileDialog licenseFile = new OpenFileDialog();
            licenseFile.DefaultExt = ".eli";
            licenseFile.Filter = "License documents (.eli)|*.eli";
            licenseFile.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            if (licenseFile.ShowDialog().GetValueOrDefault())
            {
                var licenseFilePath = licenseFile.FileName;
                //判断是否不为license文件
                using (FileStream fs = new FileStream(licenseFilePath, FileMode.Open))
                {
                    byte[] bytes = new byte[1000];
                    // As in DefaultEnsureSafe, one Read of at most 1000 bytes is made and trimmed
                    // to the count actually read before decryption.
                    var length = fs.Read(bytes, 0, 1000);
                    var realbyte = bytes.Take(length).ToArray();
                    var serverlicenseContent = Encoding.UTF8.GetString(AES.Decrypt(realbyte, SystemSetting.SafeKey));
                    var licenseContent = HardwareHelper.GetBoradNo() + HardwareHelper.GetCpu() + "E300T";
                    //判断授权判别类型 是否匹配
                    if (serverlicenseContent == licenseContent)
                    {
                        //保存文件到应用下
                        var editLicense =
                            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                            "//" + Path.GetFileName(licenseFilePath);
                        // The copy keeps the chosen file's own name, so VerifyLicense finds it
                        // only when that name is E300TLicense.eli; any existing copy is
                        // overwritten.
                        File.Copy(licenseFilePath, editLicense, true);
                        MessageBox.Show("注册成功,请在软件关闭后重启软件！");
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
