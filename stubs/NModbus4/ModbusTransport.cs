// Stand-in for NModbus4's Modbus.IO.ModbusTransport (not served here): Modbus TCP framing (MBAP header) over a network stream.
using System;
using System.IO;
using System.Net.Sockets;

namespace Modbus.IO
{
    public class ModbusTransport : IDisposable
    {
        private readonly NetworkStream _stream;
        private ushort _transactionId;

        internal ModbusTransport(NetworkStream stream)
        {
            _stream = stream;
        }

        public int ReadTimeout
        {
            get => _stream.ReadTimeout;
            set => _stream.ReadTimeout = value;
        }

        /// <summary>
        /// Sends one request and returns the response PDU without its function code.
        /// </summary>
        internal byte[] Request(byte unitId, byte functionCode, byte[] data)
        {
            // Each request is written once. NModbus4's transport retries a failed request, three
            // times by default.
            ushort id = ++_transactionId;
            int length = data.Length + 2;
            byte[] frame = new byte[6 + length];
            frame[0] = (byte)(id >> 8);
            frame[1] = (byte)id;
            frame[4] = (byte)(length >> 8);
            frame[5] = (byte)length;
            frame[6] = unitId;
            frame[7] = functionCode;
            data.CopyTo(frame, 8);
            _stream.Write(frame, 0, frame.Length);

            byte[] header = ReadExactly(7);
            if ((header[0] << 8 | header[1]) != id)
                throw new InvalidDataException("Response transaction id does not match the request.");
            byte[] pdu = ReadExactly((header[4] << 8 | header[5]) - 1);
            // An exception reply throws InvalidDataException here. NModbus4 throws its
            // SlaveException instead, so a catch for SlaveException does not see this error.
            if (pdu[0] == (functionCode | 0x80))
                throw new InvalidDataException($"Slave exception {pdu[1]} for function code {functionCode}.");
            if (pdu[0] != functionCode)
                throw new InvalidDataException($"Response function code {pdu[0]} does not match {functionCode}.");
            return pdu[1..];
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = _stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new IOException("The connection was closed by the remote side.");
                read += n;
            }
            return buffer;
        }

        public void Dispose()
        {
            _stream.Dispose();
        }
    }
}
