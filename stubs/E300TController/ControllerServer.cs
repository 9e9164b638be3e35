// Stand-in for the E300T controller (a device): answers Modbus TCP function codes 1, 3 and 16 on loopback,
// holds the holding registers of the tag file and counts its heartbeat register up while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Ixdelia.E300T.Safe;
using Newtonsoft.Json.Linq;

namespace E300TController
{
    public class ControllerServer : IDisposable
    {
        private const string HeartBeatTag = "HeartBeat_Controller";

        private readonly object _lock = new();
        private readonly List<TcpClient> _clients = new();
        private readonly ushort _heartBeatAddress;
        private readonly bool _heartBeatIsLong;
        private TcpListener _listener;
        private Timer _heartBeat;

        public ushort[] Registers { get; } = new ushort[65536];
        public bool[] Coils { get; } = new bool[65536];
        public int Port { get; private set; }
        public bool HeartBeatRunning { get; set; } = true;
        /// <summary>
        /// Switches the controller off (Stop) when the next request arrives, before it is answered.
        /// </summary>
        public bool SwitchOffOnNextRequest { get; set; }

        /// <summary>
        /// Reads the tag file (AES JSON, as E300T reads it) for the heartbeat register; port 0 takes a free port.
        /// </summary>
        public ControllerServer(string tagFile, int port)
        {
            Port = port;
            foreach (JToken tag in JArray.Parse(AesFileHelper.ReadString(tagFile, SystemSetting.SafeKey)))
            {
                JToken container = tag["Container"];
                if ((string)container["Name"] != HeartBeatTag) continue;
                JToken parameter = JToken.Parse(container["Parameter"].ToString());
                _heartBeatAddress = (ushort)parameter["Address"];
                _heartBeatIsLong = (int)parameter["NumberOfPoint"] > 1;
            }
        }

        public void Start()
        {
            _listener = new TcpListener(IPAddress.Loopback, Port);
            _listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _heartBeat ??= new Timer(_ => Beat(), null, 100, 100);
            Task.Run(() => Accept(_listener));
        }

        /// <summary>
        /// Stops listening and drops every open connection, as a controller that is switched off.
        /// </summary>
        public void Stop()
        {
            _listener?.Stop();
            lock (_lock)
            {
                _clients.ForEach(c => c.Close());
                _clients.Clear();
            }
        }

        private void Beat()
        {
            if (!HeartBeatRunning) return;
            lock (_lock)
            {
                uint value = Registers[_heartBeatAddress] + (_heartBeatIsLong ? (uint)Registers[_heartBeatAddress + 1] << 16 : 0) + 1;
                Registers[_heartBeatAddress] = (ushort)value;
                if (_heartBeatIsLong) Registers[_heartBeatAddress + 1] = (ushort)(value >> 16);
            }
        }

        private async Task Accept(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                lock (_lock) _clients.Add(client);
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using NetworkStream stream = client.GetStream();
                while (true)
                {
                    byte[] header = ReadExactly(stream, 7);
                    if (header == null) break;
                    byte[] pdu = ReadExactly(stream, (header[4] << 8 | header[5]) - 1);
                    if (pdu == null) break;
                    if (SwitchOffOnNextRequest)
                    {
                        SwitchOffOnNextRequest = false;
                        Stop();
                        break;
                    }
                    byte[] answer = Answer(pdu);
                    byte[] frame = new byte[7 + answer.Length];
                    Array.Copy(header, frame, 4);
                    frame[4] = (byte)((answer.Length + 1) >> 8);
                    frame[5] = (byte)(answer.Length + 1);
                    frame[6] = header[6];
                    answer.CopyTo(frame, 7);
                    stream.Write(frame, 0, frame.Length);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                client.Close();
                lock (_lock) _clients.Remove(client);
            }
        }

        private byte[] Answer(byte[] pdu)
        {
            byte function = pdu[0];
            int start = pdu[1] << 8 | pdu[2];
            int count = pdu[3] << 8 | pdu[4];
            lock (_lock)
            {
                if (start + count > Registers.Length) return new byte[] { (byte)(function | 0x80), 2 };
                switch (function)
                {
                    case 1:
                        byte[] coils = new byte[2 + (count + 7) / 8];
                        coils[0] = 1;
                        coils[1] = (byte)(coils.Length - 2);
                        for (int i = 0; i < count; i++)
                            if (Coils[start + i]) coils[2 + i / 8] |= (byte)(1 << (i % 8));
                        return coils;
                    case 3:
                        byte[] registers = new byte[2 + count * 2];
                        registers[0] = 3;
                        registers[1] = (byte)(count * 2);
                        for (int i = 0; i < count; i++)
                        {
                            registers[2 + i * 2] = (byte)(Registers[start + i] >> 8);
                            registers[3 + i * 2] = (byte)Registers[start + i];
                        }
                        return registers;
                    case 16:
                        for (int i = 0; i < count; i++)
                            Registers[start + i] = (ushort)(pdu[6 + i * 2] << 8 | pdu[7 + i * 2]);
                        return pdu.Take(5).ToArray();
                    default:
                        return new byte[] { (byte)(function | 0x80), 1 };
                }
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0) return null;
                read += n;
            }
            return buffer;
        }

        public void Dispose()
        {
            Stop();
            _heartBeat?.Dispose();
        }
    }
}
