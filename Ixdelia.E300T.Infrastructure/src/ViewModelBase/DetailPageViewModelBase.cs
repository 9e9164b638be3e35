/*
 * Base for content-page view models. It adds to ViewModelBase the ParameterManager, IRegionManager
 * and IDialogService taken from the container, plus commands for page load, region navigation and
 * the on-screen keyboard, and helpers that open message dialogs. Four per-axis data point counts
 * are read from ParameterManager in the constructor. Each count is read again, one axis at a time,
 * whenever DecNumChangeEvent is published. The counts and CanImportExport live in static fields,
 * so all instances share one value, but PropertyChanged is raised only by the instance whose
 * setter ran.
 */
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Events;
using Ixdelia.E300T.Infrastructure.Models;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Ioc;
using Prism.Navigation.Regions;
using System;
using System.Windows;
using System.Windows.Input;

namespace Ixdelia.E300T.Infrastructure.ViewModelBase
{

    /// <summary>
    /// 内容区域ViewModel基类
    /// </summary>
    public class DetailPageViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Static, so all pages share this value. SetProperty compares against this shared field,
        /// so a page that stores a value another page already stored raises no PropertyChanged.
        /// </summary>
        private static bool _canImportExport;
        /// <summary>
        /// 判断是否可以导入导出，比如系统参数页面则是false，异常报警页面只能导出为true
        /// </summary>
        public bool CanImportExport
        {
            get { return _canImportExport; }
            set { SetProperty(ref _canImportExport, value); }
        }

        /// <summary>
        /// Static like the other three counts below. Each setter raises PropertyChanged every time,
        /// even when the value is unchanged.
        /// </summary>
        private static int _XDataPointNum;
        public int XDataPointNum
        {
            get { return _XDataPointNum; }
            set
            {
                _XDataPointNum = value;
                RaisePropertyChanged();
            }
        }

        private static int _RDataPointNum;
        public int RDataPointNum
        {
            get { return _RDataPointNum; }
            set
            {
                _RDataPointNum = value;
                RaisePropertyChanged();
            }
        }

        private static int _CDataPointNum;
        public int CDataPointNum
        {
            get { return _CDataPointNum; }
            set
            {
                _CDataPointNum = value;
                RaisePropertyChanged();
            }
        }

