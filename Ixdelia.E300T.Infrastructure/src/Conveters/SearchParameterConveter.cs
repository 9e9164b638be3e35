/*
 * Holds two multi-value converters. SearchParameterConveter formats a value through its
 * length-unit base class and shows it only when the required bits of a flag word and a search
 * switch are all on, otherwise showing a dash placeholder. ShowCalOrKeyBoardValueConveter uses a
 * flag to choose one of two inputs and formats it with a length or pressure converter selected by
 * the parameter.
 */
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Extensions;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace Ixdelia.E300T.Infrastructure.Conveters
{
    public class SearchParameterConveter : LengthUnitforStateConveter
    {
        /// <summary>
        /// value[0]：Value
        /// value[1]:In mm or inch?
        /// value[2]:Bit
        /// value[3]:SearchSwitch
        /// parameter:The bit that the parameter
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The base formats the value with its unit and receives null in place of the bit
            // parameter, which is handled only below.
            object obj = base.Convert(values, targetType, null, culture);
            int bitValue = (int)values[2];
            bool config = true;
            // An int[] parameter requires GetBit to return 1 for every listed bit of values[2];
            // for example, {1, 3} passes only if both bits are set.
            if (parameter.GetType() == typeof(int[]))
            {
                int[] para = parameter as int[];
                foreach (var p in para)
                {
                    config = config && bitValue.GetBit((byte)p) == 1;
                }
            }
            else
            {
                // A single bit number also controls the format: bit 4 shows one decimal and bits 5
                // and 6 whole numbers, so 12.46 becomes "12.5" or "12".
                byte para = (byte)System.Convert.ChangeType(parameter, typeof(byte));
                config = bitValue.GetBit(para) == 1;
                if (para == 4)
                    obj = Math.Round(System.Convert.ToDouble(obj), 1).ToString("0.0");
                if (para == 5 || para == 6)
                    obj = Math.Round(System.Convert.ToDouble(obj), 0).ToString("0");
            }
            bool switchValue = (bool)values[3];

            // The value appears only when the bit check and values[3] are both true; otherwise
            // "----" is returned.
            return config && switchValue ? obj : "----";
        }
    }

    public class ShowCalOrKeyBoardValueConveter : IMultiValueConverter
    {
        /// <summary>
        /// value[0]：Length
        /// value[1]：Pressure
        /// value[2]：IsInputLengthValue
        /// value[3]：DecimalPoints
        /// parameter 0：
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        readonly LengthUnitConveter _lengthUnitConveter = new LengthUnitConveter();
        readonly PressureUnitConveter _pressureUnitConveter = new PressureUnitConveter();
        /// <summary>
        /// Parameter 0 formats as length, 1 as pressure, and 2 as length with option 1 passed to
        /// the converter. values[2] selects values[0] when true and values[1] when false, and
        /// values[3] is passed along as the decimal count.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                int para = int.Parse(parameter.ToString());
                bool isInputLengthValue = (bool)values[2];
                switch (para)
                {
                    case 0:
                        return isInputLengthValue ? _lengthUnitConveter.Convert(new object[] { values[0], values[3] }, null, null, null) : _lengthUnitConveter.Convert(new object[] { values[1], values[3] }, null, null, null);
                    case 1:
                        return isInputLengthValue ? _pressureUnitConveter.Convert(new object[] { values[0], values[3] }, null, null, null) : _pressureUnitConveter.Convert(new object[] { values[1], values[3] }, null, null, null);
                    case 2:
                        return isInputLengthValue ? _lengthUnitConveter.Convert(new object[] { values[0], values[3] }, null, 1, null) : _lengthUnitConveter.Convert(new object[] { values[1], values[3] }, null, 1, null);
                    default:
                        break;
                }
            }
            catch (Exception)
            {

                // Any parse, cast or conversion failure yields null, as does a parameter outside 0
                // to 2.
                return null;
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
