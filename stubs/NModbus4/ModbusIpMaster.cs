// Stand-in for NModbus4's Modbus.Device.ModbusIpMaster (not served here): a Modbus TCP master over the TcpClient it is given.
using System;
using System.IO;
using System.Net.Sockets;
using Modbus.IO;

namespace Modbus.Device
{
    public class ModbusIpMaster : IDisposable
    {
        private const byte UnitId = 0;

        private ModbusIpMaster(ModbusTransport transport)
        {
            Transport = transport;
        }

        public ModbusTransport Transport { get; private set; }

        public static ModbusIpMaster CreateIp(TcpClient tcpClient)
        {
            return new ModbusIpMaster(new ModbusTransport(tcpClient.GetStream()));
        }

        /// <summary>
        /// Counts are not checked here. NModbus4 throws ArgumentException before sending when a
        /// count is above the Modbus limits: 2000 coils, 125 registers read, or 123 registers
        /// written.
        /// </summary>
        public bool[] ReadCoils(ushort startAddress, ushort numberOfPoints)
        {
            byte[] data = Transport.Request(UnitId, 1, Words(startAddress, numberOfPoints));
            bool[] coils = new bool[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
                coils[i] = (data[1 + i / 8] & (1 << (i % 8))) != 0;
            return coils;
        }

        public ushort[] ReadHoldingRegisters(ushort startAddress, ushort numberOfPoints)
        {
            byte[] data = Transport.Request(UnitId, 3, Words(startAddress, numberOfPoints));
            if (data[0] != numberOfPoints * 2)
                throw new InvalidDataException($"Expected {numberOfPoints * 2} bytes, got {data[0]}.");
            ushort[] registers = new ushort[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
                registers[i] = (ushort)(data[1 + i * 2] << 8 | data[2 + i * 2]);
            return registers;
        }

        public void WriteMultipleRegisters(ushort startAddress, ushort[] data)
        {
            byte[] request = new byte[5 + data.Length * 2];
            Words(startAddress, (ushort)data.Length).CopyTo(request, 0);
            request[4] = (byte)(data.Length * 2);
            for (int i = 0; i < data.Length; i++)
            {
                request[5 + i * 2] = (byte)(data[i] >> 8);
                request[6 + i * 2] = (byte)data[i];
            }
            Transport.Request(UnitId, 16, request);
        }

        private static byte[] Words(ushort first, ushort second)
        {
            return new[] { (byte)(first >> 8), (byte)first, (byte)(second >> 8), (byte)second };
        }

        public void Dispose()
        {
            Transport?.Dispose();
            Transport = null;
        }
    }
}
