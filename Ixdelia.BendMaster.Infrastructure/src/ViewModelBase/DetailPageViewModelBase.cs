/*
 * Shared base for detail-page view models. It wires a navigation command and an on-screen keyboard
 * command, and keeps four per-axis data point counts in step with the parameter store. It also
 * offers helpers that show translated message boxes and popups through the Prism dialog service.
 * The point counts live in static fields, so every instance of this class and its subclasses reads
 * the same values. A DecNumChangeEvent for an axis reloads that axis's count from
 * ParameterManager. Loading and unloading the page publish DialogEvent true and false, and
 * MessageShow waits until its dialog closes.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Events;
using Ixdelia.BendMaster.Infrastructure.Models;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Windows;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Infrastructure.ViewModelBase
{
    public class DetailPageViewModelBase : ViewModelBase
    {
        public IDialogService dialogService;
        public ParameterManager parameterManager;
        protected IRegionManager regionManager;
        public ICommand NavigateCommand { get; }
        public ICommand CallKeyBoardCommand { get; }

        /// <summary>
        /// Static, so the flag is shared by every instance, while SetProperty raises
        /// PropertyChanged only on the instance whose setter ran; other bound instances keep
        /// showing their old value until they raise it themselves.
        /// </summary>
        private static bool _canImportExport;
        public bool CanImportExport
        {
            get => _canImportExport;
            set => SetProperty(ref _canImportExport, value);
        }
        /// <summary>
        /// Same static sharing as _canImportExport, but this setter raises a notification on every
        /// assignment, even when the value is unchanged; the R, C and Z counts below work the same
        /// way.
        /// </summary>
        private static int _XDataPointNum;
        public int XDataPointNum
        {
            get => _XDataPointNum;
            set
            {
                _XDataPointNum = value;
                RaisePropertyChanged("XDataPointNum");
            }
        }
        private static int _RDataPointNum;
        public int RDataPointNum { get => _RDataPointNum;
            set
            {
                _RDataPointNum = value;
                RaisePropertyChanged("RDataPointNum");
            }
        }
        private static int _CDataPointNum;
        public int CDataPointNum { get => _CDataPointNum;
            set
            {
                _CDataPointNum = value;
                RaisePropertyChanged("CDataPointNum");
            }
        }
        private static int _ZDataPointNum;
        public int ZDataPointNum { get => _ZDataPointNum;
            set
            {
                _ZDataPointNum = value;
                RaisePropertyChanged("ZDataPointNum");
            }
        }
        public static bool _isProgram3DInit;

        public DetailPageViewModelBase(IContainerProvider provider) : base(provider)
        {
            NavigateCommand = new DelegateCommand<NavigationParameter>(NavigateDetail);
            CallKeyBoardCommand = new DelegateCommand<Parameter>(CallKeyBoard);
            parameterManager = ParameterManager;
            regionManager = provider.Resolve<IRegionManager>();
            dialogService = provider.Resolve<IDialogService>();
            // Keeps the point counts in step when a parameter changes elsewhere.
            EventAggregator.GetEvent<DecNumChangeEvent>().Subscribe(DecNumChange);
        }


        /// <summary>
        /// Reloads the count for the one axis named in the event by converting the stored parameter
        /// value with Convert.ToInt32; an axis other than X, R, C or Z changes nothing.
        /// </summary>
        private void DecNumChange(AxisType axis)
        {
            switch (axis)
            {
                case AxisType.X:
                    XDataPointNum = Convert.ToInt32(parameterManager.GetByKey(ParameterCommand.XDataPointNum).Value);
                    break;
                case AxisType.R:
                    RDataPointNum = Convert.ToInt32(parameterManager.GetByKey(ParameterCommand.RDataPointNum).Value);
                    break;
                case AxisType.C:
                    CDataPointNum = Convert.ToInt32(parameterManager.GetByKey(ParameterCommand.CDataPointNum).Value);
                    break;
                case AxisType.Z:
                    ZDataPointNum = Convert.ToInt32(parameterManager.GetByKey(ParameterCommand.ZDataPointNum).Value);
                    break;
            }
        }

        protected override void LoadedMethod()
        {
            // Publishes DialogEvent true when the page loads; UnloadedMethod publishes the
            // matching false.
            EventAggregator?.GetEvent<DialogEvent>().Publish(true);
        }
        protected override void UnloadedMethod()
        {
            EventAggregator?.GetEvent<DialogEvent>().Publish(false);
        }
        /// <summary>
        /// A null parameter opens nothing; otherwise the keyboard dialog is shown non-modally with
        /// the Parameter under the key "Parameters", and its close result is ignored.
        /// </summary>
        protected virtual void CallKeyBoard(Parameter parameter)
        {
            if (parameter == null)
            {
                return;
            }
            DialogParameters d = new DialogParameters
            {
                { "Parameters", parameter }
            };
            dialogService.Show("KeyBoard", d, (arg) => { });
        }

        /// <summary>
        /// Navigates the region named in the parameter to the view named by TargetTypeName; a null
        /// parameter is ignored.
        /// </summary>
        protected virtual void NavigateDetail(NavigationParameter parm)
        {
            if (parm != null)
                regionManager.RequestNavigate(parm.RegionName, parm.TargetTypeName);
        }
        /// <summary>
        /// 展示消息盒子
        /// </summary>
        /// <param name="message">消息文本可带占位符</param>
        /// <param name="placeHolder">占位符</param>
        /// <param name="closeTime">自动关闭时间0不关闭</param>
        /// <returns></returns>
        public bool MessageShow(MessageBoxStyle style,string message,object placeHolder = null,int closeTime = 0)
        {
            // res is set only inside the callback, which the modal ShowDialog runs before it
            // returns, so the method returns true only when the box was closed with OK.
            bool res = false;
            DialogParameters d = new DialogParameters();
            // The message is looked up as a translation key; when no translation comes back, the
            // raw text is shown and placeHolder is not applied. With a placeholder, the translated
            // text goes through string.Format, so a key translating to "Saved {0}" with
            // placeHolder 5 shows "Saved 5".
            string m = TranslationManager?.GetTranslation(message.ToString());
            if (m != null)
            {
                if (placeHolder != null)
                {
                    message = string.Format(m, placeHolder);
                }
                else
                {
                    message = m;
                }
            }
            // A non-zero closeTime becomes TimeLimit, which makes SelfMessageBoxViewModel count
            // down and close the box by itself with OK; zero leaves it open until a button is
            // pressed.
            if (closeTime == 0)
            {
                d.Add("Notifi", new NotificationContent() { MessageStyle = style, Message = message });
            }
            else
            {
                d.Add("Notifi", new NotificationContent() { MessageStyle = style, Message = message, TimeLimit= closeTime });
            }
            dialogService.ShowDialog("SelfMessageBox", d, (arg) =>
            {
                res = arg.Result == ButtonResult.OK;
            });
            return res;
        }

        public void MessagePopupShow(string str,bool ShowAnimation = true)
        {
            DialogParameters d = new DialogParameters();
            // Falls back to the untranslated string when no translation is found; the popup is
            // shown non-modally, so this returns at once.
            var m = TranslationManager.GetTranslation(str.ToString());
            if (m != null)
                d.Add("Message", m);
            else
                d.Add("Message", str);
            // The animation flag reaches the popup as a Visibility value rather than a bool.
            d.Add("IsShowAnimation", ShowAnimation ? Visibility.Visible : Visibility.Collapsed);
            dialogService.Show("MessagePopup",d,(arg) =>
            {

            });
        }
        public void MessagePopupClose()
        {
            // Closing does not go through the dialog service; it only publishes
            // NotificationBusyingCloseEvent with true.
            this.EventAggregator?.GetEvent<NotificationBusyingCloseEvent>().Publish(true);
        }
    }
}
