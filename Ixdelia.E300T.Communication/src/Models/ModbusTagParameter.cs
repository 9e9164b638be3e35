using Ixdelia.E300T.Communication.Enums;

namespace Ixdelia.E300T.Communication.Models
{
    public class ModbusTagParameter
    {
        /// <summary>
        /// This is the register address. Batch conversion subtracts it from the first tag's address
        /// to find the word offset.
        /// </summary>
        public ushort Address { get; set; }


        /// <summary>
        /// 点位数量
        /// </summary>
        public ushort NumberOfPoint { get; set; } = 1;

        /// <summary>
        /// 寄存器类型Function Code
        /// </summary>
        public ModbusRegisterType RegisterType { get; set; }

        /// <summary>
        /// 位偏移量
        /// </summary>
        public byte Offset { get; set; } = 0;


        /// <summary>
        /// true：Fast 寄存器  false：代进程映射寄存器
        /// </summary>
        public bool IsFastMemory { get; set; } = false;


    }
}
