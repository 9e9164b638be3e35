/*
 * Extension methods on Parameter for display, range text, input validation, value updates and bit
 * operations. Values are held as objects and re-parsed from their string form on each call, with
 * separate paths for int and double parameters. Range text and validators read the current length
 * and pressure units from the first TheApp record resolved through the Prism container. They
 * convert millimetre bounds to inches by multiplying by 0.0394 and kilonewton bounds to tons by
 * dividing by 9.81. A null Value counts as 0 throughout, and a parameter whose Min or Max is null
 * gets no range text and no validator.
 */
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.Infrastructure.Models;
using Ixdelia.E300T.Infrastructure.StaticMethods;
using Prism.Ioc;
using System;
using System.Windows.Data;

namespace Ixdelia.E300T.Infrastructure.Extensions
{
    public static class ParameterExtension
    {
        #region GetValue
        public static object GetDisplayValue(this Parameter param)
        {
            // Int parameters show the raw value; others divide the stored value by Rate, so
            // Value 1250 with Rate 100 shows 12.5. A null Value shows as 0.
            if (param.ParameterType == typeof(int))
                return param.Value == null ? 0 : int.Parse(param.Value?.ToString());
            else
                return param.Value == null ? (double)0 : double.Parse(param.Value?.ToString()) / param.Rate;
        }
        /// <summary>
        /// Builds text such as "[0,3000] mm". None uses Min, Max and DefaultUnit as stored, Length
        /// follows the length unit, and every other special type follows the pressure unit.
        /// </summary>
        public static string GetRangeText(this Parameter param, ParameterSpecialType type = ParameterSpecialType.None)
        {
            // Unit settings come from the first record imported by the TheApp file manager, so at
            // least one record must exist; this lookup runs before the bounds are checked.
            var provider = ContainerLocator.Container.Resolve<IContainerProvider>();
            var app = provider.Resolve<IFileManager<TheApp>>().Import()[0];
            if (param.Max == null || param.Min == null) return "";
            switch (type)
            {
                case ParameterSpecialType.None:
                    return $"[{param.Min},{param.Max}] {param.DefaultUnit}";
                case ParameterSpecialType.Length:
                    switch (app.CurrentLengthUnit)
                    {
                        case LengthUnit.mm:
                            // In mm mode the stored bounds are shown unchanged and the unit text
                            // keeps its mm.
                            return $"[{param.Min},{param.Max}] {param.DefaultUnit.Replace("mm", $"{app.CurrentLengthUnit}")}";
                        case LengthUnit.inch:
                            // Bounds are scaled to inches and rounded half-up to two decimals: Min
                            // 100 gives 3.94, and Max 3000 gives 118.2, shown as "118.20".
                            var minMmValue = double.Parse(param.Min.ToString()) * 0.0394;
                            var minInchText = "".GetPointString(minMmValue, 2);
                            var maxMmValue = double.Parse(param.Max.ToString()) * 0.0394;
                            var maxInchText = "".GetPointString(maxMmValue, 2);
                            return $"[{minInchText},{maxInchText}] {param.DefaultUnit.Replace("mm", $"{app.CurrentLengthUnit}")}";
                    }
                    // A length unit other than mm or inch falls through to the empty result at the
                    // end.
                    break;
                default:
                    switch (app.CurrentPressureUnit)
                    {
                        case PressureUnit.kN:
                            return $"[{param.Min},{param.Max}] {param.DefaultUnit.Replace("kN", app.CurrentPressureUnit.ToString())}";
                        case PressureUnit.ton:
                            // Kilonewton bounds become tons: Max 1000 kN gives 101.936…, rounded
                            // half-up to "101.94".
                            var minOfKnValue = double.Parse(param.Min.ToString()) / 9.81;
                            var minOfTonValue = "".GetPointString(minOfKnValue, 2);
                            var maxOfKnValue = double.Parse(param.Max.ToString()) / 9.81;
                            var maxOfTonValue = "".GetPointString(maxOfKnValue, 2);
                            return $"[{minOfTonValue},{maxOfTonValue}] {param.DefaultUnit.Replace("kN", app.CurrentPressureUnit.ToString())}";
                    }
                    break;
            }
            return "";
        }
        #endregion

