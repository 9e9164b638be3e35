/*
 * Drives the robot dialogs' view models and the photo upload server through a shared
 * ScreensContainer. The constructor writes jog settings into the stored app settings and switches
 * the servo on, so each test starts with the same axis ranges and an enabled robot, and Dispose
 * releases the container. The tests cover jogging, rotation, mode toggles, stop and servo off from
 * the basic operation dialog, and frames, jogging and homing from the teach pendant. They also
 * check that a posted image is saved under the server's file name and reported.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Module.Production.Components;
using Ixdelia.BendMaster.Module.Production.ViewModels;
using Ixdelia.BendMaster.Module.Production.ViewModels.Robot;
using Ixdelia.BendMaster.UI.Components;
using Ixdelia.BendMaster.UI.Models;
using Ixdelia.Tests.BendMasterScreens;
using Prism.Services.Dialogs;
using Xunit;

namespace Ixdelia.Tests.BendMasterProduction
{
    /// <summary>The robot dialogs over the SDK stand-in (servo on, axes set in the.app) and the photo upload server.</summary>
    public sealed class ProductionDialogsTests : IDisposable
    {
        readonly ScreensContainer _app = new ScreensContainer();

        public ProductionDialogsTests()
        {
            var settings = _app.TheAppManager.Import()[0];
            // The fields are written directly and then saved, so dialogs resolved later read them.
            // The up move uses coordinate 3 in the + direction. The values 10 and 20 match the
            // first two home values checked in the pendant test, and ±1000 ranges leave room for
            // small jogs.
            settings._upMoveCoordinate = 3;
            settings._upMoveDirection = "+";
            settings._a1 = 10;
            settings._a2 = 20;
            settings._xRangeMin = -1000;
            settings._xRangeMax = 1000;
            settings._yRangeMin = -1000;
            settings._yRangeMax = 1000;
            settings._zRangeMin = -1000;
            settings._zRangeMax = 1000;
            _app.TheAppManager.Save(settings);
            // The servo is on here, and EnableCommand at the end of the first test turns it off.
            _app.Robot.SetServoOn(true);
        }

        public void Dispose() => _app.Dispose();

        [Fact]
        public void BasicOperationJogsRotatesSwitchesModesStopsAndTurnsServoOff()
        {
            var robot = _app.Robot;
            var dialog = _app.Resolve<RobotBasicOperationViewModel>();
            dialog.MovementMode = "Inch";
            dialog.Distance = "0.5";
            dialog.Angle = "0.2";
            // In Inch mode, pressing and releasing Up moves the third Cartesian value (index 2) by
            // Distance 0.5, following _upMoveCoordinate 3.
            dialog.PreviewMouseDown_UpCommand.Execute(null);
            dialog.PreviewMouseUp_UPCommand.Execute(null);
            Assert.Equal(0.5, robot.GetCurCpos()[2], 6);
            // Clockwise rotation changes the fifth joint value by Angle 0.2.
            dialog.PreviewMouseDownRotateClockwiseCommand.Execute();
            Assert.Equal(0.2, robot.GetCurApos()[4], 6);
            Assert.Equal("关节坐标", robot.GetSystemCoordSwitch());

            // From the starting mode, ToggleMode gives Auto and ToggleStepMode gives sustain.
            dialog.ToggleModeCommand.Execute(null);
            Assert.Equal(RobotRunMode.Auto, robot.GetRobotRunMode());
            dialog.ToggleStepModeCommand.Execute(null);
            Assert.Equal(MotionMode.sustain, robot.GetRobotRunning());

            robot.obj.Programs.Add("AMainNew/Bend1");
            robot.LoadControllerProgram("Bend1", "AMainNew");
            robot.ProgRun();
            // Stop halts the running program and also updates the dialog's CurrentRunState.
            dialog.StopCommand.Execute(null);
            Assert.Equal(RobotStatus.Stopped, robot.GetProgramState());
            Assert.Equal(RobotStatus.Stopped, dialog.CurrentRunState);

            // With the servo on, EnableCommand switches it off.
            dialog.EnableCommand.Execute(null);
            Assert.Equal(ServoState.ServoOff, robot.GetServoOn());
        }

        [Fact]
        public void TeachPendantSwitchesFramesJogsAndGoesHome()
        {
            var robot = _app.Robot;
            var pendant = _app.Resolve<RobotInstructionViewModel>();
            // Setting CoordinateSystem switches the controller frame at once, with "Tool" and
            // "World" mapped to the names the controller reports.
            pendant.CoordinateSystem = "Tool";
            Assert.Equal("工具坐标", robot.GetSystemCoordSwitch());
            pendant.CoordinateSystem = "World";
            Assert.Equal("世界坐标", robot.GetSystemCoordSwitch());

            pendant.MovementMode = "Inch";
            // In Inch mode, increasing X by 0.5 moves the first Cartesian value.
            pendant.IncreaseButtonPressedCommand.Execute(new AxisCommandParameter { AxisId = 1, AxisLabel = "X", AxisValue = 0.5, IsIncrease = true });
            Assert.Equal(0.5, robot.GetCurCpos()[0], 6);

            var home = new System.Collections.Generic.List<double> { 10, 20, 0, 0, 0, 0, 0 };
            Assert.False(robot.IsHomePoint(home));
            // Home moves to the point set by _a1 and _a2 and leaves the robot in Manual mode.
            pendant.HomeCommand.Execute(null);
            Assert.True(robot.IsHomePoint(home));
            Assert.Equal(RobotRunMode.Manual, robot.GetRobotRunMode());
        }

        [Fact]
        public void PhotoPostedOnLoopbackIsSavedUnderTheFileNameAndReported()
        {
            // A free port is found the same way as in TcpServerTests.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string reported = null;
            using var arrived = new ManualResetEventSlim();
            using var server = new SimpleHttpServer(port, path => { reported = path; arrived.Set(); });
            using var cts = new CancellationTokenSource();
            // StartAsync is not awaited, so the server runs in the background until the token or
            // Dispose ends it. fileName is set before any upload, and the GUID keeps runs from
            // overwriting each other's file.
            server.StartAsync(cts.Token);
            server.fileName = $"T{Guid.NewGuid():N}_RetrievalArea.png";

            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
            // The root page must contain the /upload path.
            Assert.Contains("/upload", http.GetStringAsync($"http://127.0.0.1:{port}/").Result);
            var photo = new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 1, 2, 3 };
            // The image is sent in the "image" field as photo.png, but the saved name comes from
            // server.fileName.
            var form = new MultipartFormDataContent { { new ByteArrayContent(photo), "image", "photo.png" } };
            Assert.True(http.PostAsync($"http://127.0.0.1:{port}/upload", form).Result.IsSuccessStatusCode);

            Assert.True(arrived.Wait(5000));
            // The file is saved under Images in the base directory. Its bytes must match the
            // upload exactly, and it is then removed.
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images", server.fileName), reported);
            Assert.Equal(photo, File.ReadAllBytes(reported));
            File.Delete(reported);
        }
    }
}
