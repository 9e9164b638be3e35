/*
 * Converts between raw Modbus register words and typed tag values. On reads, the list overload
 * works out each tag's word offset from the first tag's address. It then calls the single-tag
 * overload, which uses Concat to view the words as bytes for types that span several words. On
 * writes, Int and Short values are split into register words, for one tag or for a whole list.
 */
using Ixdelia.E300T.Communication.Enums;
using Ixdelia.E300T.Communication.Models;
using System;
using System.Collections.Generic;
using System.Text;
                    
namespace Ixdelia.E300T.Communication.Models
{
    public static class ModBusConvertHelper
    {


        /// <summary>
        /// The offset is a word index into value, not a byte index.
        /// </summary>
        public static void ModbusConvertType(ushort[] value, Tag<ModbusTagParameter> tag, byte offset)
        {


            // Only the start word is checked here. Float, Int and UInt still throw from
            // BitConverter when fewer than 2 words remain after offset, and Double does so when
            // fewer than 4 remain.
            if (value == null)
                throw new ArgumentException("Input array is null!");
            if (offset >= value.Length)
                throw new ArgumentException("Array offset is out of range when ConvertModbusValueType");

            // The timestamp is set before the switch, so a DataType without a case still gets a
            // new UpdateTime while its Value stays unchanged.
            tag.UpdateTime = DateTime.Now;

            // Parameter.Offset is a bit index for Bool and a byte selector for Byte; the other
            // types ignore it.
            byte bitOffset = tag.Parameter.Offset;
            // Concat returns every byte from word offset to the end of value, so multi-word types
            // read from index 0 of this array.
            byte[] array = Concat(value, offset);

    
            switch (tag.DataType)
            {

                case DataType.Bool:
                    // Tests bit bitOffset of the word; for example, word 0x0005 with Offset 2
                    // gives true.
                    tag.Value = (value[offset] & (1 << bitOffset)) != 0;
                    break;
                case DataType.Byte:
                    // An even Offset takes the first byte of the word in memory order and an odd
                    // one takes the second. On a little-endian machine 0x1234 gives 0x34 for
                    // Offset 0.
                    tag.Value = array[bitOffset % 2];//8
                    break;
                case DataType.UShort:
                    tag.Value = (value[offset]);
                    break;
                case DataType.Short:
                    tag.Value = (BitConverter.ToInt16(BitConverter.GetBytes(value[0+offset]), 0));
                    break;
                case DataType.Float:
                    // Buffer.BlockCopy and BitConverter both follow the machine's byte order, so
                    // on little-endian the first word is the low half. For example, words 0x1234
                    // and 0x5678 give bytes 34 12 78 56 and an Int of 0x56781234.
                    tag.Value = (BitConverter.ToSingle(array, 0));//32
                    break;
                case DataType.Double:
                    tag.Value = (BitConverter.ToDouble(array, 0));//64
                    break;
                case DataType.Int:
                    tag.Value = (BitConverter.ToInt32(array, 0));//32
                    break;
                case DataType.UInt:
                    tag.Value = (BitConverter.ToUInt32(array, 0));//32
                    break;
                case DataType.String:
                    // Decodes all bytes from offset to the end of value, including words that
                    // follow the tag's own registers.
                    tag.Value = (Encoding.Default.GetString(array));
                    break;

            }
        }

        /// <summary>
        /// Ushort数据转换为Byte
        /// </summary>
        /// <returns></returns>
        internal static byte[] Concat(ushort[] val, int offset = 0)
        {
            //Ushort对应两个Byte
            int count = (val.Length - offset) * 2;
            // count is in bytes: with 4 words and offset 1 it is 6, and the copy starts at source
            // byte 2.
            byte[] dest = new byte[count];
            Buffer.BlockCopy(val, offset * 2, dest, 0, count);
            return dest;
        }

        /// <summary>
        /// 批量转换modbus通讯返回的信息到测点对象中
        /// </summary>
        /// <param name="val">Modbus通讯返回的原始信息</param>
        /// <param name="tags">测点参数对象</param>
        public static void ModbusConvertType(ushort[] val, List<Tag<ModbusTagParameter>> tags)
        {
            for (int i = 0; i < tags.Count; i++)
            {
                // Offsets are relative to the first tag, so val must begin at tags[0]'s address
                // and no later tag may lie below it. The byte cast keeps only the low 8 bits, so a
                // distance of 256 words becomes 0. An empty list does nothing.
                int offset = tags[i].Parameter.Address - tags[0].Parameter.Address;
                ModbusConvertType(val, tags[i], (byte)offset);
            }
        }

        /// <summary>
        /// 将测点转换成需要填充到Modbus Buffer里字节数组类型，部分长度大于2元素需要拆分
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static ushort[] ConvertWriteValue(Tag<ModbusTagParameter> tag, ushort currentValue = 0)
        {
            if (tag == null || tag.Value == null)
                throw new ArgumentNullException("需要转换的测点对象或者值对象写入值为空");
            ushort[] values = null;
            byte[] bytesTemp = null;

            switch (tag.DataType)
            {
         
                case DataType.Int:
                    values = new ushort[2];
             

                    // If the text does not parse, an ArgumentException is thrown.
                    if (!int.TryParse(tag.Value.ToString(), out int val2))
                        throw new ArgumentException("Tag value cannot be converted to Int");
                    // On a little-endian machine 0x12345678 becomes [0x5678, 0x1234], the same
                    // word order the read path expects.
                    bytesTemp = BitConverter.GetBytes(val2);
                    values[0] = BitConverter.ToUInt16(bytesTemp, 0);
                    values[1] = BitConverter.ToUInt16(bytesTemp, 2);
                    break;
                case DataType.Short:
                    values = new ushort[1];
                  

                    if (!short.TryParse(tag.Value.ToString(), out short val4))
                        throw new ArgumentException("Tag value cannot be converted to Short");
                    bytesTemp = BitConverter.GetBytes(val4);
                    values[0] = BitConverter.ToUInt16(bytesTemp, 0);
                    break;



            }
            // Any DataType other than Int or Short reaches here with values still null.
            return values;
        }
        /// <summary>
        /// Appends each tag's words in list order, so the tags should cover consecutive registers
        /// in that order. Other types add no words, and an empty list gives an empty array. A null
        /// Value throws NullReferenceException at ToString, because there is no null check here.
        /// </summary>
        public static ushort[] ConvertWriteNonBoolValue(List<Tag<ModbusTagParameter>> tags)
        {

            List<ushort> values = new List<ushort>();
            foreach (var tag in tags)
            {
                var param = tag.Parameter;
                switch (tag.DataType)
                {

             
                    case DataType.Int:
         

                        if (!int.TryParse(tag.Value.ToString(), out int val2))
                            throw new ArgumentException("Tag value cannot be converted to Int");
                        var bytesTemp = BitConverter.GetBytes(val2);
                        values.Add(
                            BitConverter.ToUInt16(bytesTemp, 0));
                        values.Add(
                            BitConverter.ToUInt16(bytesTemp, 2));
                        break;
                    case DataType.Short:
              

                        if (!short.TryParse(tag.Value.ToString(), out short val4))
                            throw new ArgumentException("Tag value cannot be converted to Short");
                        var bytesTemp2 = BitConverter.GetBytes(val4);
                        values.Add(
                            BitConverter.ToUInt16(bytesTemp2, 0));
                        break;



                }
            }
            return values.ToArray();
        }
    }
}
