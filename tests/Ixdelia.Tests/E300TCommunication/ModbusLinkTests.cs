/*
 * Integration tests that drive the Modbus link against a simulated controller from the shared
 * ControllerLinkFixture, checking results through the controller's register array and the
 * fixture's Held helper. Each parameter uses two 16-bit registers starting at twice its command
 * number. Link calls return 0 on success and 1 on failure. Because every test shares one link and
 * controller, a test that changes controller behaviour restores it in a finally block so later
 * tests start on a working link.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Ixdelia.E300T.Communication.Enums;
using Ixdelia.E300T.Communication.Extension;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Events;
using Ixdelia.E300T.Infrastructure.Models;
using Xunit;

namespace Ixdelia.Tests.E300TCommunication
{
    [Collection(ControllerLinkCollection.Name)]
    public class ModbusLinkTests
    {
        private readonly ControllerLinkFixture _f;

        public ModbusLinkTests(ControllerLinkFixture fixture)
        {
            _f = fixture;
        }

        /// <summary>
        /// Builds a parameter whose key is the command's enum name, which is how the link finds the
        /// register.
        /// </summary>
        private static Parameter P(ParameterCommand command, object value = null) => new() { ParameterKey = command.ToString(), Value = value };

        /// <summary>
        /// Polls the condition every 50 ms and returns false once more than the given seconds have
        /// passed. It is used where the link recovers on its own schedule.
        /// </summary>
        private static bool Within(int seconds, Func<bool> condition)
        {
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.Elapsed > TimeSpan.FromSeconds(seconds)) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        [Fact]
        public void ReadsAndWritesOneParameterAndAList()
        {
            var regs = _f.Controller.Registers;
            Assert.Equal(0, _f.Link.Write(P(ParameterCommand.EB_DestPosX, 123456)).Result);
            // -2 is a 16-bit value, so it is expected to occupy only the low register, as 0xFFFE.
            Assert.Equal(0, _f.Link.Write(P(ParameterCommand.OperateMode, -2)).Result);
            Assert.Equal(123456, _f.Held(ParameterCommand.EB_DestPosX));
            // a value that is no whole number is refused, not written as 0
            Assert.Equal(1, _f.Link.Write(P(ParameterCommand.EB_DestPosX, 12.5)).Result);
            Assert.Equal(123456, _f.Held(ParameterCommand.EB_DestPosX));
            Assert.Equal(0xFFFE, regs[2 * (int)ParameterCommand.OperateMode]);

            // Writes the float's bits straight into the registers, low word first, so the read is
            // checked against the raw layout rather than against the link's own write path.
            int bits = BitConverter.SingleToInt32Bits(12.5f);
            regs[2 * (int)ParameterCommand.PositionZ1] = (ushort)bits;
            regs[2 * (int)ParameterCommand.PositionZ1 + 1] = (ushort)(bits >> 16);
            // The test expects the 0b10 word at X_AxisIsArrive's address to read back as R arrived
            // and X not arrived.
            regs[2 * (int)ParameterCommand.X_AxisIsArrive] = 0b10;
            var z1 = P(ParameterCommand.PositionZ1);
            var rArrived = P(ParameterCommand.R_AxisIsArrive);
            Assert.Equal(0, _f.Link.Read(z1));
            Assert.Equal(0, _f.Link.Read(rArrived));
            Assert.Equal(12.5f, z1.Value);
            Assert.Equal(true, rArrived.Value);

            // 70000 does not fit in 16 bits, so EB_DeflectC needs both registers. RunState is
            // checked in the low register only.
            var written = new List<Parameter> { P(ParameterCommand.EB_DestPosR, -7), P(ParameterCommand.EB_DeflectC, 70000), P(ParameterCommand.EB_SafeAreaX, 9), P(ParameterCommand.RunState, 3) };
            Assert.Equal(0, _f.Link.Write(written));
            Assert.Equal(-7, _f.Held(ParameterCommand.EB_DestPosR));
            Assert.Equal(70000, _f.Held(ParameterCommand.EB_DeflectC));
            Assert.Equal(9, _f.Held(ParameterCommand.EB_SafeAreaX));
            Assert.Equal(3, regs[2 * (int)ParameterCommand.RunState]);

            var read = new List<Parameter> { P(ParameterCommand.EB_DestPosX), P(ParameterCommand.OperateMode), P(ParameterCommand.PositionZ1), P(ParameterCommand.X_AxisIsArrive), P(ParameterCommand.R_AxisIsArrive) };
            Assert.Equal(0, _f.Link.Read(read));
            // The expected element types (int, short, float and bool) are what the link must
            // produce for each kind of parameter.
            Assert.Equal(new object[] { 123456, (short)-2, 12.5f, false, true }, read.ConvertAll(p => p.Value));
        }

        [Fact]
        public void UnknownKeyAnswersOneAndLeavesTheLinkWorking()
        {
            var unknown = new Parameter { ParameterKey = "NoSuchTag", Value = 1 };
            // The calls run on a pool task so that a hung request fails the 5 s wait instead of
            // blocking the test.
            var calls = Task.Run(() => new[] { _f.Link.Read(unknown), _f.Link.Write(unknown).Result, _f.Link.Write(new List<Parameter> { unknown }) });
            Assert.True(calls.Wait(TimeSpan.FromSeconds(5)), "a failed request left its caller waiting");
            Assert.Equal(new[] { 1, 1, 1 }, calls.Result);
            // A write after the failures must still succeed, which shows the bad key did not stall
            // the queue.
            Assert.Equal(0, _f.Link.Write(P(ParameterCommand.EB_StepDelay, 5)).Result);
            Assert.Equal(5, _f.Held(ParameterCommand.EB_StepDelay));
        }

        [Fact]
        public void EveryWaitingCallerIsAnsweredWhenTheQueueOverflows()
        {
            // 300 reads at once: more than 200 waiting are dropped, and each dropped caller still gets 1
            var results = new int[300];
            using var go = new ManualResetEventSlim();
            using var done = new CountdownEvent(results.Length);
            for (int i = 0; i < results.Length; i++)
            {
                int n = i;
                // Every thread blocks on go so all 300 reads reach the queue at nearly the same
                // moment. results[n] records each caller's own answer.
                new Thread(() => { go.Wait(); results[n] = _f.Link.Read(P(ParameterCommand.EB_DestPosX)); done.Signal(); }) { IsBackground = true }.Start();
            }
            go.Set();
            // The countdown reaches zero only when all 300 callers have returned, so a dropped
            // caller that never returns fails the test.
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "a dropped request left its caller waiting");
            Assert.Contains(1, results);
        }

        [Fact]
        public void LinkDropsAndComesBack()
        {
            using var dropped = new ManualResetEventSlim();
            using var back = new ManualResetEventSlim();
            Action<Exception> onDrop = _ => dropped.Set();
            Action onBack = () => back.Set();
            _f.Events.GetEvent<IODisconenectEvent>().Subscribe(onDrop);
            _f.Events.GetEvent<ReConnectEvent>().Subscribe(onBack);
            try
            {
                // The controller drops the connection on the next request, so this read is
                // expected to fail with 1 and raise the disconnect event.
                _f.Controller.SwitchOffOnNextRequest = true;
                Assert.Equal(1, _f.Link.Read(P(ParameterCommand.EB_DestPosX)));
                Assert.True(dropped.Wait(TimeSpan.FromSeconds(5)));
                Assert.NotEqual(CommunicationStatus.Connected, _f.Link.State);

                // The register is preset before restart so that a successful read of 4 proves data
                // flows over the new connection.
                _f.Controller.Registers[2 * (int)ParameterCommand.EB_RepeatCnt] = 4;
                _f.Controller.Start();
                Assert.True(back.Wait(TimeSpan.FromSeconds(10)));
                var repeat = P(ParameterCommand.EB_RepeatCnt);
                // Reads are retried because the first ones after reconnecting may still fail.
                Assert.True(Within(5, () => _f.Link.Read(repeat) == 0 && Equals(repeat.Value, 4)));
            }
            finally
            {
                _f.Events.GetEvent<IODisconenectEvent>().Unsubscribe(onDrop);
                _f.Events.GetEvent<ReConnectEvent>().Unsubscribe(onBack);
                // Unsubscribing and clearing the switch keep this test from affecting the others
                // that share the fixture.
                _f.Controller.SwitchOffOnNextRequest = false;
            }
        }

        [Fact]
        public void HeartbeatMonitorFollowsTheControllerHeartbeat()
        {
            var reports = new List<(ConnectionType, bool)>();
            // The handler may be raised off the test thread, so reports is only touched under its
            // lock.
            _f.Link.NotifyHeartBeatStateChange += (type, ready) => { lock (reports) reports.Add((type, ready)); };
            _f.Link.StartMonitorHeart();
            try
            {
                Assert.True(Within(10, () => _f.Link.IsReady));
                // Stopping the simulated heartbeat must turn IsReady false and report ModbusTCP as
                // not ready.
                _f.Controller.HeartBeatRunning = false;
                Assert.True(Within(10, () => !_f.Link.IsReady));
                lock (reports) Assert.Contains((ConnectionType.ModbusTCP, false), reports);
            }
            finally
            {
                _f.Controller.HeartBeatRunning = true;
            }
            // The test waits for the link to become ready again so that later tests do not start
            // while it is down.
            Assert.True(Within(10, () => _f.Link.IsReady));
        }

        [Fact]
        public void EsayBendingDownLoadWritesProgramAndSelectedStep()
        {
            var program = new EsayBending();
            ControllerLinkFixture.Fill(program, 1, new() { ["PlanCount"] = 50, ["ActualCount"] = 7 });
            var step = new EsayBendingStep { BendType = BendType.FlatBend, DownMoudle = new DownMoudle() };
            step.DownMoudle.Height.Value = 80;
            ControllerLinkFixture.Fill(step, 1, new() { ["X_Targte"] = 250.456, ["XCompensate"] = 0.1, ["RTarget"] = 5, ["RCompansate"] = 0.5, ["StepDelay"] = 2.5 });
            step.X_Targte.Rate = 100;
            step.StepDelay.Rate = 10;
            program.SelectedStep = step;

            // The expected values are consistent with target plus compensation times Rate,
            // rounded. For X, (250.456 + 0.1) × 100 = 25055.6, which gives 25056. StepDelay gives
            // 2.5 × 10 = 25.
            program.DownLoad(_f.Link);

            Assert.Equal(50, _f.Held(ParameterCommand.EB_PiecesPreset));
            Assert.Equal(7, _f.Held(ParameterCommand.EB_PiecesCurrent));
            Assert.Equal(25056, _f.Held(ParameterCommand.EB_DestPosX));
            Assert.Equal(85, _f.Held(ParameterCommand.EB_DestPosR));
            Assert.Equal(180, _f.Held(ParameterCommand.EB_TransitionR));
            Assert.Equal(80, _f.Held(ParameterCommand.EB_DieHeight));
            Assert.Equal(25, _f.Held(ParameterCommand.EB_StepDelay));
            Assert.Equal(1, _f.Held(ParameterCommand.EB_BendingMode));
        }

        [Fact]
        public void ProductDownLoadWritesProgramAndReturnsStepTable()
        {
            var product = new Product();
            ControllerLinkFixture.Fill(product, 1, new() { ["StepNumber"] = 2, ["PlanCount"] = 20, ["ActualCount"] = 3, ["CurrentStepNo"] = 1 });
            for (int i = 1; i <= 2; i++)
            {
                var step = new Step { Index = i, BendType = (BendType)(i - 1), DownMoudle = new DownMoudle() };
                step.DownMoudle.Height.Value = 60 + i;
                ControllerLinkFixture.Fill(step, i, new() { ["X_Targte"] = 100 * i, ["XCompensate"] = 0.4, ["RepeatCount"] = i });
                product.Steps.Add(step);
            }

            // The returned table holds 35 values per step, so two steps give 70.
            double[] table = product.DownLoad(_f.Link);

            Assert.Equal(2, _f.Held(ParameterCommand.StepNumMax));
            Assert.Equal(20, _f.Held(ParameterCommand.PiecesPreset));
            Assert.Equal(3, _f.Held(ParameterCommand.PiecesCurrent));
            Assert.Equal(70, table.Length);
            // In step 1's block: the X target is at offset 0, the repeat count at 13, the bend
            // type at 25 and the die height (60 + i) at 26.
            Assert.Equal(new double[] { 100, 1, 161, 0, 61 }, new[] { table[0], table[13], table[12], table[25], table[26] });
            // Step 2 uses the same offsets shifted by 35.
            Assert.Equal(new double[] { 200, 2, 162, 1, 62 }, new[] { table[35], table[48], table[47], table[60], table[61] });
        }
    }
}
