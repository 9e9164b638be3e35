// Stand-in for an OPC UA client session: connect to an endpoint, read a node, call a method.
using System;
using System.Threading.Tasks;

namespace OpcUa
{
    public class OpcUaClient
    {
        PressBrakeController _server;

        public bool Connected => _server != null && _server.Running;

        /// <summary>Connects to the controller serving this endpoint URL; a loopback endpoint that none serves yet gets one.</summary>
        public Task<bool> ConnectAsync(string endpointUrl)
        {
            _server = PressBrakeController.Find(endpointUrl)
                ?? (Uri.TryCreate(endpointUrl, UriKind.Absolute, out var uri) && uri.IsLoopback ? PressBrakeController.Serve(endpointUrl) : null);
            return Task.FromResult(Connected);
        }

        /// <summary>Value of a node ("Status", "CurrentProgram", "StepIndex", "MachineWidth", "ToolReference", "Alarms"); null when not connected.</summary>
        public object Read(string node) => Connected ? _server.Read(node) : null;

        /// <summary>Calls a controller method; the outputs, or null when the call is refused.</summary>
        public object[] Call(string method, params object[] args) => Connected ? _server.Call(method, args) : null;
    }
}
