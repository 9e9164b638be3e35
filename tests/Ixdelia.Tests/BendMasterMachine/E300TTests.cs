/*
 * Runs E300T against an OPC UA press brake controller that each test instance serves on its own
 * loopback URL, with P100 added from the shared JSON. Every test connects through
 * ConnectAndInitialize first. The tests then check program info reads, the load, start and stop
 * rules, step index and target edits written back to the controller, and alarms raised on the
 * controller reaching the machine. PropertyChanged names are collected under a lock, since
 * notifications may come from another thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Utils;
using Ixdelia.BendMaster.UI.Components;
using Ixdelia.Tests.BendMasterInfrastructure;
using OpcUa;
using Xunit;

namespace Ixdelia.Tests.BendMasterMachine
{
    // inside the namespace, so E300T names the class before the Ixdelia.E300T namespace
    using Ixdelia.BendMaster.Infrastructure.ExternalServices;

    /// <summary>E300T over the OPC UA stand-in, a controller served on a loopback endpoint of its own.</summary>
    public class E300TTests : IDisposable
    {
        /// <summary>
        /// All instances share port 51210, and the GUID path keeps their endpoints apart. Dispose
        /// stops the controller.
        /// </summary>
        readonly PressBrakeController _controller = PressBrakeController.Serve($"opc.tcp://127.0.0.1:51210/UA/{Guid.NewGuid():N}");
        readonly E300T _machine = new E300T();
        readonly List<string> _changes = new List<string>();

        public E300TTests()
        {
            _controller.AddProgram("P100", TcpServerTests.ProgramJson);
            // Recording every property name lets a test clear the list, act, then check that a
            // change was announced.
            _machine.PropertyChanged += (s, e) => { lock (_changes) _changes.Add(e.PropertyName); };
        }

        public void Dispose() => _controller.Stop();

        async Task Connect() => Assert.True(await _machine.ConnectAndInitialize(_controller.Url));

        [Fact]
        public async Task ConnectsAndReadsProgramInfoIntoAProduct()
        {
            await Connect();
            // After connecting, the machine reports width 3200 and starts stopped.
            Assert.Equal(3200, _machine.MachineWidth);
            Assert.Equal(BendingMachineStatus.MachineStop, _machine.MachineStatus);

            string json = null;
            // An unknown program name returns false. A known one returns true and fills json
            // through the ref parameter.
            Assert.False(_machine.GetProgramInfo("Unknown", ref json));
            Assert.True(_machine.GetProgramInfo("P100", ref json));
            var product = OPCUAProductConverter.ConvertToProduct(json);
            Assert.Equal(2, product.Steps.Count);
            Assert.Equal(135.0, product.Steps[1].Angle.Value);
        }

        [Fact]
        public async Task LoadsStartsAndStopsAProgram()
        {
            await Connect();
            // Loading an unknown program or starting before any load fails. A good load sets
            // CurrentProgram and step index 1.
            Assert.False(_machine.LoadProgram("Unknown"));
            Assert.False(_machine.StartProgram("P100"));
            Assert.True(_machine.LoadProgram("P100"));
            Assert.Equal("P100", _machine.CurrentProgram);
            Assert.Equal(1, _machine.CurrentStepIndex);

            lock (_changes) _changes.Clear();
            Assert.True(_machine.StartProgram("P100"));
            Assert.Equal(BendingMachineStatus.MachineRun, _machine.MachineStatus);
            lock (_changes) Assert.Contains(nameof(E300T.MachineStatus), _changes);
            // While running, a second load fails. Stop returns the machine to MachineStop.
            Assert.False(_machine.LoadProgram("P100"));
            Assert.True(_machine.StopProgram("P100"));
            Assert.Equal(BendingMachineStatus.MachineStop, _machine.MachineStatus);
        }

        [Fact]
        public async Task BendIndexAndTargetsChangeWhatTheControllerHolds()
        {
            await Connect();
            // Targets cannot be changed while no program is loaded.
            Assert.False(_machine.ModifyXTarget(99));
            _machine.LoadProgram("P100");
            lock (_changes) _changes.Clear();
            // P100 has two steps, so index 2 is accepted and 3 is rejected.
            Assert.True(_machine.SetBendIndex(2));
            Assert.Equal(2, _machine.CurrentStepIndex);
            lock (_changes) Assert.Contains(nameof(E300T.CurrentStepIndex), _changes);
            Assert.False(_machine.SetBendIndex(3));

            // The edits apply to the current step, index 2, which is Steps[1] in the JSON read
            // back afterwards.
            Assert.True(_machine.ModifyAlpha_1(1.5));
            Assert.True(_machine.ModifyAlpha_2(-0.5));
            Assert.True(_machine.ModifyRTarget(12));
            Assert.True(_machine.ModifyXTarget(99));
            string json = null;
            _machine.GetProgramInfo("P100", ref json);
            var step = OPCUAProductConverter.ConvertToProduct(json).Steps[1];
            Assert.Equal(new object[] { 1.5, -0.5, 12.0, 99.0 }, new[] { step.AngleCompensate1.Value, step.AngleCompensate2.Value, step.RTarget.Value, step.X_Targte.Value });
        }

        [Fact]
        public async Task RaisedAlarmsAppearAndResetClearsThem()
        {
            await Connect();
            _machine.LoadProgram("P100");
            _controller.RaiseAlarm(501, 2, "Y1 overload");
            var watch = Stopwatch.StartNew();
            while (_machine.Alarms.Count == 0 && watch.ElapsedMilliseconds < 5000) Thread.Sleep(20);
            var alarm = Assert.Single(_machine.Alarms.ToList());
            Assert.Equal((501, 2, "Y1 overload", DeviceType.E300t), (alarm.AlarmId, alarm.AlarmLevel, alarm.NameKey, alarm.Device));
            // A pending alarm puts the machine in Error and StartProgram fails. ResetAlarm empties
            // the list and returns the machine to MachineStop.
            Assert.Equal(BendingMachineStatus.Error, _machine.MachineStatus);
            Assert.False(_machine.StartProgram("P100"));

            Assert.True(_machine.ResetAlarm());
            Assert.Empty(_machine.Alarms);
            Assert.Equal(BendingMachineStatus.MachineStop, _machine.MachineStatus);
        }
    }
}
