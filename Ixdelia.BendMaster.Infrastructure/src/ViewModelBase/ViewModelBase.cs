/*
 * Serves as a shared base for view models. The constructor pulls the dialog, event, translation,
 * theme and parameter services from the container and subscribes to culture, authority and unit
 * changes. Unit, culture and authority values live in static fields, so a change is seen by every
 * view model, while each instance raises its own PropertyChanged when its handler runs the setter.
 * A culture change sets Culture and then re-raises notifications for attribute-marked properties
 * so their bindings read them again. MessageShow and MessagePopupShow translate text before
 * passing it to a modal dialog or a non-modal popup.
 */
using Ixdelia.BendMaster.Infrastructure.Attributes;
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Events;
using Ixdelia.BendMaster.Infrastructure.Models;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Ixdelia.BendMaster.UI.Interfaces;
using Ixdelia.BendMaster.UI.Components;

namespace Ixdelia.BendMaster.Infrastructure.ViewModelBase
{
    public class ViewModelBase : BindableBase
    {
        protected IEventAggregator EventAggregator;
        protected IContainerProvider Container;
        protected ITranslationManager TranslationManager;

        protected IThemeManager ThemeManager;

        public ICommand LoadedCommand { get; set; }

        public ICommand UnloadedCommand { get; set; }
        public ParameterManager ParameterManager;
        public IDialogService DialogService;

        /// <summary>
        /// These fields are static, so each value is shared by every view model instance.
        /// </summary>
        public static int _tcp_Send;
        public static int _tcp_Receive;
        public static int _tcp_Error;
        public static int _tcp_Notify;
        public static int _pc_Send;
        public static int _pc_Receive;
        public static int _pc_Error;
        public static int _pc_Notify;
        public static int _max_State;


        /// <summary>
        /// Because the backing field is static, a set through any instance changes the value for
        /// all of them, but only that instance raises PropertyChanged. The same holds for
        /// _LengthUnit, _Culture and _AuthorityLevel.
        /// </summary>
        private static PressureUnit _PressureUnit;

        public PressureUnit PressureUnit
        {
            get { return _PressureUnit; }
            set
            {
                _PressureUnit = value;
                RaisePropertyChanged();
            }
        }

        private static LengthUnit _LengthUnit;

        public LengthUnit LengthUnit
        {
            get { return _LengthUnit; }
            set
            {
                _LengthUnit = value;
                RaisePropertyChanged();
            }
        }

        private static LangageType _Culture;