        #region GetCheck
        public static Func<string, bool> GetCheck(this Parameter param, ParameterSpecialType type = ParameterSpecialType.None)
        {
            var provider = ContainerLocator.Container.Resolve<IContainerProvider>();
            // The app record comes from Search with an always-true filter, so its first entry is
            // used, as in GetRangeText.
            var app = provider.Resolve<IFileManager<TheApp>>().Search(s => true)[0];
            var parameterManager = provider.Resolve<ParameterManager>();
            var findParam = param;
            Func<string, bool> check = null;
            // Null is returned when either bound is missing. It is also returned when
            // ParameterType is neither int nor double, or when the unit matches no case below, so
            // callers must handle a null validator.
            if (findParam.Max == null || findParam.Min == null) return check;
            if (type == ParameterSpecialType.None)
            {
                // Each validator parses the input and both bounds from their string forms on every
                // call and checks Min <= value <= Max inclusively; any parse failure is caught and
                // reported as false.
                if (findParam.ParameterType == typeof(int))
                {
                    check = (str) =>
                    {
                        try
                        {
                            return int.Parse(str) >= int.Parse(findParam.Min.ToString()) && int.Parse(str) <= int.Parse(findParam.Max.ToString());
                        }
                        catch
                        {
                            return false;
                        }
                    };
                }
                else if (findParam.ParameterType == typeof(double))
                {
                    // Double parameters without a special type are compared as decimal, so "12.5"
                    // against [0,100] passes and "abc" fails.
                    check = (str) =>
                    {
                        try
                        {
                            return decimal.Parse(str) >= decimal.Parse(findParam.Min.ToString()) && decimal.Parse(str) <= decimal.Parse(findParam.Max.ToString());
                        }
                        catch
                        {
                            return false;
                        }
                    };
                }
            }
            else if (type == ParameterSpecialType.Length)
            {
                switch (app.CurrentLengthUnit)
                {
                    case LengthUnit.mm:
                        if (findParam.ParameterType == typeof(int))
                        {
                            check = (str) =>
                            {
                                try
                                {
                                    return int.Parse(str) >= int.Parse(findParam.Min.ToString()) && int.Parse(str) <= int.Parse(findParam.Max.ToString());
                                }
                                catch
                                {
                                    return false;
                                }
                            };
                        }
                        else if (findParam.ParameterType == typeof(double))
                        {
                            check = (str) =>
                            {
                                try
                                {
                                    return double.Parse(str) >= double.Parse(findParam.Min.ToString()) && double.Parse(str) <= double.Parse(findParam.Max.ToString());
                                }
                                catch
                                {
                                    return false;
                                }
                            };
                        }
                        break;
                    // In inch mode the input is compared with the bounds scaled by 0.0394, so
                    // [100,3000] mm accepts 3.94 to 118.2. An int parameter must parse its input
                    // as a whole number, which gives 4 to 118.
                    case LengthUnit.inch:
                        if (param.ParameterType == typeof(int))
                        {
                            check = (str) =>
                            {
                                try
                                {
                                    return int.Parse(str) >= (int.Parse(findParam.Min.ToString()) * 0.0394)
                                                        && int.Parse(str) <= (int.Parse(findParam.Max.ToString()) * 0.0394);
                                }
                                catch
                                {
                                    return false;
                                }
                            };
                        }
                        else if (param.ParameterType == typeof(double))
                        {
                            check = (str) =>
                            {
                                try
                                {
                                    return double.Parse(str) >= (double.Parse(findParam.Min.ToString()) * 0.0394)
                                                            && double.Parse(str) <= (double.Parse(findParam.Max.ToString()) * 0.0394);
                                }
                                catch
                                {
                                    return false;
                                }
                            };
                        }
                        break;
                }
            }
            else
            {
                switch (app.CurrentPressureUnit)
                {
                    case PressureUnit.kN:
                        if (param.ParameterType == typeof(int))
                        {
                            check = (str) =>
                            {
                                try
                                {
                                    return int.Parse(str) >= int.Parse(findParam.Min.ToString()) && int.Parse(str) <= int.Parse(findParam.Max.ToString());
                                }
                                catch
                                {
                                    return false;
                                }
                            };
                        }
                        else if (findParam.ParameterType == typeof(double))
                        {
                            check = (str) =>
                            {
                                try
                                {
                                    return double.Parse(str) >= double.Parse(findParam.Min.ToString()) && double.Parse(str) <= double.Parse(findParam.Max.ToString());
                                }
                                catch
                                {
                                    return false;
                                }
                            };
                        }
                        break;
                    // Ton mode divides the bounds by 9.81: [1000,2000] kN accepts about 101.94 to
                    // 203.87, and the whole numbers 102 to 203 for int parameters.
                    case PressureUnit.ton:
                        if (param.ParameterType == typeof(int))
                        {
                            check = (str) =>
                            {
                                try
                                {
                                    return int.Parse(str) >= (int.Parse(findParam.Min.ToString()) / 9.81)
                                                        && int.Parse(str) <= (int.Parse(findParam.Max.ToString()) / 9.81);
                                }
                                catch
                                {
                                    return false;
                                }
                            };
                        }
                        else if (param.ParameterType == typeof(double))
                        {
                            check = (str) =>
                            {
                                try
                                {
                                    return double.Parse(str) >= (double.Parse(findParam.Min.ToString()) / 9.81)
                                                            && double.Parse(str) <= (double.Parse(findParam.Max.ToString()) / 9.81);
                                }
                                catch
                                {
                                    return false;
                                }
                            };
                        }
                        break;
                }
            }
            return check;
        }
        #endregion

