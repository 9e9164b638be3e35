/*
 * Extension methods on Parameter that turn its stored Value, Min, Max and Rate into display
 * values, range labels and input validators, write typed edits back, and treat an integer Value as
 * a bit field. GetRangeText and GetCheck resolve the application settings (TheApp) through the
 * container and read the current length or pressure unit. They convert mm bounds to inches by
 * multiplying by 0.0394 and kN bounds to tons by dividing by 9.81. Values are parsed from their
 * ToString text, so a Value that does not parse throws from most methods, while the validators
 * catch the error and return false.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.StaticMethods;
using Prism.Ioc;
using System;
using System.Linq;
using System.Windows.Data;

namespace Ixdelia.BendMaster.Infrastructure.Extensions
{
    public static class ParameterExtension
    {
        /// <summary>
        /// Int parameters return the parsed integer without scaling; every other type is scaled by
        /// Rate. A null Value gives 0 for int and 0.0 otherwise, boxed as object.
        /// </summary>
        public static object GetDisplayValue(this Parameter param)
        {
            if (param.ParameterType == typeof(int))
            {
                // int.Parse throws if the stored text is not a whole number, for example "12.5".
                return param.Value != null ? int.Parse(param.Value?.ToString()) : 0;
            }
            if (param.Value != null)
            {
                // The stored text is parsed as a double; the result is that value divided by
                // Rate, e.g. 1234 / 10.0 gives 123.4.
                return double.Parse(param.Value?.ToString()) / param.Rate;
            }
            return 0d;
        }

        /// <summary>
        /// Builds a range label of the form "[Min,Max] unit". None uses Min, Max and DefaultUnit as
        /// stored. Length, and any other special type (treated as a pressure), converts the bounds
        /// to the current unit and swaps the unit name inside DefaultUnit. Returns empty text when
        /// either bound is null or when the current unit matches no case.
        /// </summary>
        public static string GetRangeText(this Parameter param, ParameterSpecialType type = ParameterSpecialType.None)
        {
            // Takes the first TheApp from Import on the resolved file manager. This runs before
            // the null-bound check, and an empty import throws on index 0.
            TheApp app = Prism.Ioc.ContainerLocator.Container.Resolve<IContainerProvider>().Resolve<IFileManager<TheApp>>().Import()[0];
            if (param.Max == null || param.Min == null)
            {
                return "";
            }
            switch (type)
            {
                // Min and Max are printed with their own ToString; for example, Min 0, Max 100 and
                // DefaultUnit "mm" give "[0,100] mm".
                case ParameterSpecialType.None: return string.Format("[{0},{1}] {2}", param.Min, param.Max, param.DefaultUnit);
                case ParameterSpecialType.Length:
                    switch (app.CurrentLengthUnit)
                    {
                        // With mm the bounds stay as stored, and replacing "mm" with the enum name
                        // "mm" leaves DefaultUnit unchanged.
                        case LengthUnit.mm: return string.Format("[{0},{1}] {2}", param.Min, param.Max, param.DefaultUnit.Replace("mm", app.CurrentLengthUnit.ToString()));
                        case LengthUnit.inch:
                            // Bounds are multiplied by 0.0394 and rounded half-up to two decimals.
                            // For example, Min 100 gives 3.94 and Max 3000 gives 118.2, shown as
                            // "118.20", so DefaultUnit "mm" yields "[3.94,118.20] inch".
                            double inchMin = (double.Parse(param.Min.ToString()) * 0.0394);
                            // The empty receiver is only there for the extension syntax;
                            // GetPointString builds the text from the value argument alone.
                            string inchMinStr = "".GetPointString(inchMin, 2);
                            double inchMax = double.Parse(param.Max.ToString()) * 0.0394;
                            string inchMaxStr = "".GetPointString(inchMax, 2);
                            return "[" + inchMinStr + "," + inchMaxStr + "] " + param.DefaultUnit.Replace("mm", app.CurrentLengthUnit.ToString());
                    }
                    break;

                default:
                    switch (app.CurrentPressureUnit)
                    {
                        // With kN the bounds are not scaled, and replacing "kN" with the enum name
                        // "kN" keeps DefaultUnit as it was.
                        case PressureUnit.kN: return string.Format("[{0},{1}] {2}", param.Min, param.Max, param.DefaultUnit.Replace("kN",app.CurrentPressureUnit.ToString()));
                        case PressureUnit.ton:
                            // Bounds are divided by 9.81 and rounded to two decimals. For example,
                            // Max 1000 gives 101.9367…, shown as "101.94", and "kN" in DefaultUnit
                            // becomes "ton".
                            double minTon = (double.Parse(param.Min.ToString())) / 9.81;
                            string minTonStr = "".GetPointString(minTon, 2);
                            double maxTon = (double.Parse(param.Max.ToString())) / 9.81;
                            string maxTonStr = "".GetPointString(maxTon, 2);
                            return "[" + minTonStr + "," + maxTonStr + "] " + param.DefaultUnit.Replace("kN", app.CurrentPressureUnit.ToString());
                    }
                    break;
            }

            return "";
        }

        /// <summary>
        /// Returns a validator for typed input text, or null when either bound is null, the type is
        /// neither int nor double, or the current unit has no case. The validator holds the
        /// Parameter itself and re-parses Min and Max from text on each call, so later bound
        /// changes are seen. Checks are inclusive at both ends, and any parse failure returns
        /// false.
        /// </summary>
        public static Func<string,bool> GetCheck(this Parameter param,ParameterSpecialType type=ParameterSpecialType.None)
        {
            IContainerProvider provier = ContainerLocator.Container.Resolve<IContainerProvider>();
            // TheApp here comes from Search with a filter that accepts every entry, taking index
            // 0. The unit is read when the validator is built, so after a unit change a new
            // validator has to be requested.
            TheApp app = provier.Resolve<IFileManager<TheApp>>().Search(s => true)[0];
            ParameterManager pm = provier.Resolve<ParameterManager>();

            Parameter findParam = param;
            Func<string, bool> check = null;
            if(findParam.Max==null||findParam.Min==null)
            {
                return check;
            }
            // None compares in the stored unit. Int parameters use int.Parse, so input "12.5"
            // returns false instead of throwing.
            if(type==ParameterSpecialType.None)
            {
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
                            // Double parameters compare as decimals, so input equal to a bound's
                            // text, such as "0.3" against Max 0.3, passes without binary rounding
                            // error.
                            return decimal.Parse(str) >= decimal.Parse(findParam.Min.ToString()) && decimal.Parse(str) <= decimal.Parse(findParam.Max.ToString());
                        }
                        catch
                        {
                            return false;
                        }
                    };
                }
            }
            else
            {
                if(type==ParameterSpecialType.Length)
                {
                    // mm compares against the raw stored bounds, parsed as int or double to match
                    // the parameter type.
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
                                break;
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
                                break;
                            }
                            break;
                        case LengthUnit.inch:
                            if (param.ParameterType == typeof(int))
                            {
                                check = (str) =>
                                {
                                    try
                                    {
                                        // inch scales the stored bounds by 0.0394 before
                                        // comparing. An int parameter with Min 0 and Max 3000
                                        // accepts whole inputs 0 to 118, since the limit is 118.2.
                                        return int.Parse(str) >= int.Parse(findParam.Min.ToString())*0.0394 && int.Parse(str) <= int.Parse(findParam.Max.ToString())*0.0394;
                                    }
                                    catch
                                    {
                                        return false;
                                    }
                                };
                                break;
                            }
                            else if (param.ParameterType == typeof(double))
                            {
                                check = (str) =>
                                {
                                    try
                                    {
                                        // Double input is compared against the unrounded scaled
                                        // bounds, while GetRangeText shows them rounded to two
                                        // decimals, so input right at a shown limit can be decided
                                        // by that rounding.
                                        return double.Parse(str) >= double.Parse(findParam.Min.ToString())*0.0394 && double.Parse(str) <= double.Parse(findParam.Max.ToString())*0.0394;
                                    }
                                    catch
                                    {
                                        return false;
                                    }
                                };
                                break;
                            }
                            break;
                    }
                }
                else
                {
                    // Every special type other than None and Length is checked as a pressure in
                    // the current pressure unit.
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
                                break;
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
                                break;
                            }
                            break;
                        case PressureUnit.ton:
                            if (param.ParameterType == typeof(int))
                            {
                                check = (str) =>
                                {
                                    try
                                    {
                                        // ton divides the bounds by 9.81. An int parameter with
                                        // Max 1000 accepts whole numbers up to 101, because 1000 /
                                        // 9.81 is about 101.94.
                                        return int.Parse(str) >= int.Parse(findParam.Min.ToString())/9.81 && int.Parse(str) <= int.Parse(findParam.Max.ToString())/9.81;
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
                                        return double.Parse(str) >= double.Parse(findParam.Min.ToString())/9.81 && double.Parse(str) <= double.Parse(findParam.Max.ToString())/9.81;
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
            }
            return check;
        }


        /// <summary>
        /// Returns an action that writes an edit back to the parameter. FromOtherParemeter
        /// recomputes through GetCalculateValue and shows that result. Any other type parses the
        /// typed text, passes it through the optional converter's ConvertBack (with a null target
        /// type and culture) and stores it. A stored value that is close to CalculateValue keeps
        /// the calculated value shown.
        /// </summary>
        public static Action<string, UpdateParameterType> UpdateValueDelegate(this Parameter param,IValueConverter converter,object converterParameter)
        {
            return new Action<string, UpdateParameterType>((str, type) =>
            {
                if (type == UpdateParameterType.FromOtherParemeter)
                {
                    // If the delegate obtained here is null, the update stops and Value and both
                    // flags stay as they were.
                    Func<double> getCalculateValueAction = param.GetCalculateValue;
                    if (getCalculateValueAction == null)
                        return;
                    param.CalculateValue = getCalculateValueAction();
                    param.ShowCalculateValue = true;
                    param.Value = param.CalculateValue;
                }
                else
                {
                    // Int parameters parse strictly, so "2.5" throws here; the action has no
                    // catch, so bad text reaches the caller.
                    double updateValue = param.ParameterType == typeof(int)
                        ? int.Parse(str)
                        : (double)double.Parse(str);
                    // Without a converter the parsed double is stored directly; with one,
                    // ConvertBack maps the displayed number to the stored form using
                    // converterParameter.
                    object backValue = converter == null
                        ? (object)updateValue
                        : converter.ConvertBack((object)updateValue, (Type)null, converterParameter, (System.Globalization.CultureInfo)null);
                    // When Methods.IsClose reports a match, Value takes CalculateValue instead of
                    // the typed number, so retyping the calculated result keeps ShowCalculateValue
                    // true.
                    if (param.CalculateValue != null && Methods.IsClose(param.CalculateValue, backValue))
                    {
                        param.ShowCalculateValue = true;
                        param.Value = param.CalculateValue;
                    }
                    else
                    {
                        // A differing value overrides the calculation and clears
                        // ShowCalculateValue, so GetDoubleValue reads Value from then on.
                        param.Value = backValue;
                        param.ShowCalculateValue = false;
                    }
                }
            });
        }

        /// <summary>
        /// Reads an int Value (null counts as 0), applies the int SetOn extension at position and
        /// stores the result back as an int. Non-int parameters are ignored, and non-integer text
        /// throws from int.Parse.
        /// </summary>
        public static void SetOn(this Parameter parameter, byte position)
        {
            if (parameter.ParameterType != typeof(int)) return;
            int iValue = 0;
            if (parameter.Value != null)
            {
                iValue = int.Parse(parameter.Value.ToString());
            }

            iValue = iValue.SetOn(position);
            parameter.Value = iValue;
        }

        /// <summary>
        /// Same read-modify-write as SetOn, applying the int SetOff extension; a null Value starts
        /// from 0.
        /// </summary>
        public static void SetOff(this Parameter parameter, byte position)
        {
            if (parameter.ParameterType != typeof(int)) return;
            int iValue = 0;
            if (parameter.Value != null)
            {
                iValue = int.Parse(parameter.Value.ToString());
            }

            iValue = iValue.SetOff(position);
            parameter.Value = iValue;
        }

        /// <summary>
        /// Same read-modify-write pattern using the int Reverse extension; Value is reassigned even
        /// when the number is unchanged.
        /// </summary>
        public static void Reverse(this Parameter parameter, byte position)
        {
            if (parameter.ParameterType != typeof(int)) return;
            int iValue = 0;
            if (parameter.Value != null)
            {
                iValue = int.Parse(parameter.Value.ToString());
            }

            iValue = iValue.Reverse(position);
            parameter.Value = iValue;
        }

        /// <summary>
        /// Returns 0 for a null or non-int parameter. Otherwise a null Value is read as 0 before
        /// the int GetBit extension reads position.
        /// </summary>
        public static int GetBit(this Parameter parameter, byte position)
        {
            if (parameter == null || parameter.ParameterType != typeof(int)) return 0;
            return (parameter.Value == null ? 0 : int.Parse(parameter.Value.ToString())).
                GetBit(position);
        }

        /// <summary>
        /// Returns null for a null or non-int parameter; a null Value is converted as the integer
        /// 0.
        /// </summary>
        public static byte[] GetBitArray(this Parameter parameter)
        {
            if (parameter == null || parameter.ParameterType != typeof(int)) return null;
            return (parameter.Value == null ? 0 : int.Parse(parameter.Value.ToString())).GetBitArray();
        }

        /// <summary>
        /// Returns empty text for a null or non-int parameter; otherwise it gives the int
        /// GetBitString result, reading a null Value as 0.
        /// </summary>
        public static string GetBitString(this Parameter parameter)
        {
            if (parameter == null || parameter.ParameterType != typeof(int)) return "";
            return (parameter.Value == null ? 0 : int.Parse(parameter.Value.ToString())).GetBitString();
        }

        /// <summary>
        /// Uses CalculateValue when ShowCalculateValue is set and Value otherwise, parsing its text
        /// as a double. If the chosen value is null the result is 0, with no fallback to the other
        /// value; a null parameter also gives 0. Unlike GetDisplayValue, Rate is not applied.
        /// </summary>
        public static double GetDoubleValue(this Parameter parameter)
        {
            if (parameter == null) return 0;
            if (parameter.ShowCalculateValue)
            {
                if (parameter.CalculateValue != null)
                {
                    return double.Parse(parameter.CalculateValue.ToString());
                }
                return 0;
            }
            if (parameter.Value != null)
            {
                return double.Parse(parameter.Value.ToString());
            }

            return 0;
        }

        /// <summary>
        /// Compares the two Values as decimals parsed from text, counting a difference below 0.0001
        /// as equal. For example, 1.00005 and 1.0001 count as equal, but an exact gap of 0.0001
        /// does not. Any null parameter or null Value gives false, even when both are null.
        /// </summary>
        public static bool EqualValue(this Parameter th,Parameter other)
        {
            if (th == null || other == null||th.Value==null||other.Value==null) return false;

            decimal a = decimal.Parse(th.Value.ToString());
            decimal b = decimal.Parse(other.Value.ToString());

            return Math.Abs(a - b) < new decimal(0.0001);
        }

    }
}
