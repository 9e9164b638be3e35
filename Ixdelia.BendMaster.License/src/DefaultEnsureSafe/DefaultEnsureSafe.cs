/*
 * Decides whether this machine is licensed by decrypting the license file in the roaming
 * application data folder and comparing its text with the board number, the CPU value and a fixed
 * suffix. Errors in the hardware lookup count as unlicensed, while errors reading or decrypting
 * the file reach the caller.
 */
using Ixdelia.BendMaster.License.Interfaces;
using Ixdelia.E300T.Safe;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Ixdelia.BendMaster.License.DefaultEnsureSafe
{
    /// <summary>
    /// 默认授权检测
    /// </summary>
    public class DefaultEnsureSafe : IEnsureSafe
    {
        /// <summary>
        /// 默认验证方法
        /// </summary>
        /// <returns></returns>
        public bool VerifyLicense()
        {
            string str = "";
            string filename = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\BendMasterLicense.eli";
            if (!File.Exists(filename))
                return false;
            using (FileStream fs = new FileStream(filename, FileMode.Open))
            {
                byte[] buffer = new byte[1000];
                var i = fs.Read(buffer, 0, 1000);
                // Only the bytes actually read, at most 1000, are decrypted, so the unused end of
                // the buffer is left out.
                var data = AES.Decrypt(buffer.Take(i).ToArray(), SystemSetting.SafeKey);
                str = Encoding.UTF8.GetString(data);
            }

            try
            {
                string cpu = HardwareHelper.GetCpu()?.ToString();
                string board = HardwareHelper.GetBoradNo();
                // For board "B1" and CPU "C2" the file must decrypt to exactly "B1C2BendMaster"; a
                // null CPU value adds nothing to the text.
                if (str == board + cpu + "BendMaster")
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
