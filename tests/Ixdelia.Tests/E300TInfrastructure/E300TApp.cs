/*
 * Builds a throwaway environment for the infrastructure tests: a unique temp folder, a Unity
 * container set as the process-wide ContainerLocator, an AES JSON parameter file seeded with fixed
 * punch, die and thickness values, and a memory-backed settings store holding one TheApp record
 * with the chosen units. Tests create it in a using block, read Parameters or TheApps from it, and
 * call WaitSaved before touching files, because memory stores write on a background thread.
 * Dispose releases the settings store first, then removes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.FileManager;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.Infrastructure.Models;
using Prism.Ioc;
using Prism.Unity;
using Xunit;

namespace Ixdelia.Tests.E300TInfrastructure
{
    /// <summary>
    /// Test classes in this collection run one after another, because each E300TApp replaces the
    /// container held by the shared ContainerLocator.
    /// </summary>
    [CollectionDefinition("ContainerLocator", DisableParallelization = true)]
    public class ContainerLocatorCollection { }

    /// <summary>
    /// What E300T's App.RegisterFileManager registers (parameter file, settings store), in a temp folder.
    /// </summary>
    internal sealed class E300TApp : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps the folders of successive tests apart; the N format gives
        /// 32 hex digits without dashes.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "e300t-" + Guid.NewGuid().ToString("N"));
        public readonly IContainerExtension Container = new UnityContainerExtension();
        public readonly ParameterManager Parameters;
        public readonly MemoryFileManager<TheApp> TheApps;

        public E300TApp(LengthUnit length = LengthUnit.mm, PressureUnit pressure = PressureUnit.kN)
        {
            Directory.CreateDirectory(Dir);
            // Set before anything is registered, so later lookups through ContainerLocator in the
            // same test reach this container; the unit-dependent results in the extension tests
            // follow the TheApp saved below.
            ContainerLocator.SetContainerExtension(Container);
            Parameters = ParameterManager.CreateJsonAESParameterManager(Path.Combine(Dir, "Parameter.pa"));
            // Seeded and saved at once, so the parameter file already exists on disk before any
            // test reopens or damages it.
            Parameters.AddRange(ParameterFile());
            Parameters.Save();
            Container.RegisterInstance<ParameterManager>(Parameters);
            TheApps = FileManagerBase<TheApp>.CreateMemoryFileManager(Path.Combine(Dir, "TheApp"));
            // The suffix is set before Save, because it becomes the file extension; the file tests
            // wait on TheAppManager.cfg in this folder.
            TheApps.Suffix = "cfg";
            TheApps.Save(new TheApp { CurrentLengthUnit = length, CurrentPressureUnit = pressure });
            Container.RegisterInstance<IFileManager<TheApp>>(TheApps);
        }

        /// <summary>
        /// The parameter type is taken from the runtime type of value, so 100d gives a double
        /// parameter; Min and Max stay null unless passed.
        /// </summary>
        public static Parameter P(ParameterCommand key, object value, object min = null, object max = null, string unit = "mm") => new()
        {
            ParameterKey = key.ToString(), ParameterType = value.GetType(), Value = value, Min = min, Max = max, DefaultUnit = unit
        };

        /// <summary>
        /// Only Thickness carries a range (0 to 50); the tests read PunchHeight 100 and sDieHeight
        /// 60 back from this list.
        /// </summary>
        static List<Parameter> ParameterFile() => new()
        {
            P(ParameterCommand.PunchHeight, 100d), P(ParameterCommand.PunchWidth, 20d), P(ParameterCommand.PunchRadius, 1d),
            P(ParameterCommand.PunchAngle, 88d), P(ParameterCommand.PunchHemHeight, 0d), P(ParameterCommand.PunchHemWidth, 0d),
            P(ParameterCommand.sDieHeight, 60d), P(ParameterCommand.sDieVOpening, 12d), P(ParameterCommand.sDieVAngle, 88d),
            P(ParameterCommand.sDieRadius, 2d), P(ParameterCommand.sDieShiftPoint, 0d), P(ParameterCommand.sSafetyArea, 4d),
            P(ParameterCommand.DieWidth, 30d), P(ParameterCommand.Thickness, 2d, 0d, 50d),
        };

        /// <summary>Waits, bounded, until the store's save thread has written or deleted the item's file and its .bak.</summary>
        public static void WaitSaved<T>(MemoryFileManager<T> store, string file, bool exists = true) where T : IEqual<T>
        {
            var watch = Stopwatch.StartNew();
            // Polls until the pending save cache is empty and both the file and its .bak match
            // exists, or until 5000 ms pass; sleeping 20 ms between checks avoids a busy spin.
            while ((store.GetSaveCacheCount() > 0 || File.Exists(file) != exists || File.Exists(file + ".bak") != exists) && watch.ElapsedMilliseconds < 5000)
                Thread.Sleep(20);
            // A timeout only ends the loop, so this assert is what turns a save that never landed
            // into a failure; it checks the main file, not the .bak.
            Assert.Equal(exists, File.Exists(file));
        }

        public void Dispose()
        {
            TheApps.Dispose();
            // An IOException from a file still held open is swallowed, so a leftover folder does
            // not fail the test.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
