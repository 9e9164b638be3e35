/*
 * Three multi-value converters format a millimetre length. values[0] is the length and values[1]
 * is the LengthUnit to show it in. A null or unset unit counts as mm. Other units multiply the
 * length by 0.0394 and request one more decimal place than mm from StringExtension.GetPointString.
 * When parsing or casting fails, each converter returns zero formatted for the current unit, or
 * "0.00" if no unit is known, so the field never shows stale text.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Ixdelia.E300T.Infrastructure.Extensions;
using Ixdelia.E300T.Infrastructure.Enums;

namespace Ixdelia.E300T.Infrastructure.Conveters
{
    /// <summary>
    /// 多值，第二个用于判断是英制还是公制单位 -》惯用法：例如 <c:EGLengthUnitConverter Mode="1" /> 
    /// 以用于一些特定的独立界面上面统一使用公制单位MM
    /// </summary>
    public class LengthUnitConveter : IMultiValueConverter
    {
        /// <summary>
        /// Requests 2 places for mm and 3 for the other unit; the count is the third argument of
        /// GetPointString.
        /// </summary>
        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string retValue = "0.00";
            try
            {
                // UnsetValue appears while the unit binding has not resolved yet; checking it
                // before the cast keeps that case on the mm path instead of throwing.
                if (values[1] == null || values[1] == DependencyProperty.UnsetValue || (Enums.LengthUnit)values[1] == LengthUnit.mm)
                {
                    retValue =StringExtension.GetPointString("", values[0].ToString(),2);
                }
                else
                {
                    // Example: 25.4 mm times 0.0394 gives 1.00076, which is then formatted to 3
                    // places.
                    decimal inchValue = decimal.Parse(values[0].ToString())*(decimal) 0.0394;
                    retValue = StringExtension.GetPointString("", inchValue, 3);
                }
            }
            catch (Exception ex)
            {
                // Reached when values[0] is null or not a number, or when values[1] is not a
                // LengthUnit; the zero keeps the decimal count the unit would normally use.
                var unitValue = values[1];
                if (unitValue != null && unitValue != DependencyProperty.UnsetValue)
                {
                    var currentUnit = (Enums.LengthUnit)unitValue;
                    switch (currentUnit)
                    {
                        case (Enums.LengthUnit.inch):
                            return StringExtension.GetPointString("", 0, 3);
                        case LengthUnit.mm:
                            return StringExtension.GetPointString("", 0, 2);
                        default:
                            break;
                    }
                }

                // Unit missing or not one of the two handled members: fall back to the initial
                // "0.00".
                return retValue;
            }
            return retValue;
            
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way: multi-binding write-back throws.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Same flow as LengthUnitConveter but with finer precision: 4 places for mm and 5 for the
    /// other unit, matching the zero fallbacks below.
    /// </summary>
    public class LengthUnitDetailConveter : IMultiValueConverter
    {
        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string retValue = "0.00";
            try
            {
                // As above, a null or unset unit is formatted as mm.
                if (values[1] == null || values[1] == DependencyProperty.UnsetValue|| (Enums.LengthUnit) values[1]==LengthUnit.mm)
                {
                    retValue =StringExtension.GetPointString("", values[0].ToString(),4);
                }
                else
                {
                    // Example: 10 mm gives 0.394, formatted to 5 places.
                    decimal inchValue = decimal.Parse(values[0].ToString()) * (decimal)0.0394;
                    retValue = StringExtension.GetPointString("", inchValue, 5);
                }
            }
            catch (Exception ex)
            {
                var unitValue = values[1];
                if (unitValue!= null && unitValue != DependencyProperty.UnsetValue)
                {
                    var currentUnit = (Enums.LengthUnit)unitValue;
                    switch (currentUnit)
                    {
                        case (Enums.LengthUnit.inch):
                            return StringExtension.GetPointString("", 0, 5);
                        case LengthUnit.mm:
                            return StringExtension.GetPointString("", 0, 4);
                        default:
                            break;
                    }
                }

                return retValue;
            }
            return retValue;
            
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way: write-back throws.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 根据当前的单位返回状态栏相应的小数位数
    /// </summary>
    public class LengthUnitforStateConveter : IMultiValueConverter
    {
        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string retValue = "0.00";
            // Subtracted from both place counts; at 0 they stay 2 for mm and 3 for the other unit.
            int digitAdd = 0;
            try
            {
                // Unlike the two classes above, UnsetValue is not checked here. It reaches the
                // cast, throws, and the catch returns "0.00" because the unit is UnsetValue.
                if (values[1] == null || (Enums.LengthUnit)values[1] == LengthUnit.mm)
                {
                    retValue = StringExtension.GetPointString("", values[0].ToString(), 2-digitAdd);
                }
                else
                {
                    // The other unit uses the same 0.0394 factor as the other converters.
                    decimal inchValue = decimal.Parse(values[0].ToString()) * (decimal)0.0394;
                    retValue = StringExtension.GetPointString("", inchValue, 3 - digitAdd);
                }
            }
            catch (Exception ex)
            {

                var unitValue = values[1];
                if (unitValue != null && unitValue != DependencyProperty.UnsetValue)
                {
                    var currentUnit = (Enums.LengthUnit)unitValue;
                    switch (currentUnit)
                    {
                        case (Enums.LengthUnit.inch):
                            return StringExtension.GetPointString("", 0, 3);
                        case LengthUnit.mm:
                            return StringExtension.GetPointString("", 0, 2);
                        default:
                            break;
                    }
                }

                return retValue;
            }
            return retValue;
           
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way: write-back throws.
            throw new NotImplementedException();
        }
    }

}
