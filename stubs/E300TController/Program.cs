// Stand-in for the E300T controller (a device): runs the Modbus TCP server until Enter is pressed.
using System;
using System.IO;
using System.Threading;
using Ixdelia.E300T.Safe;
using Newtonsoft.Json.Linq;

namespace E300TController
{
    internal static class Program
    {
        /// <summary>
        /// Takes the folder holding ModbusConfig/ (default: next to this program) and listens on the port
        /// that ModbusConnection.con names.
        /// </summary>
        private static void Main(string[] args)
        {
            string folder = Path.Combine(args.Length > 0 ? args[0] : AppContext.BaseDirectory, "ModbusConfig");
            JObject connection = JObject.Parse(AesFileHelper.ReadString(Path.Combine(folder, "ModbusConnection.con"), SystemSetting.SafeKey));
            int port = (int)connection["Container"]["Port"];
            using var server = new ControllerServer(Path.Combine(folder, "Tag.con"), port);
            server.Start();
            Console.WriteLine($"E300T controller stand-in on 127.0.0.1:{server.Port}; Enter stops it.");
            // Without a console (input at its end) it runs until the process is ended.
            if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
        }
    }
}
