/*
 * Tests the data the E300T start reads. ShippedParameters finds the shipped Parameter.pa by
 * walking up from the test binaries and copies it to a fresh temp folder, so the shipped file is
 * never changed. The first test gathers the keys the start and the controller link read: a fixed
 * list, plus indexes 1–99 of each [Parameter] property command on four models. Each of those keys
 * must exist, with checked values and bounds. The second builds a material from cloned parameter
 * templates, saves it through a memory file manager, and reads it back through a separate
 * encrypted manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Ixdelia.E300T.Infrastructure.Attributes;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Extensions;
using Ixdelia.E300T.Infrastructure.FileManager;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.Infrastructure.Models;
using Xunit;

namespace Ixdelia.Tests.E300TApp
{
    /// <summary>
    /// The data the E300T start reads, built as App.RegisterFileManager builds it (App itself is a WPF Application).
    /// </summary>
    public class StartDataTests
    {
        /// <summary>
        /// Each call makes a new Guid-named folder.
        /// </summary>
        static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>A copy of the Parameter.pa shipped next to E300T.exe, loaded as the start loads it.</summary>
        static ParameterManager ShippedParameters()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "E300T", "Parameter.pa"))) dir = dir.Parent;
            var copy = Path.Combine(NewFolder(), "Parameter.pa");
            File.Copy(Path.Combine(dir.FullName, "E300T", "Parameter.pa"), copy);
            var manager = ParameterManager.CreateJsonAESParameterManager(copy);
            // Import must run before GetByKey can find the entries.
            manager.Import();
            return manager;
        }

        [Fact]
        public void ShippedParameterFileHoldsEveryKeyTheStartAndTheControllerLinkRead()
        {
            var manager = ShippedParameters();
            var keys = new List<ParameterCommand> { ParameterCommand.MatStrth, ParameterCommand.EModule, ParameterCommand.StrainHardening,
                ParameterCommand.HeartBeat_Controller, ParameterCommand.R_XZeroValue, ParameterCommand.XDataPointNum, ParameterCommand.RDataPointNum,
                ParameterCommand.CDataPointNum, ParameterCommand.ZDataPointNum, ParameterCommand.sDieHeight, ParameterCommand.sSafetyArea, ParameterCommand.DieWidth,
                ParameterCommand.PunchHeight, ParameterCommand.PunchHemWidth, ParameterCommand.EB_DestPosY1, ParameterCommand.EB_DestPosY2 };
            foreach (var model in new[] { typeof(Product), typeof(Step), typeof(EsayBending), typeof(Material) })
                foreach (var att in model.GetProperties().Select(p => p.GetCustomAttribute<ParameterAttribute>()).Where(a => a != null))
                    keys.AddRange(Enumerable.Range(1, 99).Select(i => att.Command.GetTargetIndexCommand(i)));

            Assert.DoesNotContain(keys.Distinct(), k => manager.GetByKey(k) == null);
            Assert.Equal(400d, manager.GetByKey(ParameterCommand.MatStrth).Value);
            var y = manager.GetByKey(ParameterCommand.DestPosY2_98);
            // The bound of indexed target 98 matches the Y-axis limit parameters.
            Assert.Equal(manager.GetByKey(ParameterCommand.Y_sAxisYParZ_AxisMax).Value, y.Max);
            Assert.Equal("mm", y.DefaultUnit);
            Assert.Equal(manager.GetByKey(ParameterCommand.Y_sAxisYParZ_AxisMin).Value, y.Min);
        }

        [Fact]
        public void InitMaterialValuesLandInTheMaterialStoreAndLeaveTheTemplatesAlone()
        {
            var parameters = ShippedParameters();
            var folder = NewFolder();
            IFileManager<Material> materials = FileManagerBase<Material>.CreateMemoryFileManager(folder);
            materials.Suffix = "mate";
            // As App.InitMaterial makes "Zinc": cloned templates, values set, then saved.
            var zinc = new Material
            {
                Name = "Zinc",
                Strength = (Parameter)parameters.GetByKey(ParameterCommand.MatStrth).Clone(),
                EMoudle = (Parameter)parameters.GetByKey(ParameterCommand.EModule).Clone(),
                StrainHardening = (Parameter)parameters.GetByKey(ParameterCommand.StrainHardening).Clone()
            };
            // Values are set on the clones only; the final assert shows the template keeps 400.
            zinc.Strength.Value = 200;
            zinc.EMoudle.Value = 94000;
            zinc.StrainHardening.Value = 0.2;
            materials.Save(zinc);

            // Waits on the saved Zinc.mate path before a second manager reads the folder.
            Ixdelia.Tests.E300TTimeLock.TimeLockManagerTests.WaitForBackup(Path.Combine(folder, "Zinc.mate"));
            // A JSON/AES manager reads the disk directly, independent of the memory manager's
            // cache.
            var stored = FileManagerBase<Material>.CreateJsonAesManager(folder);
            stored.Suffix = "mate";
            var read = stored.Import().Single();
            Assert.Equal(200L, read.Strength.Value);
            Assert.Equal(94000L, read.EMoudle.Value);
            Assert.Equal(0.2, read.StrainHardening.Value);
            // The clone keeps the template's key.
            Assert.Equal(ParameterCommand.MatStrth.ToString(), read.Strength.ParameterKey);
            Assert.Equal(400d, parameters.GetByKey(ParameterCommand.MatStrth).Value);
        }
    }
}
