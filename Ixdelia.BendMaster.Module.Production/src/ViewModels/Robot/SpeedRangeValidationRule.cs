/*
 * WPF binding validation that parses a speed typed as text and checks it against the rule's Min
 * and Max properties, both bounds inclusive. Text that isn't a number gets its own message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Ixdelia.BendMaster.Module.Production.ViewModels.Robot
{
    /// <summary>
    /// 机器人速度范围验证 
    /// </summary> 
    public class SpeedRangeValidationRule : ValidationRule
    {
        public double Min { get; set; }
        public double Max { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Percent signs are removed first, so "5%" is checked as 5. Null becomes empty text
            // and fails with the invalid-number message; TryParse uses the current culture.
            string input = value?.ToString()?.Replace("%", "") ?? "";

            if (double.TryParse(input, out double speed))
            {
                if (speed < Min || speed > Max)
                {
                    return new ValidationResult(false, $"速度必须在 {Min} 到 {Max} 之间");
                }
                return ValidationResult.ValidResult;
            }

            return new ValidationResult(false, "请输入有效数字");
        }
    }
}
