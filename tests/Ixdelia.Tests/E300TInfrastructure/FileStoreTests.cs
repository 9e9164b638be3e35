/*
 * Exercises the file stores over their whole life: saving products and settings, reading them back
 * through a fresh store, searching, deleting, and recovering a damaged file from its .bak. Memory
 * stores save on a background thread, so each test waits with E300TApp.WaitSaved before reading
 * files or reopening. The folder store from CreateJsonAesManager is also checked for what Delete
 * returns.
 */
using System.IO;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.FileManager;
using Ixdelia.E300T.Infrastructure.Models;
using Xunit;

namespace Ixdelia.Tests.E300TInfrastructure
{
    [Collection("ContainerLocator")]
    public class FileStoreTests
    {
        /// <summary>
        /// Each call makes a new store over the same Products folder, which is how these tests
        /// reopen the saved data.
        /// </summary>
        static MemoryFileManager<Product> Products(E300TApp app)
        {
            var store = FileManagerBase<Product>.CreateMemoryFileManager(Path.Combine(app.Dir, "Products"));
            store.Suffix = "pdt";
            return store;
        }

        static Product Product(E300TApp app, string name, double thickness)
        {
            // The clone, not the manager's own Thickness entry, receives the product's thickness.
            var t = (Parameter)app.Parameters.GetByKey(ParameterCommand.Thickness).Clone();
            t.Value = thickness;
            return new Product { ProgramName = name, Thickness = t };
        }

        [Fact]
        public void ProductsAndSettingsAreSavedImportedSearchedAndDeleted()
        {
            using var app = new E300TApp(LengthUnit.inch);
            var store = Products(app);
            var file = Path.Combine(app.Dir, "Products", "P01.pdt");
            // The program names become the file names, P01.pdt and P02.pdt.
            store.Save(Product(app, "P01", 2.5));
            store.Save(Product(app, "P02", 3));
            E300TApp.WaitSaved(store, file);
            E300TApp.WaitSaved(app.TheApps, Path.Combine(app.Dir, "TheApp", "TheAppManager.cfg"));
            // The program name does not appear in plain text in the saved file.
            Assert.DoesNotContain("P01", File.ReadAllText(file));

            var reopened = Products(app);
            // A fresh store finds both products on disk.
            Assert.Equal(2, reopened.Import().Count);
            var found = reopened.Search(p => p.Name == "P01");
            // The inch setting does not change the stored thickness: 2.5 comes back as saved.
            Assert.Equal(2.5, System.Convert.ToDouble(Assert.Single(found).Thickness.Value));
            var settings = FileManagerBase<TheApp>.CreateMemoryFileManager(Path.Combine(app.Dir, "TheApp"));
            settings.Suffix = "cfg";
            Assert.Equal(LengthUnit.inch, Assert.Single(settings.Import()).CurrentLengthUnit);

            // Delete removes the item from memory at once; the file goes only when the background
            // thread runs, hence the wait with exists false.
            reopened.Delete(found[0]);
            Assert.Empty(reopened.Search(p => p.Name == "P01"));
            E300TApp.WaitSaved(reopened, file, false);
            Assert.Equal("P02", Assert.Single(Products(app).Import()).Name);
            store.Dispose(); reopened.Dispose(); settings.Dispose();
        }

        [Fact]
        public void DamagedFileIsRestoredFromItsBackup()
        {
            using var app = new E300TApp();
            var store = Products(app);
            var file = Path.Combine(app.Dir, "Products", "P01.pdt");
            store.Save(Product(app, "P01", 4));
            E300TApp.WaitSaved(store, file);
            store.Dispose();
            // Only the main file is overwritten, so its .bak stays intact for Import to fall back
            // on.
            File.WriteAllText(file, "damaged");

            var reopened = Products(app);
            Assert.Equal(4d, System.Convert.ToDouble(Assert.Single(reopened.Import()).Thickness.Value));
            // A second fresh store still reads 4 after the first import.
            Assert.Equal(4d, System.Convert.ToDouble(Assert.Single(Products(app).Import()).Thickness.Value));
            reopened.Dispose();
        }

        [Fact]
        public void DeletingFromTheFolderStoreReportsIt()
        {
            using var app = new E300TApp();
            var store = FileManagerBase<Product>.CreateJsonAesManager(Path.Combine(app.Dir, "Folder"));
            var product = Product(app, "P09", 1);
            store.Save(product);
            // Delete returns true for a stored item and false once it is already gone.
            Assert.True(store.Delete(product));
            Assert.False(store.Delete(product));
            Assert.Empty(store.Import());
        }
    }
}
