/*
 * ConnectAndInitialize must run first: it opens the OPC UA session, reads the machine width and
 * tool reference once, and starts the poll that keeps the other properties current. After
 * connecting, Refresh is the only place those properties and Alarms change, and it runs under one
 * lock. GetProgramInfo bypasses Call and so triggers no refresh.
 */
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.Utils;
using Ixdelia.BendMaster.UI.Components;
using OpcUa;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdelia.BendMaster.Infrastructure.ExternalServices
{
    /// <summary>
    /// The press brake's E300T controller over OPC UA: commands are method calls, and status,
    /// program, step and alarms are read back after each command and every 200 ms while connected.
    /// </summary>
    public class E300T : BindableBase, IBendingMachine
    {
        private readonly OpcUaClient _client = new OpcUaClient();
        /// <summary>
        /// Guards Refresh only; the OPC UA calls made in Call and GetProgramInfo run outside it.
        /// </summary>
        private readonly object _lock = new object();

        private bool _isConnected;
        public bool IsConnected { get => _isConnected; set => SetProperty(ref _isConnected, value); }

        private double _machineWidth;
        public double MachineWidth { get => _machineWidth; set => SetProperty(ref _machineWidth, value); }

        private BendingMachineStatus? _machineStatus;
        public BendingMachineStatus? MachineStatus { get => _machineStatus; set => SetProperty(ref _machineStatus, value); }

        private string _currentProgram;
        public string CurrentProgram { get => _currentProgram; set => SetProperty(ref _currentProgram, value); }

        private int _currentStepIndex;
        public int CurrentStepIndex { get => _currentStepIndex; set => SetProperty(ref _currentStepIndex, value); }

        private double _toolReference;
        public double ToolReference { get => _toolReference; set => SetProperty(ref _toolReference, value); }

        private ObservableCollection<AlarmParameter> _alarms = new ObservableCollection<AlarmParameter>();
        public ObservableCollection<AlarmParameter> Alarms { get => _alarms; set => SetProperty(ref _alarms, value); }

        public async Task<bool> ConnectAndInitialize(string serverPath)
        {
            // A failed connect returns false before anything is read or polled, so the other
            // properties keep their previous values.
            IsConnected = await _client.ConnectAsync(serverPath);
            if (!IsConnected)
                return false;
            MachineWidth = Convert.ToDouble(_client.Read("MachineWidth"));
            ToolReference = Convert.ToDouble(_client.Read("ToolReference"));
            // The first refresh runs on the caller's thread, so the status is already set when
            // this method returns.
            Refresh();
            // The loop ends only when IsConnected turns false, which Refresh does once the client
            // reports a lost connection. Calling this method again while connected starts a second
            // loop beside the first.
            _ = Task.Run(() =>
            {
                while (IsConnected)
                {
                    Thread.Sleep(200);
                    Refresh();
                }
            });
            return true;
        }

        /// <summary>
        /// Reads status, program, step and alarms; a lost connection leaves the status unreadable (null).
        /// </summary>
        private void Refresh()
        {
            lock (_lock)
            {
                // On a lost connection the status becomes null, while program, step and alarms
                // keep their last values.
                IsConnected = _client.Connected;
                if (!IsConnected)
                {
                    MachineStatus = null;
                    return;
                }
                // Any text other than the four known states maps to Unknown, including a null or
                // non-string read; "Idle", for example, gives Unknown.
                MachineStatus = (_client.Read("Status") as string) switch
                {
                    "Run" => BendingMachineStatus.MachineRun,
                    "Pause" => BendingMachineStatus.MachinePause,
                    "Stop" => BendingMachineStatus.MachineStop,
                    "Error" => BendingMachineStatus.Error,
                    _ => BendingMachineStatus.Unknown
                };
                CurrentProgram = _client.Read("CurrentProgram") as string;
                CurrentStepIndex = Convert.ToInt32(_client.Read("StepIndex"));
                var alarms = OPCUAAlarmConverter.ConvertToAlarmParameters(_client.Read("Alarms") as string);
                // A null converter result keeps the current alarm list unchanged.
                if (alarms == null)
                    return;
                // Syncs by AlarmId in place so bound views see single removals and additions.
                // Current {1,2} read against {2,3} removes 1, adds 3 and keeps the existing object
                // for 2. ToList snapshots the removals before the collection is changed.
                foreach (var gone in Alarms.Where(a => !alarms.Any(n => n.AlarmId == a.AlarmId)).ToList())
                    Alarms.Remove(gone);
                foreach (var added in alarms.Where(n => !Alarms.Any(a => a.AlarmId == n.AlarmId)))
                {
                    // Only newly added alarms get the device tag.
                    added.Device = DeviceType.E300t;
                    Alarms.Add(added);
                }
            }
        }

        /// <summary>
        /// Success means the server returned a non-null output array; Refresh runs whether or not
        /// the call succeeded.
        /// </summary>
        private bool Call(string method, params object[] args)
        {
            var ok = _client.Call(method, args) != null;
            Refresh();
            return ok;
        }

        /// <summary>
        /// On success, infoJson gets the first output, or null if that output is not a string; on
        /// failure it is left untouched.
        /// </summary>
        public bool GetProgramInfo(string programName, ref string infoJson)
        {
            var outputs = _client.Call("GetProgramInfo", programName);
            if (outputs == null)
                return false;
            infoJson = outputs[0] as string;
            return true;
        }

        /// <summary>
        /// Arguments pass unchanged to the server method of the same name, and default empty
        /// strings are sent too.
        /// </summary>
        public bool LoadProgram(string programName, string dirPath = "") => Call("LoadProgram", programName, dirPath);
        public bool StartProgram(string programName) => Call("StartProgram", programName);
        public bool StopProgram(string programName) => Call("StopProgram", programName);
        public bool ResetAlarm(string productName = "") => Call("ResetAlarm", productName);
        public bool SetBendIndex(int index) => Call("SetBendIndex", index);
        public bool ModifyAlpha_1(double value) => Call("ModifyAlpha_1", value);
        public bool ModifyAlpha_2(double value) => Call("ModifyAlpha_2", value);
        public bool ModifyRTarget(double value) => Call("ModifyRTarget", value);
        public bool ModifyXTarget(double value) => Call("ModifyXTarget", value);
    }
}
