/*
 * Checks the encrypted parameter file that E300TApp seeds: import, lookup by enum or string key,
 * saving a changed value and reading it back through a new manager, and falling back to the .bak
 * when the file is damaged.
 */
using System.IO;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Models;
using Xunit;

namespace Ixdelia.Tests.E300TInfrastructure
{
    [Collection("ContainerLocator")]
    public class ParameterManagerTests
    {
        [Fact]
        public void ImportGetByKeyAndSaveOverTheAesFile()
        {
            using var app = new E300TApp();
            var path = Path.Combine(app.Dir, "Parameter.pa");
            // The key name does not appear in plain text in the file.
            Assert.DoesNotContain("PunchHeight", File.ReadAllText(path));

            var manager = ParameterManager.CreateJsonAESParameterManager(path);
            manager.Import();
            var height = manager.GetByKey(ParameterCommand.PunchHeight);
            Assert.Equal(100d, height.Value);
            Assert.Equal(typeof(double), height.ParameterType);
            // The string key is trimmed before lookup, and the same instance comes back.
            Assert.Same(height, manager.GetByKey(" PunchHeight "));
            height.Value = 120d;
            manager.Save();
            // A key that is not in the file gives null rather than an exception.
            Assert.Null(manager.GetByKey(ParameterCommand.XDataPointNum));

            var reopened = ParameterManager.CreateJsonAESParameterManager(path);
            reopened.Import();
            Assert.Equal(120d, reopened.GetByKey(ParameterCommand.PunchHeight).Value);
        }

        [Fact]
        public void DamagedParameterFileFallsBackToItsBackup()
        {
            using var app = new E300TApp();
            var path = Path.Combine(app.Dir, "Parameter.pa");
            var original = File.ReadAllBytes(path);
            File.WriteAllText(path, "damaged");
            ParameterManager.CreateJsonAESParameterManager(path).Import();
            // with no backup yet, the damaged file is kept
            Assert.Equal("damaged", File.ReadAllText(path));

            // Restoring the good bytes and importing them once gives the later import a good copy
            // to fall back on.
            File.WriteAllBytes(path, original);
            ParameterManager.CreateJsonAESParameterManager(path).Import();
            File.WriteAllText(path, "damaged");

            var manager = ParameterManager.CreateJsonAESParameterManager(path);
            manager.Import();
            // 60 is the seeded sDieHeight, so the damaged file was read through its backup.
            Assert.Equal(60d, manager.GetByKey(ParameterCommand.sDieHeight).Value);
        }
    }
}
