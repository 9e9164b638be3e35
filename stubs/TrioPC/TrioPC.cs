// Stand-in for TrioMotion.TrioPC_NET.TrioPC (a device, not served here): a plain motion card whose VR table lives in memory.
using System.Collections.Generic;
using System.Diagnostics;

namespace TrioMotion.TrioPC_NET
{
    public enum PortType
    {
        Ethernet
    }

    public enum PortId
    {
        EthernetREMOTE
    }

    public class TrioPC
    {
        /// <summary>
        /// The VR the controller program counts up as its heartbeat, one step every 100 ms.
        /// </summary>
        private const int HeartBeatVr = 916;

        private readonly Dictionary<int, double> _vr = new();
        private readonly Stopwatch _running = new();
        private bool _isOpen;

        public string HostAddress { get; set; }

        public bool Open(PortType portType, PortId portId)
        {
            _isOpen = !string.IsNullOrEmpty(HostAddress);
            if (_isOpen) _running.Start();
            return _isOpen;
        }

        public void Close()
        {
            _isOpen = false;
            _running.Stop();
        }

        public bool GetVr(int vr, ref double value)
        {
            if (!_isOpen) return false;
            if (vr == HeartBeatVr)
                _vr[vr] = _running.ElapsedMilliseconds / 100;
            value = _vr.TryGetValue(vr, out var v) ? v : 0;
            return true;
        }
    }
}
