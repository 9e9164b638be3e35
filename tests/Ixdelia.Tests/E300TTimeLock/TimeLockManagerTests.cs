/*
 * Tests the time-lock password store: the default lock and how it is saved and reloaded, renaming
 * passwords, changing their day limits, selecting them, and how switching the lock on or off
 * changes which password is current. The helpers build a memory store in a fresh temp folder the
 * way the program fills it, wait for its background save by polling for the .bak, and then read
 * the same folder through a JSON AES store. The export test registers a store in a new container
 * and sets it as ContainerLocator, so it runs in its own serial collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Ixdelia.E300T.Infrastructure.ExcelHelper;
using Ixdelia.E300T.Infrastructure.FileManager;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.TimeLockTool;
using Prism.Ioc;
using Prism.Unity;
using Xunit;

namespace Ixdelia.Tests.E300TTimeLock
{
    /// <summary>A Fact that runs only on Windows: the MAC address comes from ipconfig.</summary>
    public sealed class WindowsFactAttribute : FactAttribute
    {
        public WindowsFactAttribute()
        {
            // Setting Skip makes xUnit report the test as skipped on other systems instead of
            // running it.
            if (!OperatingSystem.IsWindows()) Skip = "ipconfig (MAC address) exists only on Windows";
        }
    }

    public class TimeLockManagerTests
    {
        /// <summary>
        /// A GUID name per call keeps the folders of separate tests apart.
        /// </summary>
        internal static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>The time-lock store as App.RegisterFileManager makes it and App.InitTimeLock fills it.</summary>
        internal static IFileManager<TimeLockManager> StoreWithDefault(string folder)
        {
            IFileManager<TimeLockManager> store = FileManagerBase<TimeLockManager>.CreateMemoryFileManager(folder);
            store.Suffix = "tl";
            // The default lock is saved only when the folder holds none, so a folder that already
            // has a lock keeps it.
            if (store.Import().Count == 0) store.Save(TimeLockManager.CreateDefault());
            return store;
        }

        /// <summary>Waits for the background save of a memory store: the backup copy is written after the file.</summary>
        internal static void WaitForBackup(string file)
        {
            // Allows at most ten seconds, polling every 50 ms; on timeout the assert fails the
            // test with the file name.
            var deadline = DateTime.Now.AddSeconds(10);
            while (!File.Exists(file + ".bak"))
            {
                Assert.True(DateTime.Now < deadline, file + " not stored");
                Thread.Sleep(50);
            }
        }

        static IFileManager<TimeLockManager> StoredFiles(string folder)
        {
            WaitForBackup(Path.Combine(folder, "TimeLock.tl"));
            // A JSON AES store over the same folder reads the TimeLock.tl that the memory store
            // wrote and can save it back.
            var files = FileManagerBase<TimeLockManager>.CreateJsonAesManager(folder);
            files.Suffix = "tl";
            return files;
        }

        /// <summary>Leaves the password in use since the given number of days, as SelectPassword does.</summary>
        static void InUseSince(TimeLockManager manager, string password, double days)
        {
            // Sets the current password and its state directly and back-dates Begindate, so day
            // counts can be tested without waiting.
            manager.CurrentPassword = manager.PasswordList.First(p => p.Password == password);
            manager.CurrentPassword.PasswordState = PasswordState.Using;
            manager.CurrentPassword.Begindate = DateTime.Now.AddDays(-days);
        }

        [Fact]
        public void StoredLockKeepsItsPasswordsAndGatesUntilThePasswordExpires()
        {
            var folder = NewFolder();
            StoreWithDefault(folder);
            var files = StoredFiles(folder);
            var manager = files.Import().Single();
            // The default lock holds eight passwords, seven of them "0" with 30 days, and a "0"
            // password cannot be selected.
            Assert.Equal(8, manager.PasswordList.Count);
            Assert.Equal(7, manager.PasswordList.Count(p => p.Password == "0" && p.ValidDays == "30"));
            Assert.Equal("default password is not valid", manager.SelectPassword("0").Item2);

            // Renaming turns one "0" entry into 111111, whose limit then becomes 10 days.
            Assert.True(manager.UpdatePassword("0", "111111").Item1);
            Assert.True(manager.UpdateDays("111111", 10).Item1);
            manager.SetTimeLock(true);
            // With the lock on and no password in use, the current check fails.
            Assert.False(manager.CheckCurentPassword);
            InUseSince(manager, "111111", 4);
            files.Save(manager);

            // Reloading keeps the lock state, the current password and its start date: 4 of 10
            // days used leaves 6.
            var reloaded = files.Import().Single();
            Assert.True(reloaded.EnableTimeLock);
            Assert.True(reloaded.CheckCurentPassword);
            Assert.Equal(6, reloaded.CheckPassword("111111").RemainDays);

            // Moving the start back 10.5 days exceeds the 10-day limit, so the current check
            // fails.
            reloaded.CurrentPassword.Begindate = DateTime.Now.AddDays(-10.5);
            Assert.False(reloaded.CheckCurentPassword);
            InUseSince(reloaded, "111111", 10.5);
            var check = reloaded.CheckPassword("111111");
            Assert.False(check.IsValid);
            // An expired password is not valid and reports -1 remaining days.
            Assert.Equal(-1, check.RemainDays);
        }

        [Fact]
        public void UpdatesRefuseNegativeDaysForeverDaysAndTakenPasswords()
        {
            var manager = TimeLockManager.CreateDefault();
            // Refused: negative days, a day change on 999999, and a day change on 123.
            Assert.False(manager.UpdateDays("0", -1).Item1);
            Assert.False(manager.UpdateDays("999999", 5).Item1);
            Assert.False(manager.UpdateDays("123", 5).Item1);
            Assert.True(manager.UpdatePassword("0", "111111").Item1);
            // The second rename fails because 111111 is already taken, although "0" entries
            // remain.
            Assert.Equal("newpasswold is already exist", manager.UpdatePassword("0", "111111").Item2);
            // Renaming a password that is not in the list fails.
            Assert.False(manager.UpdatePassword("555555", "1").Item1);
            // 999999 never runs out: its remaining days are int.MaxValue.
            Assert.Equal(int.MaxValue, manager.CheckPassword("999999").RemainDays);
        }

        [Fact]
        public void LockOffAlwaysPassesAndLockOnResetsEveryPassword()
        {
            var manager = TimeLockManager.CreateDefault();
            manager.UpdatePassword("0", "111111");
            manager.SetTimeLock(true);
            InUseSince(manager, "111111", 40);
            // 40 days in use exceeds the 30 days that 111111 kept from its "0" entry, so the check
            // fails.
            Assert.False(manager.CheckCurentPassword);

            // Switching the lock off makes the check pass and makes 999999 the current password.
            manager.SetTimeLock(false);
            Assert.True(manager.CheckCurentPassword);
            Assert.Equal("999999", manager.CurrentPassword.Password);

            // Switching it back on clears the current password and sets every password to UnUsed,
            // so the expired 111111 is valid again.
            manager.SetTimeLock(true);
            Assert.Null(manager.CurrentPassword);
            Assert.All(manager.PasswordList, p => Assert.Equal(PasswordState.UnUsed, p.PasswordState));
            Assert.True(manager.CheckPassword("111111").IsValid);
        }

        [WindowsFact]
        public void SelectPasswordRefusesUnknownSelectedAndExpiredPasswordsAndRetiresThePreviousOne()
        {
            var manager = TimeLockManager.CreateDefault();
            manager.UpdatePassword("0", "111111");
            manager.UpdatePassword("0", "222222");
            manager.SetTimeLock(true);
            Assert.Equal("password is not exist", manager.SelectPassword("333333").Item2);
            Assert.True(manager.SelectPassword("111111").Item1);
            Assert.True(manager.CheckCurentPassword);
            // Selecting the password that is already current is refused with its own message.
            Assert.Equal("password is selected", manager.SelectPassword("111111").Item2);

            // Selecting another password retires the previous one as Used, after which it is
            // neither valid nor selectable.
            Assert.True(manager.SelectPassword("222222").Item1);
            var first = manager.PasswordList.First(p => p.Password == "111111");
            Assert.Equal(PasswordState.Used, first.PasswordState);
            Assert.False(manager.CheckPassword("111111").IsValid);
            Assert.Equal("password is expire", manager.SelectPassword("111111").Item2);
            // The built-in one-day password can be selected and becomes current with ValidDays 3.
            Assert.True(manager.SelectPassword(PasswordInfo.OneDayPassword.Password).Item1);
            Assert.Equal("3", manager.CurrentPassword.ValidDays);
        }
    }

    /// <summary>
    /// A collection of its own with parallel runs off, because this test replaces the container
    /// held by ContainerLocator.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class TimeLockExportCollection
    {
        public const string Name = "E300T time-lock export (sets ContainerLocator)";
    }

    [Collection(TimeLockExportCollection.Name)]
    public class TimeLockExportTests
    {
        [WindowsFact]
        public void ExportWritesTheSheetThatTimeLockOpReadsBack()
        {
            var folder = TimeLockManagerTests.NewFolder();
            var container = new UnityContainerExtension();
            var store = TimeLockManagerTests.StoreWithDefault(folder);
            store.Import()[0].UpdatePassword("0", "111111");
            // Registered as IFileManager<TimeLockManager> after the rename, so the export resolves
            // this store from the container set next.
            container.RegisterInstance(store);
            ContainerLocator.SetContainerExtension(container);

            var path = Path.Combine(folder, "TimeLock.xlsx");
            TimeLockExport.Instance.Export(path);

            var rows = new TimeLockOp(path).Import();
            var expected = store.Import()[0].ToEntity;
            // Eight rows, one per password of the default lock, compared field by field and in
            // order with the store's own ToEntity.
            Assert.Equal(8, rows.Count);
            Assert.Equal(expected.Select(e => (e.DeviceID, e.TimeLockEnter, e.TimeLockPassword, e.ValidDays)),
                rows.Select(e => (e.DeviceID, e.TimeLockEnter, e.TimeLockPassword, e.ValidDays)));
        }
    }
}
