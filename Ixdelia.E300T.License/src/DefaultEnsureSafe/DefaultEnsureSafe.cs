/*
 * Decides whether this machine is licensed. It reads the .eli file from the roaming
 * application-data folder, AES-decrypts it with SystemSetting.SafeKey, and compares the UTF-8 text
 * with the board number, CPU id and "E300T" joined with no separators.
 */
using Ixdelia.E300T.License.Interfaces;
using Ixdelia.E300T.Safe;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Ixdelia.E300T.License.DefaultEnsureSafe
{
    public class DefaultEnsureSafe : IEnsureSafe
    {
        public bool VerifyLicense()
        {
            var isCorrect = "";
            //获取license文件
            var licensePath =
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                    "\\E300TLicense.eli"
                ;
            // A missing file means unlicensed. The read and decrypt below sit outside the try, so
            // an I/O or decryption failure propagates to the caller instead of returning false.
            if (!File.Exists(licensePath))
            {
                //如不存在，不符合许可判定。
                return false;
            }
            using (FileStream fs = new FileStream(licensePath, FileMode.Open))
            {
                // Only one Read of up to 1000 bytes is made, so file content past that point is
                // never decrypted.
                byte[] bytes = new byte[1000];
                var length = fs.Read(bytes, 0, 1000);//根据读取字节数，赋值，不然空字节会导致解密产生乱码
                var realbyte = bytes.Take(length).ToArray();
                var decbyte = AES.Decrypt(realbyte, SystemSetting.SafeKey);
                isCorrect = Encoding.UTF8.GetString(decbyte);
            }
            try
            {
                //获取本机信息
                var cpu = HardwareHelper.GetCpu();
                var bordNo = HardwareHelper.GetBoradNo();
                return isCorrect == bordNo + cpu + "E300T";
            }
            catch (Exception)
            {
                //程序异常，判断为非许可。
                return false;
            }
        }
    }
}
