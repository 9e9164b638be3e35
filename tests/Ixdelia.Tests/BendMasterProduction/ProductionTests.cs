/*
 * Tests the production dialogs against a container set up like the app's, with the press brake
 * endpoint served on loopback. The E300T machine is connected to that endpoint, loads P100 and
 * replaces the container's unconnected machine. Each test follows the same path: resolve a dialog
 * view model, open it with parameters, catch its result through RequestClose, then execute
 * ConfirmCommand. The constructor's order matters: the program must be on the controller before
 * LoadProgram. Dispose stops the controller before the container removes its temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixdelia.BendMaster.Infrastructure.FileManager;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Module.Production.ViewModels;
using Ixdelia.Tests.BendMasterInfrastructure;
using Ixdelia.Tests.BendMasterScreens;
using OpcUa;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Xunit;

namespace Ixdelia.Tests.BendMasterProduction
{
    using Ixdelia.BendMaster.Infrastructure.ExternalServices;

    /// <summary>
    /// The production dialogs as the App wires them: robot on the SDK stand-in, press brake on a loopback
    /// OPC UA endpoint holding program P100, product store in a temp folder. The production screen itself
    /// is not built here: its pick loop and state handlers call WPF's Application, absent on Linux.
    /// </summary>
    public sealed class ProductionTests : IDisposable
    {
        readonly ScreensContainer _app = new ScreensContainer();
        /// <summary>
        /// The fresh Guid path gives each test instance its own endpoint, since xUnit builds the
        /// class once per test.
        /// </summary>
        readonly PressBrakeController _controller = PressBrakeController.Serve($"opc.tcp://127.0.0.1:51210/UA/{Guid.NewGuid():N}");
        readonly E300T _machine = new E300T();
        readonly IFileManager<Product> _products;

        public ProductionTests()
        {
            // Must come before LoadProgram at the next lines, which asserts that P100 is found on
            // the controller.
            _controller.AddProgram("P100", TcpServerTests.ProgramJson);
            // Blocking on Result makes a failed connection fail the constructor before any dialog
            // is built.
            Assert.True(_machine.ConnectAndInitialize(_controller.Url).Result);
            Assert.True(_machine.LoadProgram("P100"));
            // Registered after the program is loaded, so the dialogs resolve a machine that
            // already holds P100.
            _app.Container.RegisterInstance<IBendingMachine>(_machine);
            // The store lives in the container's temp folder, so the container's Dispose deletes
            // it.
            _products = FileManagerBase<Product>.CreateMemoryFileManager(Path.Combine(_app.Folder, "Products"));
            _products.Suffix = "pdt";
            _app.Container.RegisterInstance(_products);
        }

        public void Dispose()
        {
            _controller.Stop();
            _app.Dispose();
        }

        [Fact]
        public void MaterialPickingSendsZoneCountsToTheRobotAndReturnsThePlateSetting()
        {
            var dialog = _app.Resolve<MaterialPickingViewModel>();
            // Each zone is a separate MaterialPickingData instance, so edits to one zone never
            // reach another.
            var zones = Enumerable.Range(0, 4).Select(i => new MaterialPickingData()).ToList();
            dialog.OnDialogOpened(new DialogParameters { { "PlateSetting", zones }, { "PlateThickness", 2.0 } });
            dialog.ZoneA.ZHeight = 0;
            dialog.ZoneB.ZHeight = 100;
            dialog.ZoneB.XOffset = 12.5;
            // The expected counts fit ZHeight divided by (thickness + HInterval), rounded down.
            // Zone B gives 100/(2+0)=50, zone C gives 10/(2+1)=3.33, so 3, and zone A's zero
            // height gives 0.
            dialog.ZoneC.ZHeight = 10;
            dialog.ZoneC.HInterval = 1;
            // Stays null unless the dialog raises RequestClose, which shows whether ConfirmCommand
            // closed it.
            IDialogResult result = null;
            dialog.RequestClose += r => result = r;
            dialog.ConfirmCommand.Execute(null);

            Assert.Equal(ButtonResult.OK, result.Result);
            var setting = result.Parameters.GetValue<List<MaterialPickingData>>("PlateSetting");
            Assert.Equal(new[] { 0, 50, 3, 0 }, setting.Select(z => z.RestPlateCount));
            Assert.Equal(new[] { 0, 50, 3, 0 }, setting.Select(z => z.PlateCount));
            // counts from channel 1, gaps from channel 9, the first zone with plates (B) gives the offset
            var channels = _app.Robot.SimAICheck(12);
            Assert.Equal(new[] { 0.0, 50, 3, 0 }, channels.Take(4));
            // Only zone C has a gap, so channels 9–12 read 0, 0, 1, 0.
            Assert.Equal(new[] { 0.0, 0, 1, 0 }, channels.Skip(8).Take(4));
            Assert.Equal("INT$$2,0,", _app.Robot.GetRobReturnData("Pick", "Picked", "Pick_Area_Flag")[2]);
        }

        [Fact]
        public void AddProductTakesThePressBrakeProgram()
        {
            var dialog = _app.Resolve<AddProductViewModel>();
            dialog.OnDialogOpened(new DialogParameters());
            IDialogResult result = null;
            dialog.RequestClose += r => result = r;

            // A name the controller does not hold must not close the dialog. The dialog opens a
            // message box instead.
            dialog.ProgramName = "Unknown";
            dialog.ConfirmCommand.Execute(null);
            Assert.Null(result);
            Assert.Equal("SelfMessageBox", _app.Dialogs.Opened.Last().Name);

            dialog.ProgramName = "P100";
            dialog.ConfirmCommand.Execute(null);
            var product = result.Parameters.GetValue<Product>("NewProduct");
            Assert.True(result.Parameters.GetValue<bool>("ProductAdded"));
            Assert.Equal("P100", product.BendProgramName);
            // Both the program name and the step count come from the P100 JSON added to the
            // controller.
            Assert.Equal(2, product.Steps.Count);
        }
    }
}
