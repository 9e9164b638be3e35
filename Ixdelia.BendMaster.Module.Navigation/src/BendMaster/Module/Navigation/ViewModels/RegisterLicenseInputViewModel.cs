/*
 * Drives a license registration dialog hosted by the Prism dialog service. When the dialog opens,
 * it builds a hardware token from the MAC id and the disk serial number, passes it through
 * SoftWareRegisterMethod.QRCodeAesEncrypt, and shows the result as the bound QR code. Register
 * checks the entered key. On success it serializes the key to JSON, writes it AES-encrypted to a
 * license file, runs a batch file if one is present, sets _canClose and raises RequestClose with
 * OK. On failure it only sets Tips, and the dialog stays open.
 */
using Ixdelia.BendMaster.Infrastructure;
using Ixdelia.BendMaster.Infrastructure.StaticMethods;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Ixdelia.E300T.Safe;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Ioc;
using Prism.Services.Dialogs;
using QRCoder;
using System;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Ixdelia.BendMaster.Module.Navigation.ViewModels
{
	/// <summary>
	/// 软件注册界面
	/// </summary>
	public class RegisterLicenseInputViewModel : DetailPageViewModelBase, IDialogAware
	{
		#region 绑定字段

		private string _registerKey;
		/// <summary>
		/// 注册码
		/// </summary>
		public string RegisterKey
		{
			get { return _registerKey; }
			set { SetProperty(ref _registerKey, value); }
		}

		private BitmapSource _qRCode;
		/// <summary>
		/// 二维码
		/// </summary>
		public BitmapSource QRCode
		{
			get { return _qRCode; }
			set { SetProperty(ref _qRCode, value); }
		}

		private string _tips = "";
		/// <summary>
		/// 提示信息
		/// </summary>
		public string Tips
		{
			get { return _tips; }
			set { SetProperty(ref _tips, value); }
		}
		#endregion

		#region 绑定命令
		/// <summary>
		/// 注册
		/// </summary>
		public ICommand RegisterCommand { get; }
		#endregion

		public string Title => "";

		public event Action<IDialogResult> RequestClose;

		public RegisterLicenseInputViewModel(IContainerProvider provider) : base(provider)
		{
			RegisterCommand = new DelegateCommand(Register);
		}

		/// <summary>
		/// 注册
		/// </summary>
		private void Register()
		{
			if (SoftWareRegisterMethod.CheckActivationCode(RegisterKey))
			{
				// The path is built by plain concatenation, so the file lands directly in the
				// roaming ApplicationData folder, and FileMode.Create below overwrites any earlier
				// license file.
				string licensePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "//EBendMasterLicense.eli";

				JsonSerializerSettings settings = new JsonSerializerSettings();
				settings.TypeNameHandling = TypeNameHandling.All;
				//  序列化成JSON
				string json = JsonConvert.SerializeObject(RegisterKey, settings);
				//  把加密字符串写入到文件里面
				AesFileHelper.Write(json, licensePath, SystemSetting.SafeKey, FileMode.Create);

				string dospath = "C:\\Windows\\ModifyWin10\\HackBGRT\\";
				// The batch file is optional: if it is absent, registration still completes, and
				// if it is present, StartDOS blocks until it ends.
				if (File.Exists(dospath + "install_silent.bat"))
				{
					StartDOS(dospath, "install_silent.bat");
				}

				// _canClose must be set before RequestClose, because the dialog service asks
				// CanCloseDialog whether the window may close.
				_canClose = true;
				RequestClose(new DialogResult(ButtonResult.OK));
			}
			else
			{
				Tips = "注册码错误，请检查！";
			}
		}

		/// <summary>
		/// 关闭窗口通知
		/// </summary>
		/// <param name="dialogResult"></param>
		protected virtual void RaiseRequestClose(IDialogResult dialogResult)
		{
			this.RequestClose?.Invoke(dialogResult);
		}

		/// <summary>
		/// Starts false, so the user cannot dismiss the dialog until Register has accepted a valid
		/// key.
		/// </summary>
		private bool _canClose = false;

		public bool CanCloseDialog()
		{
			return _canClose;
		}

		public void OnDialogClosed()
		{

		}

		public void OnDialogOpened(IDialogParameters parameters)
		{
			string systoken = HardwareHelper.GetMacId();
			// The token takes the form "<mac>_<disk serial>;EBendMaster" before it is encrypted.
			systoken += "_";
			systoken += HardwareHelper.GetdiskSerialNumber();
			systoken += ";";
			systoken += "EBendMaster";
			QRCode = GenerateQRCode(SoftWareRegisterMethod.QRCodeAesEncrypt(systoken));
		}

		/// <summary>
		/// 生成二维码
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		private BitmapSource GenerateQRCode(string str)
		{
			//实例化二维码生成器
			var qrGenerator = new QRCodeGenerator();

			/*
             * ECC级别：纠错能力，一般指二维码被识别前可以遮挡的面积
             * ECCLevel.H 转换编码后的消息字符比小于30%
             * ECCLevel.Q 要求超过25%的代码单词可以恢复
             * ECCLevel.M 大约15%的代码单词可以恢复
             * ECCLevel.L 约7%的代码单词可以恢复
             */

			//生成二维码数据
			QRCodeData qrCodeData = qrGenerator.CreateQrCode(str, QRCodeGenerator.ECCLevel.Q);
			//生成二维码图片
			System.Drawing.Bitmap bitmap = new QRCode(qrCodeData).GetGraphic(10);

			// Converts the GDI+ bitmap into a WPF BitmapSource so that the view can bind to it.
			return Imaging.CreateBitmapSourceFromHBitmap(
				bitmap.GetHbitmap(),
				IntPtr.Zero,
				Int32Rect.Empty,
				BitmapSizeOptions.FromEmptyOptions());
		}

		void StartDOS(string dospath, string filename)
		{
			Process p = new Process();
			p.StartInfo.WorkingDirectory = dospath + "\\";      // 设置要启动的应用程序工作目录
			p.StartInfo.FileName = filename;
			p.StartInfo.Arguments = string.Format("10");   // 输入命令参数
			p.StartInfo.CreateNoWindow = true;                // 不创建视窗
			p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			p.Start();
			// Register stays on this call until the script has exited, and only then closes the
			// dialog.
			p.WaitForExit();
		}
	}
}
