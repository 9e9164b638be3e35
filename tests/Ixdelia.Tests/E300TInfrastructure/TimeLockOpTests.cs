/*
 * Checks that TimeLockOp.Add appends rows to a sheet written earlier by Save, and that Import
 * returns the saved rows first and then the added ones, in order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixdelia.E300T.Infrastructure.ExcelHelper;
using Xunit;

namespace Ixdelia.Tests.E300TInfrastructure
{
    public class TimeLockOpTests
    {
        /// <summary>
        /// Every field is derived from the id, so each row can be told apart after reading.
        /// </summary>
        static TimeLockEntity Lock(string id) => new() { DeviceID = id, TimeLockEnter = "e" + id, TimeLockPassword = "p" + id, ValidDays = "30" };

        [Fact]
        public void RowsAddedToASavedSheetImportAfterTheSavedOnes()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");
            new TimeLockOp(path).Save(new List<TimeLockEntity> { Lock("A1") });
            new TimeLockOp(path).Add(new List<TimeLockEntity> { Lock("B2"), Lock("C3") });

            var read = new TimeLockOp(path).Import();
            Assert.Equal(new[] { "A1", "B2", "C3" }, read.Select(l => l.DeviceID));
            Assert.Equal("pB2", read[1].TimeLockPassword);
            File.Delete(path);
        }
    }
}