        #region SetValue
        /// <summary>
        /// Returns a handler that callers invoke with the entered text and the reason for the
        /// update; the converter and its parameter are captured here and used on every call.
        /// </summary>
        public static Action<string, UpdateParameterType> UpdateValueDelegate(this Parameter param, IValueConverter? converter, object? converterParameter)
        {
            return (str, type) =>
            {
                // A FromOtherParemeter update ignores str and takes its value from
                // GetCalculateValue, doing nothing when no calculator is set. The result is both
                // stored as Value and flagged as shown.
                if (type == UpdateParameterType.FromOtherParemeter)
                {
                    if (param.GetCalculateValue == null) return;
                    param.CalculateValue = param.GetCalculateValue.Invoke();
                    param.ShowCalculateValue = true;
                    param.Value = param.CalculateValue;
                }
                else
                {
                    // Otherwise str must parse as the parameter's type, since int.Parse and
                    // double.Parse throw on other text. When a converter is given, the parsed
                    // number goes through ConvertBack with a null target type and culture.
                    var pureValue = param.ParameterType == typeof(int) ? int.Parse(str) : double.Parse(str);
                    var value = converter == null ? pureValue : converter.ConvertBack(pureValue, null, converterParameter, null);
                    // If the entered value is close to the calculated one per Methods.IsClose, the
                    // calculated value is kept and flagged as shown; otherwise the entered value
                    // wins and the flag is cleared.
                    if (param.CalculateValue != null && Methods.IsClose(param.CalculateValue, value))
                    {
                        param.ShowCalculateValue = true;
                        param.Value = param.CalculateValue;
                    }
                    else
                    {
                        param.Value = value;
                        param.ShowCalculateValue = false;
                    }
                }
            };
        }

        #endregion

