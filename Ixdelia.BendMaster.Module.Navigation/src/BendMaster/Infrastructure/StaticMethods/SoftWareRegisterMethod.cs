using Ixdelia.E300T.Safe;
using Newtonsoft.Json;
using System;

namespace Ixdelia.BendMaster.Infrastructure.StaticMethods
{
    /// <summary>
    /// 软件注册: the machine code (QR) is the encrypted token "MAC_DISK;EBendMaster"; an activation code is
    /// that machine code encrypted again with the safe key.
    /// </summary>
    public static class SoftWareRegisterMethod
    {
        /// <summary>
        /// 校验注册文件(由注册界面写入)
        /// </summary>
        public static bool VerifyRegister()
        {
            string licensePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "//EBendMasterLicense.eli";
            try
            {
                string json = AesFileHelper.ReadString(licensePath, SystemSetting.SafeKey);
                return CheckActivationCode(JsonConvert.DeserializeObject<string>(json));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 校验注册码是否属于本机
        /// </summary>
        public static bool CheckActivationCode(string code)
        {
            try
            {
                string decoded = SystemSetting.DefaultEnconding.GetString(AES.Decrypt(Convert.FromBase64String(code), SystemSetting.SafeKey));
                string systoken = HardwareHelper.GetMacId() + "_" + HardwareHelper.GetdiskSerialNumber() + ";EBendMaster";
                return decoded == QRCodeAesEncrypt(systoken);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 机器码加密(二维码内容)
        /// </summary>
        public static string QRCodeAesEncrypt(string str)
        {
            return Convert.ToBase64String(AES.Encrypt(SystemSetting.DefaultEnconding.GetBytes(str), SystemSetting.SafeKey));
        }
    }
}
