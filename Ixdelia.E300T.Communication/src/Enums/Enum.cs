/*
 * Enumerations the communication layer uses for connection state, protocol choice, Modbus register
 * kinds, value data types and whether a read or write handles one value or a list.
 */
namespace Ixdelia.E300T.Communication.Enums
{
    /// <summary>
    /// Reported through IParameterReadWrite.State.
    /// </summary>
    public enum CommunicationStatus
    {
        UnInitialized,
        Initalizating,
        Connecting,
        Connected,
        Reading,
        Writing,
        Closing,
        Closed,
        Idle
    }

    public enum Protocal
    {
        ModbusTcp,
        EtherCat
    }

    public enum ModbusRegisterType
    {
        Colis,
        HoldRegister,
        Input,
        Output,
    }

    public enum DataType
    {
        Bool,
        Byte,
        Ubyte,
        Short,
        UShort,
        Int,
        UInt,
        Long,
        Float,
        Double,
        String,
        RefrenceValue,
        UShortArray
    }

    public enum ReadWriteType
    {
        ReadSingle,
        WriteSingle,
        ReadList,
        WriteList,
    }
}
