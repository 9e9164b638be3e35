/*
 * Exercises the file managers that keep app settings, products and tool moulds, with each test
 * class instance in its own temp folder that Dispose removes. A saved file may appear on disk
 * after Save returns, so WaitForFile polls for it before it is read. Products are saved, imported
 * and deleted through the JSON AES manager. A damaged product still imports, while a damaged
 * parameter file is left as written. Punches and dies are stored with "pun." and "die." file name
 * prefixes and read back by fresh managers.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Ixdelia.BendMaster.Infrastructure.FileManager;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.Enums;
using Xunit;

namespace Ixdelia.Tests.BendMasterInfrastructure
{
    /// <summary>The stores as App.RegisterFileManager makes them, each in a temp folder.</summary>
    public class FileStoreTests : IDisposable
    {
        /// <summary>
        /// The GUID in the folder name keeps each instance's files apart from any other run.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "bmi-files-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The recursive delete removes every store's subfolder along with the root. The
            // existence check covers tests that never created the folder.
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Polls every 20 ms for up to 5 seconds, then waits 100 ms more so a file that has just
        /// appeared has time to be completed. The final assert reports the path if the file never
        /// shows up.
        /// </summary>
        static void WaitForFile(string path)
        {
            var watch = Stopwatch.StartNew();
            while (!File.Exists(path) && watch.ElapsedMilliseconds < 5000) Thread.Sleep(20);
            Thread.Sleep(100);
            Assert.True(File.Exists(path), path);
        }

        [Fact]
        public void TheAppAndProductsAreKeptAesEncrypted()
        {
            // This manager writes TheAppManager.txt in the folder, and the JSON AES manager over
            // the same folder reads it back, so both use one file and one format.
            var theAppManager = FileManagerBase<TheApp>.CreateMemoryFileManager(Path.Combine(_dir, "TheApp"));
            theAppManager.Save(new TheApp { RobotIP = "127.0.0.1", CurrentProductName = "Product01" });
            var theAppFile = Path.Combine(_dir, "TheApp", "TheAppManager.txt");
            WaitForFile(theAppFile);
            // The product name must not appear as plain text, which shows the file does not hold
            // readable JSON.
            Assert.DoesNotContain("Product01", File.ReadAllText(theAppFile));
            Assert.Equal("127.0.0.1", FileManagerBase<TheApp>.CreateJsonAesManager(Path.Combine(_dir, "TheApp")).Import()[0].RobotIP);

            var products = FileManagerBase<Product>.CreateJsonAesManager(Path.Combine(_dir, "Products"));
            // Suffix sets the extension, so this product is stored as P7.pdt. It is set before
            // Save.
            products.Suffix = "pdt";
            var product = new Product { ProgramName = "P7", Steps = new ObservableCollection<Step> { new Step { Index = 1 } } };
            products.Save(product);
            var read = products.Import();
            Assert.Equal("P7", Assert.Single(read).ProgramName);
            Assert.Single(read[0].Steps);
            // Delete returns true for the removed product, and the next Import then finds nothing.
            Assert.True(products.Delete(product));
            Assert.Empty(products.Import());
        }

        [Fact]
        public void ADamagedFileIsRestoredFromItsBackupOrKept()
        {
            var products = FileManagerBase<Product>.CreateJsonAesManager(Path.Combine(_dir, "Products"));
            products.Suffix = "pdt";
            products.Save(new Product { ProgramName = "P7" });
            products.Save(new Product { ProgramName = "P8" });
            // Import runs once on the good files before P8.pdt is overwritten. The later Import
            // still returns both names.
            products.Import();
            File.WriteAllText(Path.Combine(_dir, "Products", "P8.pdt"), "damaged");
            // The names are sorted so the check does not depend on the order Import returns them
            // in.
            Assert.Equal(new[] { "P7", "P8" }, products.Import().ConvertAll(p => p.ProgramName).OrderBy(n => n));

            var parameterFile = Path.Combine(_dir, "Parameter.pa");
            File.WriteAllText(parameterFile, "damaged");
            ParameterManager.CreateJsonAESParameterManager(parameterFile).Import();
            // Importing the damaged parameter file leaves its content exactly as written.
            Assert.Equal("damaged", File.ReadAllText(parameterFile));
        }

        [Fact]
        public void MouldsAreWrittenAsToolFilesAndReadBack()
        {
            var ups = FileManagerBase<UpMoudle>.CreateUpMoudleXmlManager(Path.Combine(_dir, "UpMoudles"));
            ups.Suffix = "dld";
            // The punch has one left segment of length 100 and count 2, which is compared after
            // the read-back as a double, an enum and an int.
            var punch = new UpMoudle { UpMoudleName = "P88", MoudleSegments = new ObservableCollection<MoudleSegment> { new MoudleSegment(100, SegmentType.LEFT_SEGMENT, 2) } };
            ups.Save(punch);
            // The punch file name is "pun." plus the mould name plus the suffix.
            WaitForFile(Path.Combine(_dir, "UpMoudles", "pun.P88.dld"));

            // A fresh manager over the folder ensures the data comes from disk, not from the first
            // manager.
            var read = Assert.Single(FileManagerBase<UpMoudle>.CreateUpMoudleXmlManager(Path.Combine(_dir, "UpMoudles")).Import());
            Assert.Equal("P88", read.UpMoudleName);
            var segment = Assert.Single(read.MoudleSegments);
            Assert.Equal((100.0, SegmentType.LEFT_SEGMENT, 2), (segment.Length, segment.Type, segment.Count));

            var downs = FileManagerBase<DownMoudle>.CreateDownMoudleJsonAesManager(Path.Combine(_dir, "DownMoudles"));
            downs.Suffix = "dld";
            downs.Save(new DownMoudle { DownMoudleName = "D12" });
            WaitForFile(Path.Combine(_dir, "DownMoudles", "die.D12.dld"));
            Assert.Equal("D12", Assert.Single(FileManagerBase<DownMoudle>.CreateDownMoudleJsonAesManager(Path.Combine(_dir, "DownMoudles")).Import()).DownMoudleName);
        }
    }
}
