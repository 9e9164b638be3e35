/*
 * Reads, sets, clears and flips single bits of an int by 1-based position counted from the least
 * significant bit, and expands all 32 bits into an array or a grouped string. Every method goes
 * through SetOn, SetOff and GetBit, which share one way of turning a position into a shift count.
 */
using System;
using System.Text;

namespace Ixdelia.E300T.Infrastructure.Extensions
{
    public static class IntExtension
    {
        /// <summary>
        /// 设置整数value的position位为0或1
        /// </summary>
        /// <param name="value"></param>
        /// <param name="position"></param>
        /// <param name="val">0或1</param>
        /// <returns></returns>
        public static int SetBit(this int value, byte position, byte val)
        {
            if (val > 1 || val < 0) throw new ArgumentException($"bit number should not more than 1 and less than zero,error value:{val}");
            if (val == 0) return value.SetOff(position);
            else return value.SetOn(position);
        }
        /// <summary>
        /// 设置整数value的第position位为1
        /// </summary>
        /// <param name="value"></param>
        /// <param name="position">从后往前数第postion位，position最大为32，否则对32取余</param>
        /// <returns></returns>
        public static int SetOn(this int value, byte position)
        {
            // The shift count is position minus 1 after wrapping by 32, so 1 and 33 both give 0.
            // Both 32 and 0 give -1, which the byte cast turns into 255; an int shift uses only
            // the low 5 bits of its count, so that shifts by 31.
            position = (byte)(((position + 32) % 32) - 1);
            var and = 1 << position;
            return value | and;
        }
        public static int SetOff(this int value, byte position)
        {
            position = (byte)(((position + 32) % 32) - 1);
            var and = ~(1 << position);
            return value & and;
        }
        public static int GetBit(this int value, byte position)
        {
            position = (byte)(((position + 32) % 32) - 1);
            return (value >> position) & 1;
        }
        /// <summary>
        /// 将整数value中第postion位取反
        /// </summary>
        /// <param name="value"></param>
        /// <param name="postion"></param>
        public static int Reverse(this int value, byte postion)
        {
            var target = GetBit(value, (byte)(postion % 32));
            // GetBit gets the position already reduced by 32. It still reads the same bit that
            // SetOn and SetOff reach through their own wrapping.
            return target == 1 ? value.SetOff(postion) : value.SetOn(postion);
        }

        public static byte[] GetBitArray(this int value)
        {
            var result = new byte[32];
            for (byte i = 0; i < 32; i++)
            {
                result[i] = (byte)value.GetBit((byte)(i + 1));
            }
            return result;
        }

        public static string GetBitString(this int value)
        {
            var byteArray = GetBitArray(value);
            StringBuilder sb = new StringBuilder();
            for (byte i = 0; i < 32; i++)
            {
                // Walking from index 31 down prints the most significant bit first. A space
                // follows every fourth digit, including a trailing one after the last group.
                sb.Append(byteArray[31 - i]);
                if ((i + 1) % 4 == 0) sb.Append(" ");
            }
            return sb.ToString();
        }
    }
}
