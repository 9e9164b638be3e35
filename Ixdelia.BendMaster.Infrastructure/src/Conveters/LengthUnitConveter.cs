/*
 * Shows a millimetre length either in mm or in inches, and parses edited text back into
 * millimetres. Convert reads the length from values[0] and the unit from values[1], then formats
 * the length and records the unit in _lastUnit. ConvertBack gets no unit of its own, so it relies
 * on that field and returns the parsed length together with that unit. A length that can't be read
 * shows as zero in the current unit.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Extensions;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Ixdelia.BendMaster.Infrastructure.Conveters
{
    public class LengthUnitConveter : IMultiValueConverter
    {
        /// <summary>
        /// Shared between the two directions: if one instance serves several bindings, ConvertBack
        /// uses whichever unit the most recent Convert call saw.
        /// </summary>
        private LengthUnit _lastUnit = LengthUnit.mm;

        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string res = "0.00";
            try
            {
                // A null or DependencyProperty.UnsetValue unit is stored as mm, matching the mm
                // branch below.
                _lastUnit = values[1] is LengthUnit ? (LengthUnit)values[1] : LengthUnit.mm;
                if (values[1] == null || values[1] == System.Windows.DependencyProperty.UnsetValue || (LengthUnit)values[1] == LengthUnit.mm)
                {
                    //毫米显示 两位小数
                    res = "".GetPointString(values[0].ToString(), 2);
                }
                else
                {
                    //英寸显示 三位小数
                    decimal entity = decimal.Parse(values[0].ToString()) * 0.0394m;
                    // For example 100 mm becomes 100 × 0.0394 = 3.94, passed to GetPointString
                    // with 3 digits.
                    res = "".GetPointString(entity, 3);
                }
            }
            catch (Exception)
            {
                // Reached when values[0] is null or, in the inch branch, not parseable as a
                // decimal. The fallback is zero with the unit's digit count, or "0.00" when the
                // unit is missing.
                var unit = values[1];
                if (unit != null && unit != System.Windows.DependencyProperty.UnsetValue)
                {
                    switch ((LengthUnit)unit)
                    {
                        case LengthUnit.mm:
                            return "".GetPointString(0, 2);

                        case LengthUnit.inch:
                            return "".GetPointString(0, 3);

                        default:
                            break;
                    }
                }
                return res;
            }

            return res;
        }

        /// <summary>
        /// Parses the typed text back into the numeric source type and reports the unit last
        /// shown by Convert.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            object[] resultArray = new object[2];

            try
            {
                // 处理空值或空字符串
                string inputString = value?.ToString() ?? "0";

                // 确定单位
                LengthUnit unit = _lastUnit;
                // The unit is the one last shown by Convert; inch input is converted below.
                if (targetTypes.Length > 1 && targetTypes[1] == typeof(LengthUnit))
                {
                    resultArray[1] = unit;
                }

                // 预处理字符串
                string cleanedString = inputString?.Trim() ?? "0";
                // Whitespace-only input trims to empty and is then read as zero.
                if (string.IsNullOrEmpty(cleanedString))
                    cleanedString = "0";

                // 替换逗号为点（统一小数点格式）
                cleanedString = cleanedString.Replace(",", ".");

                // 解析数值
                decimal decimalValue;

                // 尝试直接解析
                if (!decimal.TryParse(cleanedString,
                                    System.Globalization.NumberStyles.Any,
                                    System.Globalization.CultureInfo.InvariantCulture,
                                    out decimalValue))
                {
                    // 如果直接解析失败，尝试提取数字部分
                    var numericPart = new string(cleanedString
                        .Where(c => char.IsDigit(c) || c == '.' || c == '-')
                        .ToArray());

                    // The second attempt keeps only digits, dots and minus signs, so "12.5mm"
                    // becomes "12.5". If that also fails, as for "abc", which leaves an empty
                    // string, the value becomes zero.
                    if (!decimal.TryParse(numericPart,
                                      System.Globalization.NumberStyles.Any,
                                      System.Globalization.CultureInfo.InvariantCulture,
                                      out decimalValue))
                    {
                        decimalValue = 0; // 解析失败时设为0
                    }
                }

                // 单位转换处理
                if (unit == LengthUnit.inch)
                {
                    // 英制转换：假设输入值已为英寸
                    decimalValue /= 0.0394m;
                }

                // 类型安全的值转换
                Type targetType = targetTypes[0];
                // By here the value is in millimetres: "1,5" typed while inches are shown is 1.5 /
                // 0.0394 ≈ 38.07. ChangeType then turns it into the source's type, and a type it
                // can't handle throws into the catch below.
                object convertedValue;

                // 支持更多类型的转换
                convertedValue = System.Convert.ChangeType(decimalValue, targetType, culture);

                // 设置转换后的值
                resultArray[0] = convertedValue;
                resultArray[1] = unit;
            }
            catch
            {
                // 异常时安全回退
                resultArray[0] = targetTypes[0] == typeof(double) ? (object)0.0 :
                                targetTypes[0] == typeof(float) ? (object)0.0f :
                                targetTypes[0] == typeof(int) ? (object)0 :
                                (object)decimal.Zero;
                // On any failure the length becomes zero as a double, float or int when the source
                // is one of those, and a decimal zero otherwise.
                resultArray[1] = _lastUnit;
            }

            return resultArray;
        }
    }
}
