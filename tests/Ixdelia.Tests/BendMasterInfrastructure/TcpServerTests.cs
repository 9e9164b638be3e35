/*
 * Sends the shared program JSON to TcpServer over loopback and checks the Product raised through
 * OnProductReceived. A free port is found by briefly binding a listener to port 0, and the server
 * is started on it. The client writes junk text followed by the JSON. The handler stores the
 * product and sets a wait handle, so the assertions run after the server has stopped.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.UI.Components;
using Xunit;

namespace Ixdelia.Tests.BendMasterInfrastructure
{
    public class TcpServerTests
    {
        /// <summary>
        /// Program P100 has two steps, a punch and a die. Its thickness 2.004 is received as 2.0,
        /// so the server rounds it.
        /// </summary>
        internal const string ProgramJson = @"{""Name"":""P100"",""Thickness"":2.004,""Material"":""Steel"",""ProductImage"":"""",
""Steps"":[{""Index"":1,""Angle"":90,""Alpha_Y1"":0.5,""Alpha_Y2"":0.4,""XTargte"":120,""RTarget"":30,""Z1Target"":-400,""Z2Target"":400},
{""Index"":2,""Angle"":135,""XTargte"":80,""RTarget"":10,""Z1Target"":-300,""Z2Target"":300}],
""ToolConfiguration"":[{""ToolName"":""P1"",""Type"":""Punch"",""Length"":835,""Location"":0},{""ToolName"":""D1"",""Type"":""Die"",""Length"":835,""Location"":0,""VOpening"":12}]}";

        [Fact]
        public void ProductSentOnLoopbackArrivesWithStepsRobotStepsAndTools()
        {
            // Port 0 makes the OS choose a free port, which is read back and released for the
            // server.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var server = new TcpServer();
            server.SetPort(port);
            Product received = null;
            using var arrived = new ManualResetEventSlim();
            server.OnProductReceived += p => { received = p; arrived.Set(); };
            server.Start();
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    // The "garbage" prefix checks that the JSON is still found when other bytes
                    // come before it.
                    var bytes = Encoding.UTF8.GetBytes("garbage" + ProgramJson);
                    client.GetStream().Write(bytes, 0, bytes.Length);
                    Assert.True(arrived.Wait(5000));
                }
            }
            finally
            {
                // Stopping in finally frees the port even when the wait fails.
                server.Stop();
            }

            Assert.Equal("P100", received.ProgramName);
            Assert.Equal(2.0, received.Thickness);
            Assert.Equal(2, received.StepNumber);
            Assert.Equal(2, received.Steps.Count);
            Assert.Equal(135.0, received.Steps[1].Angle.Value);
            // The product holds as many robot steps as bend steps, two here.
            Assert.Equal(2, received.RobotSteps.Count);
            Assert.Equal(new[] { ToolType.Punch, ToolType.Die }, new[] { received.ToolConfiguration[0].Type, received.ToolConfiguration[1].Type });
        }
    }
}