        private static int _ZDataPointNum;
        public int ZDataPointNum
        {
            get { return _ZDataPointNum; }
            set
            {
                _ZDataPointNum = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 子页面加载时负责将最新的参数加载到子页面的方法命令
        /// </summary>
        public ICommand LoadedCommand { get; }

        /// <summary>
        /// 导航到其他页面的方法命令
        /// </summary>
        public ICommand NavigateCommand { get; }

        /// <summary>
        /// 首次运行使用键盘命令，因为并不是所有UserControl都具备键盘功能
        /// </summary>
        public ICommand CallKeyBoardCommand { get; }
        public static bool _isProgram3DInit;

        public IDialogService dialogService;
        public ParameterManager parameterManager;
        protected IRegionManager regionManager;

        public DetailPageViewModelBase(IContainerProvider provider) : base(provider)
        {
            //按钮命令绑定
            LoadedCommand = new DelegateCommand(LoadedMethod);
            // The view supplies a NavigationParameter or a Parameter as CommandParameter. A null
            // value still reaches the handlers, which ignore it.
            NavigateCommand = new DelegateCommand<NavigationParameter>(NavigateDetail);
            CallKeyBoardCommand = new DelegateCommand<Parameter>(CallKeyBoard);

            //容器变量获取
            parameterManager = provider.Resolve<ParameterManager>();
            regionManager = provider.Resolve<IRegionManager>();
            dialogService = provider.Resolve<IDialogService>();

            // Convert.ToInt32 turns a null Value into 0 and throws on text that is not an integer,
            // so a badly stored count makes construction fail.
            XDataPointNum = Convert.ToInt32(parameterManager.GetByKey(ParameterCommand.XDataPointNum).Value);
            RDataPointNum = Convert.ToInt32(parameterManager.GetByKey(ParameterCommand.RDataPointNum).Value);
            CDataPointNum = Convert.ToInt32(parameterManager.GetByKey(ParameterCommand.CDataPointNum).Value);
            ZDataPointNum = Convert.ToInt32(parameterManager.GetByKey(ParameterCommand.ZDataPointNum).Value);

            //3d图参数修改时接收触发的消息
            EventAggregator.GetEvent<DecNumChangeEvent>().Subscribe(DecNumChange);
        }

        /// <summary>
        /// 接收到参数修改的消息时，将DataPointNum进行更新
        /// </summary>
        /// <param name="axis"></param>
        private void DecNumChange(AxisType axis)
        {
            // Only the named axis is read again. An AxisType other than X, R, C or Z changes
            // nothing.
            if (axis == AxisType.X)
            {
                XDataPointNum = Convert.ToInt32(parameterManager.GetByKey(ParameterCommand.XDataPointNum).Value);
            }
            else if (axis == AxisType.R)
            {
                RDataPointNum = Convert.ToInt32(parameterManager.GetByKey(ParameterCommand.RDataPointNum).Value);
            }
            else if (axis == AxisType.C)
            {
                CDataPointNum = Convert.ToInt32(parameterManager.GetByKey(ParameterCommand.CDataPointNum).Value);
            }
            else if (axis == AxisType.Z)
            {
                ZDataPointNum = Convert.ToInt32(parameterManager.GetByKey(ParameterCommand.ZDataPointNum).Value);
            }
        }
        /// <summary>
        ///  LoadedCommand具体绑定方法
        /// </summary>
        protected virtual void LoadedMethod() { }
        /// <summary>
        /// 触发键盘
        /// </summary>
        /// <param name="parameter"></param>
        protected virtual void CallKeyBoard(Parameter parameter)
        {
            // Null is ignored. Otherwise the Parameter is handed to the "KeyBoard" dialog under
            // the key "Parameters" and shown non-modally, so this returns at once and the empty
            // callback drops the result.
            if (parameter == null) return;
            var dialogParameters = new DialogParameters();
            dialogParameters.Add("Parameters", parameter);
            dialogService.Show("KeyBoard", dialogParameters, arg => { });
        }

        /// <summary>
        /// 页面导航
        /// </summary>
        /// <param name="parm"></param>
        protected virtual void NavigateDetail(NavigationParameter parm)
        {
            // RegionName names the target region and TargetTypeName the view registered for
            // navigation. A null parameter does nothing.
            if (parm != null)
                regionManager.RequestNavigate(parm.RegionName, parm.TargetTypeName);
        }

        /// <summary>
        /// 弹出消息框，返回用户是否确认
        /// </summary>
        public bool MessageShow(MessageBoxStyle style, string message, object placeHolder = null, int closeTime = 0)
        {
            // Stays false unless the close callback sees OK. The dialog is opened with ShowDialog,
            // so the callback has run by the time this value is returned.
            bool result = false;
            var dialogParameters = new DialogParameters();
            // The message text is used as a translation key. When a translation exists and
            // placeHolder is set, placeHolder is formatted in: a translation "Saved {0} files"
            // with placeHolder 3 gives "Saved 3 files". With no translation, the key itself is
            // shown and placeHolder is ignored.
            string translation = TranslationManager?.GetTranslation(message.ToString());
            if (translation != null)
            {
                message = placeHolder != null ? string.Format(translation, placeHolder) : translation;
            }
            // A closeTime of 0 leaves TimeLimit at its NotificationContent default. Any other
            // value is passed on as TimeLimit.
            if (closeTime == 0)
            {
                dialogParameters.Add("Notifi", new NotificationContent { MessageStyle = style, Message = message });
            }
            else
            {
                dialogParameters.Add("Notifi", new NotificationContent { MessageStyle = style, Message = message, TimeLimit = closeTime });
            }
            dialogService.ShowDialog("SelfMessageBox", dialogParameters, arg =>
            {
                result = arg.Result == ButtonResult.OK;
            });
            return result;
        }

        /// <summary>
        /// 弹出提示消息
        /// </summary>
        public void MessagePopupShow(string str, bool ShowAnimation = true)
        {
            var dialogParameters = new DialogParameters();
            // Same key-or-fallback lookup as MessageShow, but without placeholder formatting.
            string translation = TranslationManager.GetTranslation(str.ToString());
            if (translation != null)
            {
                dialogParameters.Add("Message", translation);
            }
            else
            {
                dialogParameters.Add("Message", str);
            }
            // ShowAnimation is passed to the popup as a Visibility, either Visible or Collapsed.
            dialogParameters.Add("IsShowAnimation", ShowAnimation ? Visibility.Visible : Visibility.Collapsed);
            // Non-modal, so the caller keeps running while the popup is shown. The popup is closed
            // through MessagePopupClose.
            dialogService.Show("MessagePopup", dialogParameters, arg => { });
        }

        /// <summary>
        /// 关闭提示消息
        /// </summary>
        public void MessagePopupClose()
        {
            // The popup is closed indirectly, by publishing NotificationBusyingCloseEvent with
            // true. No reference to the opened dialog is kept here.
            EventAggregator?.GetEvent<NotificationBusyingCloseEvent>().Publish(true);
        }

    }
}
