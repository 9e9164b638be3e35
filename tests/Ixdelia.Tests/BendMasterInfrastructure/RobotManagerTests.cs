/*
 * Tests RobotManager through the robot SDK client exposed as robot.obj, which the tests also use
 * to add programs and set variables as the robot program would. Connected returns a manager
 * already connected to 127.0.0.1. From there the tests cover servo and run modes, coordinate
 * frames, digital and analog IO, and loading, running and stopping programs. They also cover pick
 * counters and flags read back as typed strings, alarm codes looked up through RobotAlarmMapper,
 * homing, jogging and the safe area check.
 */
using System.Collections.Generic;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.StaticMethods;
using Ixdelia.BendMaster.UI.Components;
using ObvaZo;
using Xunit;

namespace Ixdelia.Tests.BendMasterInfrastructure
{
    /// <summary>RobotManager over the robot SDK stand-in; the test plays the robot program through the SDK client.</summary>
    public class RobotManagerTests
    {
        static RobotManager Connected()
        {
            var robot = new RobotManager();
            // Every later call needs this connection. A text that is not an IP address makes
            // ConnectRobot return false.
            Assert.True(robot.ConnectRobot("127.0.0.1"));
            return robot;
        }

        [Fact]
        public void ConnectServoModesAndIO()
        {
            var robot = new RobotManager();
            Assert.False(robot.ConnectRobot("not an ip"));
            robot = Connected();
            Assert.Equal("127.0.0.1", robot.Robot.IPAddress);

            // A fresh connection starts with the servo off.
            Assert.Equal(ServoState.ServoOff, robot.GetServoOn());
            Assert.True(robot.SetServoOn(true));
            Assert.Equal(ServoState.ServoOn, robot.GetServoOn());

            // Mode code 1 selects Auto and code 2 selects Remote.
            robot.RobotRunModeChange(1);
            Assert.Equal(RobotRunMode.Auto, robot.GetRobotRunMode());
            robot.RobotRunModeChange(2);
            Assert.Equal(RobotRunMode.Remote, robot.GetRobotRunMode());
            robot.RobotRuningchange(MotionMode.sustain);
            Assert.Equal(MotionMode.sustain, robot.GetRobotRunning());
            // The name passed in has one more character than the name GetSystemCoordSwitch reports
            // for the same frame.
            robot.SystemCoordSwitch("工具坐标系");
            Assert.Equal("工具坐标", robot.GetSystemCoordSwitch());

            Assert.True(robot.SetIOValue(2, "DO", new List<double> { 1, 0, 1 }));
            // Writing 1,0,1 from output 2 sets outputs 2 to 4. The first five outputs then read
            // 1,1,0,1,0, with output 1 already at 1.
            Assert.Equal(new List<double> { 1, 1, 0, 1, 0 }, robot.DOCheck(5));
            // After 5 is written to input 1, the first two inputs read 1 and 0.
            Assert.True(robot.SetIOValue(1, "DI", new List<double> { 5 }));
            Assert.Equal(new List<double> { 1, 0 }, robot.DICheck(2));
            // The offset for channel 3 appears at index 2 of SimAICheck(3): channels count from
            // one, list positions from zero.
            Assert.True(robot.SetMetalOffset(3, new List<double> { 2.5 }));
            Assert.Equal(2.5, robot.SimAICheck(3)[2]);
        }

        [Fact]
        public void LoadRunAndStopAProgram()
        {
            var robot = Connected();
            // Programs are listed as folder/name.
            robot.obj.Programs.Add("AMainNew/Bend1");
            // Loading Other fails because only Bend1 exists. Bend1 loads even with "Ignored" as
            // the second argument, so that argument does not have to match the folder. Both
            // results are fixed message strings compared as they stand.
            Assert.Equal("加载程序失败，请检查程序名称是否正确", robot.LoadControllerProgram("Other", "AMainNew"));
            Assert.Equal("加载程序成功", robot.LoadControllerProgram("Bend1", "Ignored"));
            Assert.Equal("Bend1", robot.GetCurProgramName());

            robot.SetServoOn(true);
            robot.ProgRun();
            Assert.Equal(RobotStatus.Running, robot.GetProgramState());
            Assert.Equal("running", robot.CurProgramRunStatus());
            robot.ProgStop();
            Assert.Equal(RobotStatus.Stopped, robot.GetProgramState());
        }

