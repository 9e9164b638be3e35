/*
 * Common base for view models. It resolves the event aggregator, translation manager and
 * ParameterManager, and keeps pressure unit, length unit, culture and authority level in static
 * fields. These are updated from UnitChangeEvent, AuthorityChangeEvent and the translation
 * manager's culture event. Each instance subscribes separately, so each raises its own
 * PropertyChanged while all read the same shared values. On a culture change it announces
 * attribute-marked properties again so their bindings re-read translated lists and parameter
 * values.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Ixdelia.E300T.Infrastructure.Attributes;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Events;
using Ixdelia.E300T.Infrastructure.Models;
using Ixdelia.E300T.UI.Components;
using Ixdelia.E300T.UI.Interfaces;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;

namespace Ixdelia.E300T.Infrastructure.ViewModelBase
{
    /// <summary>
    /// 封装界面的公共属性
    /// </summary>
    public class ViewModelBase : BindableBase
    {
        protected IEventAggregator EventAggregator;
        protected IContainerProvider Container;
        protected ITranslationManager TranslationManager;
        public ParameterManager ParameterManager;
        /// <summary>
        /// Static, like the other three below: one value for every view model. The setters raise
        /// PropertyChanged even when the value is unchanged.
        /// </summary>
        private static PressureUnit _PressureUnit;
        public PressureUnit PressureUnit
        {
            get { return _PressureUnit; }
            set { _PressureUnit = value; RaisePropertyChanged(); }
        }
        private static LengthUnit _LengthUnit;
        public LengthUnit LengthUnit
        {
            get { return _LengthUnit; }
            set { _LengthUnit = value; RaisePropertyChanged(); }
        }
        private static LangageType _Culture;
        public LangageType Culture
        {
            get { return _Culture; }
            set { _Culture = value; RaisePropertyChanged(); }
        }
        private static int _AuthorityLevel;
        public int AuthorityLevel
        {
            get { return _AuthorityLevel; }
            set { _AuthorityLevel = value; RaisePropertyChanged(); }
        }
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
        /// Subscriptions are made per instance, which is how each view model hears about unit,
        /// authority and culture changes for its own bindings.
        /// </summary>
        public ViewModelBase(IContainerProvider provider)
        {
            Container = provider;
            EventAggregator = provider.Resolve<IEventAggregator>();
            TranslationManager = provider.Resolve<ITranslationManager>();
            ParameterManager = provider.Resolve<ParameterManager>();
            TranslationManager.CultureUpdateEvent += TranslationManager_CultureUpdateEvent;
            EventAggregator.GetEvent<AuthorityChangeEvent>().Subscribe(AuthorityChange);
            EventAggregator.GetEvent<UnitChangeEvent>().Subscribe(UnitChangeSubscribe);
        }
        private void UnitChangeSubscribe(object obj)
        {
            // Exact type match only; an object of any other type is ignored.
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
            // Culture is refreshed before the attribute-driven refresh below.
            Culture = TranslationManager.GetCurrentLanguage();
            //这个函数主要用于更新  通过【中文文本 -> ID -> 英文文本】转换的（任何textbox 或者 textblock等的text属性）
            RefreshIEnumerableProperties();
        }
        /// <summary>
        /// GetType returns the runtime type, so properties declared by subclasses are included.
        /// </summary>
        public void RefreshIEnumerableProperties()
        {
            //获取该属性下所有的public属性
            PropertyInfo[] properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            //单独筛选出IEnumerable属性，因为IEnumerable无法绑定，只能在语言切换的时候重新生成生成
            foreach (PropertyInfo property in properties)
            {
                //找到某个属性下的attribute
                var attribute = property.GetCustomAttribute<InitDropDownEnumAttribute>();
                //不等于空的情况下
                if (attribute == null || attribute.InitType != EnumType.Items)
                {
                    continue;
                }
                //去获取所有属性
                var propertyP = properties.FirstOrDefault(p => p.GetCustomAttribute<InitDropDownEnumAttribute>()?.InitKey == attribute?.InitKey
                                                                && p.GetCustomAttribute<InitDropDownEnumAttribute>()?.InitType == EnumType.Index);
                // An Items property is paired with the first property that has the same InitKey
                // and InitType Index. Without such a partner, the Items property is not refreshed
                // at all.
                if (propertyP == null)
                {
                    continue;
                }
                //获得该属性对应的值
                var value = propertyP.GetValue(this);
                // The list is announced first, then the index is written back with its own value
                // and announced, so the selection is applied again to the rebuilt list.
                RaisePropertyChanged(property.Name);
                propertyP.SetValue(this, value);
                RaisePropertyChanged(propertyP.Name);
            }
            //单独筛选出IEnumerable属性，因为IEnumerable无法绑定，只能在语言切换的时候重新生成生成
            foreach (PropertyInfo property in properties)
            {
                //根据属性获取里面的Attribute
                var attribute = property.GetCustomAttribute<InitMachineEnumAtttrbute>();
                if (attribute == null)
                {
                    continue;
                }
                //根据里面Initkey属性拿到对应的对象
                var parameter = ParameterManager.GetByKey(attribute.Command);
                // A property whose Command has no parameter is skipped.
                if (parameter == null) continue;
                //获得该属性对应的值
                var value = parameter.Value;
                RaisePropertyChanged(property.Name);
                // The property is announced first, then the parameter's Value is assigned its
                // current value, so any change handling on that parameter runs without altering
                // the value.
                parameter.Value = value;
            }
        }
    }
}
