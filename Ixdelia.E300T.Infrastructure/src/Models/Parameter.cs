/*
 * Describes one device parameter: its value and type, its limits, best value, unit, description
 * and lookup key, plus a live calculated value. Only Value, CalculateValue and ShowCalculateValue
 * raise change notification; the rest are plain properties. Clone deep-copies through JSON, so the
 * delegates and text fields marked JsonIgnore are left out of the copy and of any saved file.
 */
using Ixdelia.E300T.Infrastructure.Enums;
using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.Reflection;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace Ixdelia.E300T.Infrastructure.Models
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class Parameter : BindableBase, ICloneable
    {
        private object? _Value;

        public Type ParameterType { get; set; }

        /// <summary>
        /// 参数定义类型，Source代表开环响应命令
        /// </summary>
        public ParameterType ParameterDefineType { get; set; }

        public object? Value
        {
            get { return _Value; }
            set { SetProperty(ref _Value, value); }
        }

        /// <summary>
        /// Json.NET skips private fields by default either way; the public GetCalculateValue
        /// property carries its own JsonIgnore.
        /// </summary>
        [JsonIgnore]
        private Func<double>? _getCalculateValue;

        /// <summary>
        /// Starts as a boxed double of -10000 rather than null, and, unlike the delegate that may
        /// supply it, it is serialized and cloned.
        /// </summary>
        private object? _calculateValue = -10000d;

        public object? CalculateValue
        {
            get { return _calculateValue; }
            set { SetProperty(ref _calculateValue, value); }
        }

        public double Rate { get; set; } = 1;

        private bool _showCalculateValue;
        /// <summary>
        /// living data show or not,control by manual
        /// </summary>
        public bool ShowCalculateValue
        {
            get { return _showCalculateValue; }
            set { SetProperty(ref _showCalculateValue, value); }
        }

        public object? BestValue { get; set; }
        public object? Max { get; set; }
        public object? Min { get; set; }
        public string? Description { get; set; }
        public string? DefaultUnit { get; set; }
        public string? ParameterKey { get; set; }
        public int? AxisType { get; set; }

        public object Clone()
        {
            // Object-typed members such as Value, Max and Min come back as JSON primitives, e.g.
            // an int 5 returns as a long 5 and a float as a double.
            var json = JsonConvert.SerializeObject(this);
            return JsonConvert.DeserializeObject<Parameter>(json);
        }

        #region 不序列化
        /// <summary>
        /// Delegates cannot round-trip through JSON, so on a cloned or reloaded parameter
        /// GetCalculateValue, CheckValue and EnterOperation are null until reassigned.
        /// </summary>
        [JsonIgnore]
        public Func<double> GetCalculateValue { get => _getCalculateValue; set => _getCalculateValue = value; }
        [JsonIgnore]
        public string RangeText { get; set; }
        [JsonIgnore]
        public string CalculateValueText { get; set; }

        [JsonIgnore]
        public Func<string, bool> CheckValue { get; set; }

        [JsonIgnore]
        public Action<string> EnterOperation { get; set; }
        #endregion
    }
}