        #region Int Bit Op
        /// <summary>
        /// 指定位数设置为1
        /// </summary>
        /// <param name="parameter">参数</param>
        public static void SetOn(this Parameter parameter, byte position)
        {
            // Non-int parameters are left unchanged. A null Value starts from 0, and the result of
            // the int extension of the same name is stored back as an int.
            if (parameter.ParameterType != typeof(int)) return;
            var value = 0;
            if (parameter.Value != null) value = int.Parse(parameter.Value.ToString());
            value = int.Parse(value.ToString()).SetOn(position);
            parameter.Value = value;
        }

        /// <summary>
        /// 指定位数设置为0
        /// </summary>
        /// <param name="parameter">参数</param>
        public static void SetOff(this Parameter parameter, byte position)
        {
            // Same pattern as SetOn: it ignores non-int parameters, treats null as 0 and writes
            // the int result back.
            if (parameter.ParameterType != typeof(int)) return;
            var value = 0;
            if (parameter.Value != null) value = int.Parse(parameter.Value.ToString());
            value = value.SetOff(position);
            parameter.Value = value;
        }

        /// <summary>
        /// 翻转某一位
        /// </summary>
        /// <param name="parameter">参数</param>
        /// <param name="position">位</param>
        public static void Reverse(this Parameter parameter, byte position)
        {
            // Same guard and null-as-0 rule as SetOn and SetOff.
            if (parameter.ParameterType != typeof(int)) return;
            var value = 0;
            if (parameter.Value != null) value = int.Parse(parameter.Value.ToString());
            value = value.Reverse(position);
            parameter.Value = value;
        }

        /// <summary>
        /// 获取指定位置值
        /// </summary>
        public static int GetBit(this Parameter parameter, byte position)
        {
            // A null or non-int parameter reads as 0 instead of throwing, and a null Value is read
            // as 0 before the bit is taken.
            if (parameter == null || parameter.ParameterType != typeof(int)) return 0;
            var value = parameter.Value == null ? 0 : int.Parse(parameter.Value.ToString());
            return value.GetBit(position);
        }

        /// <summary>
        /// 获取位数组
        /// </summary>
        public static byte[] GetBitArray(this Parameter parameter)
        {
            // Null is returned for a null or non-int parameter, so callers must check before
            // indexing.
            if (parameter == null || parameter.ParameterType != typeof(int)) return null;
            var value = parameter.Value == null ? 0 : int.Parse(parameter.Value.ToString());
            return value.GetBitArray();
        }

        /// <summary>
        /// 获取Bit字符串
        /// </summary>
        public static string GetBitString(this Parameter parameter)
        {
            // A null or non-int parameter gives an empty string.
            if (parameter == null || parameter.ParameterType != typeof(int)) return "";
            var value = parameter.Value == null ? 0 : int.Parse(parameter.Value.ToString());
            return value.GetBitString();
        }
        #endregion

        /// <summary>
        /// 获取参数可用的值
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static double GetDoubleValue(this Parameter parameter)
        {
            // Returns the value in effect: CalculateValue while ShowCalculateValue is set,
            // otherwise Value. A null parameter or a null value gives 0.0.
            if (parameter == null) return 0.0;
            if (parameter.ShowCalculateValue)
            {
                return parameter.CalculateValue == null ? 0.0 : double.Parse(parameter.CalculateValue.ToString());
            }
            else
                return parameter.Value == null ? 0.0 : double.Parse(parameter.Value.ToString());
        }

        /// <summary>
        /// 用值比较
        /// </summary>
        public static bool EqualValue(this Parameter th, Parameter other)
        {
            // Both values must be present, so two parameters with null Values are not equal.
            if (th == null || other == null || th.Value == null || other.Value == null) return false;
            var thValue = decimal.Parse(th.Value.ToString());
            var otherValue = decimal.Parse(other.Value.ToString());
            // Values within 0.0001 count as equal, so 1.00005 and 1.0 match while 1.0002 and 1.0
            // do not.
            if (Math.Abs(thValue - otherValue) < 0.0001m) return true;
            return false;
        }
    }
}
