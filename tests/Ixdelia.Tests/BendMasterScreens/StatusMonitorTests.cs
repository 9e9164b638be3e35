/*
 * Tests the status monitor view model, whose digital point lists are saved to files in a Monitor
 * folder beside the test binaries. EmptyMonitor deletes the three digital list files before
 * resolving the view model, so it starts with no saved points. Saved reads a list back from disk
 * to check what was written. The first test adds a point by event, edits it through an answered
 * dialog so it moves from input to output, then deletes it. The second polls robot IO between
 * OnNavigatedTo and OnNavigatedFrom, then drives the output commands and reads the robot's
 * channels back.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Events;
using Ixdelia.BendMaster.Infrastructure.FileManager;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Module.StatusMonitor.ViewModels;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Xunit;

namespace Ixdelia.Tests.BendMasterScreens
{
    /// <summary>The monitor's point lists live in Monitor\*.io beside the program; these tests use only the digital ones.</summary>
    public class StatusMonitorTests
    {
        /// <summary>
        /// The concatenation relies on BaseDirectory ending in a directory separator.
        /// </summary>
        static readonly string MonitorFolder = AppDomain.CurrentDomain.BaseDirectory + "Monitor";

        static StatusMonitorViewModel EmptyMonitor(ScreensContainer screens)
        {
            // File.Delete ignores a missing file but throws on a missing directory, so the folder
            // is created first.
            Directory.CreateDirectory(MonitorFolder);
            foreach (var list in new[] { "PhysicsInputDigitals", "PhysicsOutputDigitals", "VirtualOutputDigitals" })
                File.Delete(Path.Combine(MonitorFolder, list + ".io"));
            // Resolved after the deletes, so loading the lists finds no saved files.
            return screens.Resolve<StatusMonitorViewModel>();
        }

        /// <summary>
        /// Reads the file itself, not the view model's collections, so asserts check what was
        /// persisted.
        /// </summary>
        static ObservableCollection<Digital> Saved(string list)
            => new JsonIOStream<ObservableCollection<Digital>>().Import(new FileInfo(Path.Combine(MonitorFolder, list + ".io")));

        [Fact]
        public void PointsAreAddedEditedAndDeletedInTheirFiles()
        {
            using var screens = new ScreensContainer();
            var monitor = EmptyMonitor(screens);
            // With index 0, the published input point goes to PhysicsInputDigitals.
            monitor.CurrentMonitorIndex = 0;
            screens.Resolve<IEventAggregator>().GetEvent<AddIOParameterEvent>()
                .Publish(new Digital { Name = "door", Index = 3, IOType = IO.Input });
            Assert.Equal("door", Assert.Single(Saved("PhysicsInputDigitals")).Name);

            monitor.PhysicsInputDigitalSelected = monitor.PhysicsInputDigitals[0];
            // Set before the edit command, because the answering dialog service calls back inside
            // it. IsInput false moves the point to the output list.
            screens.Dialogs.Answer = () => new DialogResult(ButtonResult.OK,
                new DialogParameters { { "Describe", "lamp" }, { "Index", 4 }, { "IsInput", false } });
            monitor.EditPhysicsInputDigitalParmCommand.Execute(null);
            // The edit dialog was opened with the point's current name.
            Assert.Equal("door", screens.Dialogs.Opened.Last().Parameters.GetValue<string>("Describe"));
            Assert.Empty(Saved("PhysicsInputDigitals"));
            var moved = Assert.Single(Saved("PhysicsOutputDigitals"));
            Assert.Equal(("lamp", 4, IO.Output), (moved.Name, moved.Index, moved.IOType));

            monitor.PhysicsOutputDigitalSelected = monitor.PhysicsOutputDigitals[0];
            monitor.DeletePhysicsOutputDigitalParmCommand.Execute(null);
            Assert.Empty(Saved("PhysicsOutputDigitals"));
        }

        [Fact]
        public void PollShowsRobotIoAndOutputsAreWrittenToTheRobot()
        {
            using var screens = new ScreensContainer();
            var robot = screens.Robot;
            var monitor = EmptyMonitor(screens);
            // Added straight to the collections, so the poll has points to refresh without
            // touching the files.
            monitor.PhysicsInputDigitals.Add(new Digital { Name = "door", Index = 3, IOType = IO.Input });
            monitor.VirtualInputAnalogs.Add(new Analog { Name = "level", Index = 2, IOType = IO.Input });
            // Robot values are set before polling starts: DI 3 on, simulated AI 2 at 2.5.
            robot.SetIOValue(3, "DI", new() { 1 });
            robot.SetIOValue(2, "SimAI", new() { 2.5 });
            monitor.OnNavigatedTo(new NavigationContext(null));
            // The finally stops the poll even when the assert fails, so no background polling
            // outlives the test.
            try
            {
                Assert.True(ScreensContainer.Eventually(() => monitor.PhysicsInputDigitals[0].Value && monitor.VirtualInputAnalogs[0].Value == 2.5));
            }
            finally
            {
                monitor.OnNavigatedFrom(new NavigationContext(null));
            }

            monitor.PhysicsOutputDigitalSelected = new Digital { Name = "lamp", Index = 4, IOType = IO.Output };
            // The click opens an action dialog instead of writing. The test plays that dialog by
            // resolving its view model with the recorded parameters.
            monitor.ClickPhysicsOutputDigitalParmCommand.Execute();
            var (name, parameters) = screens.Dialogs.Opened.Last();
            Assert.Equal("DigitalOutputActionView", name);
            var action = screens.Resolve<DigitalOutputActionViewModel>();
            action.OnDialogOpened(parameters);
            action.DigitalSetCommand.Execute();
            // Each check returns channels 1 up to the given count, so element 3 is output 4.
            Assert.Equal(1, robot.DOCheck(4)[3]);
            action.DigitalResetCommand.Execute();
            Assert.Equal(0, robot.DOCheck(4)[3]);

            // A point whose Value is false is written as 1.
            monitor.VirtualOutputDigitalSelected = new Digital { Index = 5, Value = false };
            monitor.ClickVirtualOutputDigitalParmCommand.Execute();
            Assert.Equal(1, robot.SimDOCheck(5)[4]);

            monitor.VirtualOutputAnalogSelected = new Analog { Index = 2 };
            // The command parameter is the value written, here 3.5 to simulated AO 2.
            monitor.VirtualOutputValueChangedCommand.Execute(3.5);
            Assert.Equal(3.5, robot.SImAOCheck(2)[1]);
        }
    }
}