        public LangageType Culture
        {
            get { return _Culture; }
            set
            {
                _Culture = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// Stays 0 until the first AuthorityChangeEvent arrives.
        /// </summary>
        private static int _AuthorityLevel = 0;

        public int AuthorityLevel
        {
            get { return _AuthorityLevel; }
            set
            {
                _AuthorityLevel = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// 刷新视图枚举
        /// </summary>
        public void RefreshIEnumerableProperties()
        {
            // The first pass handles public properties whose InitDropDownEnum attribute has
            // InitType Index.
            var properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var p in properties)
            {
                var atr = p.GetCustomAttribute<InitDropDownEnumAttribute>();
                if (atr != null && atr.InitType == EnumType.Index)
                {
                    // The search covers every property, p included, so it returns the first
                    // property in reflection order with the same InitKey and Index type. Example:
                    // a lone Index property with key K links to itself, so its change is raised,
                    // its own value is written back, and its change is raised again.
                    var linkProperty = properties.FirstOrDefault(q => q.GetCustomAttribute<InitDropDownEnumAttribute>()
                                                                                ?.InitKey == atr?.InitKey
                                                                                && q.GetCustomAttribute<InitDropDownEnumAttribute>()
                                                                                ?.InitType == EnumType.Index);
                    if (linkProperty != null)
                    {
                        // The value is read before the first notification and written back
                        // afterwards, so the linked property ends with the value it had before the
                        // refresh.
                        var value = linkProperty.GetValue(this);
                        RaisePropertyChanged(p.Name);
                        linkProperty.SetValue(this, value);
                        RaisePropertyChanged(linkProperty.Name);
                    }
                }
            }

            var properties2 = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var p in properties2)
            {
                var atr = p.GetCustomAttribute<InitMachineEnumAtttrbute>();
                if (atr != null)
                {
                    // The second pass looks up a parameter by atr.Command. A property whose
                    // parameter is not found gets a null result and is skipped.
                    var par = ParameterManager.GetByKey(atr.Command);
                    if (par != null)
                    {
                        // The parameter's value is saved, p's change is raised, and then the same
                        // value is assigned back to the parameter.
                        var key = par.Value;
                        RaisePropertyChanged(p.Name);
                        par.Value = key;
                    }
                }
            }
        }

        /// <summary>
        /// 显示消息框
        /// </summary>
        /// <param name="style"></param>
        /// <param name="message"></param>
        /// <param name="placeHolder"></param>
        /// <param name="closeTime"></param>
        /// <returns></returns>
        public bool MessageShow(MessageBoxStyle style, string message, object placeHolder = null, int closeTime = 0)
        {
            var res = false;
            var p = new DialogParameters();

            // message is used as the translation key. When no translation comes back, the original
            // text is shown as is and placeHolder is ignored.
            string ResultTranslation = TranslationManager?.GetTranslation(message.ToString());
            if (ResultTranslation != null)
            {
                // With a placeholder, the translation acts as a format string: "Step {0} failed"
                // with placeHolder 3 shows "Step 3 failed".
                message = placeHolder != null ? string.Format(ResultTranslation, placeHolder) : ResultTranslation;
            }
            // A closeTime of 0 leaves TimeLimit at its default; any other value, negatives
            // included, is passed through as TimeLimit.
            if (closeTime == 0)
            {
                p.Add("Notifi", new NotificationContent()
                {
                    MessageStyle = style,
                    Message = message
                });
            }
            else
            {
                p.Add("Notifi", new NotificationContent()
                {
                    MessageStyle = style,
                    Message = message,
                    TimeLimit = closeTime
                });
            }
            // Prism's ShowDialog is modal, so the callback sets res before this method returns.
            // Any result other than OK, including a plain close, gives false.
            DialogService.ShowDialog("SelfMessageBox", p, arg => { res = arg.Result == ButtonResult.OK; });
            return res;
        }

        public ViewModelBase(IContainerProvider provider)
        {
            Container = provider;
            // All services are resolved here, so the container must have them registered before
            // any view model is built.
            DialogService = provider.Resolve<IDialogService>();
            EventAggregator = provider.Resolve<IEventAggregator>();
            TranslationManager = provider.Resolve<ITranslationManager>();
            ThemeManager = provider.Resolve<IThemeManager>();
            ParameterManager = provider.Resolve<ParameterManager>();
            // Subscribing in the constructor means each instance follows culture, authority and
            // unit changes from the moment it is created.
            TranslationManager.CultureUpdateEvent += TranslationManager_CultureUpdateEvent;
            EventAggregator.GetEvent<AuthorityChangeEvent>().Subscribe(AuthorityChange);
            EventAggregator.GetEvent<UnitChangeEvent>().Subscribe(UnitChangeSubscribe);
            LoadedCommand = new DelegateCommand(LoadedMethod);
            UnloadedCommand = new DelegateCommand(UnloadedMethod);
        }

        /// <summary>
        /// LoadedCommand and UnloadedCommand call these empty hooks, which derived classes
        /// override.
        /// </summary>
        protected virtual void LoadedMethod() { }

        protected virtual void UnloadedMethod() { }

        private void UnitChangeSubscribe(object obj)
        {
            // The handler dispatches on the payload's exact runtime type. A payload of any other
            // type is ignored, and a null payload throws at GetType.
            if (obj.GetType() == typeof(LengthUnit))
            {
                LengthUnit = (LengthUnit)obj;
            }
            else if (obj.GetType() == typeof(PressureUnit))
            {
                PressureUnit = (PressureUnit)obj;
            }
        }

        private void AuthorityChange(int obj)
        {
            AuthorityLevel = obj;
        }

        private void TranslationManager_CultureUpdateEvent(object sender, EventArgs e)
        {
            // Culture is updated before the refresh, so properties re-read during
            // RefreshIEnumerableProperties already see the new language.
            Culture = TranslationManager.GetCurrentLanguage();
            RefreshIEnumerableProperties();
        }

        public void MessagePopupShow(string str, bool ShowAnimation = true)
        {
            var p = new DialogParameters();

            // No formatting is applied here; when no translation is found, the raw str is shown.
            string TranslationRes = TranslationManager.GetTranslation(str.ToString());
            if (TranslationRes != null)
            {
                p.Add("Message", TranslationRes);
            }
            else
            {
                p.Add("Message", str);
            }

            // The animation flag is passed as a Visibility value, Visible or Collapsed, under
            // IsShowAnimation.
            if (ShowAnimation)
                p.Add("IsShowAnimation", Visibility.Visible);
            else
                p.Add("IsShowAnimation", Visibility.Collapsed);

            // Show is non-modal and the callback is empty, so the method returns at once and
            // ignores how the popup closes.
            DialogService.Show("MessagePopup", p, arg => { });
        }
    }
}
