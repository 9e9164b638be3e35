/*
 * Bindable, JSON-copyable value holder used for die and material dimensions and machine settings.
 * It stores a loosely typed value alongside limits, a best value, a unit, a description and the
 * key by which ParameterManager finds it. Members marked JsonIgnore hold runtime callbacks and
 * display text. They are dropped by serialization and Clone, so they must be reattached after
 * loading.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.Reflection;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    /// <summary>
    /// 参数类，用于定义模具，膜材
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class Parameter : BindableBase, ICloneable
    {
        public Parameter() { }

        /// <summary>
        /// Defaults to 1; nothing in this class applies it to Value.
        /// </summary>
        public double Rate { get; set; } = 1;

        public Type? ParameterType { get; set; }

        public ParameterType ParameterDefineType { get; set; }

        #region 值
        public object? Value
        {
            get => _Value;
            set
            {
                // Logs on every assignment, even when the new value equals the old one.
                Console.WriteLine($"Parameter Value changing from {_Value} to {value}");
                // SetProperty already raises PropertyChanged on a change, so an actual change
                // raises the Value notification twice.
                if (SetProperty(ref _Value, value))
                {
                    RaisePropertyChanged(nameof(Value));
                    Console.WriteLine("触发Value属性变更通知");
                }
            }
        }
        private object? _Value = null!;

        /// <summary>
        /// Starts as the boxed double -10000 rather than null, though the property is typed object.
        /// </summary>
        private object _calculateValue = -10000d;

        public object? CalculateValue
        {
            get => _calculateValue;
            set
            {
                SetProperty(ref _calculateValue, value);
            }
        }

        private bool _showCalculateValue;

        public bool ShowCalculateValue
        {
            get => _showCalculateValue;
            set
            {
                SetProperty(ref _showCalculateValue, value);
            }
        }

        public object? BestValue { get; set; }
        #endregion

        #region 语言
        public object? Max { get; set; }
        public object? Min { get; set; }
        public string Description { get; set; } = null!;
        public string DefaultUnit { get; set; } = null!;
        public string ParameterKey { get; set; } = null!;
        #endregion
        public int AxisType { get; set; }

        /// <summary>
        /// Numbers in object-typed members come back as Json.NET's default types after the round
        /// trip, so an int Value returns as a long and a double as a double.
        /// </summary>
        public object? Clone()
        {
            return JsonConvert.DeserializeObject<Parameter>(JsonConvert.SerializeObject(this));
        }

        #region 绑定列表
        /// <summary>
        /// A delegate supplied at runtime; it is not serialized, so clones and loaded copies have
        /// it null.
        /// </summary>
        [JsonIgnore]
        public Func<double>? GetCalculateValue { get; set; }

        [JsonIgnore]
        public string RangeText { get; set; } = null!;

        [JsonIgnore]
        public string? CalculateValueText { get; set; } = null!;

        [JsonIgnore]
        public Func<string, bool>? CheckValue { get; set; } = null!;

        [JsonIgnore]
        public Action<string> EnterOperation { get; set; } = null!;
        #endregion
    }
}