        [Fact]
        public void PickFlagsAndCountersGoThroughVariables()
        {
            var robot = Connected();
            // Pick and Picked are reset to 0 and the pick area to 2. GetRobReturnData gives each
            // variable as a type tag, "$$" and comma-ended values, for example "INT$$2,0,".
            robot.ResetPickNum("Picked", "Pick", "PickArea", "2", "AFirstPick", "BFirstPick", "CFirstPick", "DFirstPick");
            Assert.Equal(new List<string> { "INT$$0,0,", "INT$$0,0,", "INT$$2,0," }, robot.GetRobReturnData("Pick", "Picked", "PickArea"));

            // the robot program counts a pick and raises its flags
            robot.obj.E_SetVarValue(E_VarType_CLI.intType, "Pick", "3", E_ScopeType_CLI.local);
            robot.obj.E_SetVarValue(E_VarType_CLI.OtherType, "WorkPieceRead", "true", E_ScopeType_CLI.local);
            // With Pick set to 3, GetRemainingBlankNumber returns 3 then 0, and the process time
            // variable, never set, reads 0.
            Assert.Equal(new List<int> { 3, 0 }, robot.GetRemainingBlankNumber());
            Assert.Equal(0d, robot.WorkPieceProcessTime("WorkPieceProcessTime"));
            Assert.Equal("BOOL$$true,false,", robot.ReadPickFlag("WorkPieceRead"));
            // SetReadPickFlag puts the flag's first value back to false.
            robot.SetReadPickFlag("WorkPieceRead");
            Assert.Equal("BOOL$$false,false,", robot.ReadPickFlag("WorkPieceRead"));
            // A string whose values are not integers gives -1.
            Assert.Equal(-1, robot.ExtractIntFromString("BOOL$$true,false,"));
        }

        [Fact]
        public void AlarmsAreReadMappedAndCleared()
        {
            var robot = Connected();
            // ErrorId is 0 while no error is pending.
            Assert.Equal(0, robot.ErrorId());
            // A null program name fails the load and leaves code 70054. The mapper gives that code
            // a message and level 2.
            Assert.Equal("加载程序失败，请检查程序名称是否正确", robot.LoadControllerProgram(null, null));
            Assert.Equal(70054, robot.ErrorId());
            Assert.Equal("程序名称为空", RobotAlarmMapper.Instance.GetMessage(robot.ErrorId()));
            Assert.Equal(2, RobotAlarmMapper.Instance.GetLevel(robot.ErrorId()));
            // CheckClearError is false while the error stands and true after ClearError.
            Assert.False(robot.CheckClearError());
            robot.ClearError();
            Assert.True(robot.CheckClearError());

            // an unknown code stops the cell (level 3) and has no text
            Assert.Equal(3, RobotAlarmMapper.Instance.GetLevel(12345));
            Assert.Null(RobotAlarmMapper.Instance.GetMessage(12345));
        }

        [Fact]
        public void HomeMoveAndSafeArea()
        {
            var robot = Connected();
            var home = new List<double> { 10, 20, 30, 0, 90, 0 };
            // The arm is not at the target before the move. MovHomePont returns a positive value,
            // and IsHomePoint then matches.
            Assert.False(robot.IsHomePoint(home));
            Assert.True(robot.MovHomePont(home) > 0);
            Assert.True(robot.IsHomePoint(home));
            // world jog: pressing moves x 5 mm into the area, releasing stops it there
            robot.SystemCoordSwitch("世界坐标系");
            Assert.True(robot.MoveBendPoint(2, 1, "+", 5, true));
            Assert.True(robot.MoveBendPoint(2, 1, "+", 5, false));
            // The two lists differ only in their first value, and only the one starting at 0
            // counts the current position as safe.
            Assert.True(robot.IsSafeArea(new List<double> { 0, 500, -200, 200, -100, 800 }));
            Assert.False(robot.IsSafeArea(new List<double> { 5, 500, -200, 200, -100, 800 }));
        }
    }
}
