/*
 * Builds the Prism/Unity container that the screen tests resolve view models from. Windowed
 * services are replaced: translation returns each key unchanged, and dialogs are recorded and
 * answered in place. ScreensContainer owns a unique temp folder holding the parameter file and the
 * in-memory file managers. It saves a default TheApp record and connects the robot to loopback;
 * Dispose releases the managers and then deletes the folder. Eventually lets tests poll for
 * results that arrive on other threads or through delayed file writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Ixdelia.BendMaster.Infrastructure.FileManager;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.Repositories;
using Ixdelia.BendMaster.UI.Components;
using Ixdelia.BendMaster.UI.Interfaces;
using Prism.Events;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Prism.Unity;
using Xunit;

namespace Ixdelia.Tests.BendMasterScreens
{
    /// <summary>Translations without WPF resources: a key translates to itself; the applied language is kept.</summary>
    public class KeyTranslation : ITranslationManager
    {
        /// <summary>
        /// Public, so tests can check which language a command applied. The zh_CN default matches
        /// the TheApp record saved at construction.
        /// </summary>
        public LangageType Applied = LangageType.zh_CN;
        public event EventHandler CultureUpdateEvent;
        public void UpdateLanguage(LangageType language) => Applied = language;
        public string GetTranslation(string key) => key;
        public LangageType GetCurrentLanguage() => Applied;
    }

    /// <summary>Dialogs without windows: records what was opened and answers with the given result.</summary>
    public class AnsweringDialogs : IDialogService
    {
        /// <summary>
        /// Kept in call order; tests read Last() for the most recent dialog.
        /// </summary>
        public List<(string Name, IDialogParameters Parameters)> Opened = new();
        /// <summary>
        /// Cancel by default. Tests replace this before a command to drive the OK path.
        /// </summary>
        public Func<IDialogResult> Answer = () => new DialogResult(ButtonResult.Cancel);
        /// <summary>
        /// The non-modal Show only records the call; its callback is not invoked.
        /// </summary>
        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback) => Opened.Add((name, parameters));
        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            Opened.Add((name, parameters));
            // The callback runs before ShowDialog returns, so a view model's result handling
            // finishes inside the command that opened the dialog. Answer is called again on every
            // dialog, so each one gets a fresh result.
            callback(Answer());
        }
    }

    /// <summary>The container as BendMaster's App registers it, its settings store in a temp folder.</summary>
    public sealed class ScreensContainer : IDisposable
    {
        /// <summary>
        /// A new Guid folder per instance keeps containers in parallel tests from sharing files.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "bm-screens-" + Guid.NewGuid().ToString("N"));
        public readonly UnityContainerExtension Container = new();
        public readonly KeyTranslation Translation = new();
        public readonly AnsweringDialogs Dialogs = new();
        public readonly RobotManager Robot = new();
        public readonly MemoryFileManager<TheApp> TheAppManager;
        public readonly MemoryFileManager<Product> ProductManager;

        public ScreensContainer()
        {
            // A singleton, so a test publishing an event reaches the same aggregator the view
            // models subscribed to.
            Container.RegisterSingleton<IEventAggregator, EventAggregator>();
            Container.RegisterInstance<Prism.Regions.IRegionManager>(new Prism.Regions.RegionNavigator());
            Container.RegisterInstance<IDialogService>(Dialogs);
            Container.RegisterInstance<ITranslationManager>(Translation);
            Container.RegisterInstance<IThemeManager>(new ThemeManager());
            // The folder must exist before the parameter manager and the file managers below are
            // given paths inside it.
            Directory.CreateDirectory(Folder);
            Container.RegisterInstance(ParameterManager.CreateJsonAESParameterManager(Path.Combine(Folder, "Parameter.pa")));
            Container.RegisterInstance(Robot);
            Container.RegisterInstance(new TcpServer());
            Container.RegisterInstance<IBendingMachine>(new Ixdelia.BendMaster.Infrastructure.ExternalServices.E300T());
            Container.RegisterSingleton<OrderRepository>();
            TheAppManager = FileManagerBase<TheApp>.CreateMemoryFileManager(Path.Combine(Folder, "TheApp"));
            Container.RegisterInstance<IFileManager<TheApp>>(TheAppManager);
            ProductManager = FileManagerBase<Product>.CreateMemoryFileManager(Path.Combine(Folder, "Products"));
            ProductManager.Suffix = "pdt";
            Container.RegisterInstance<IFileManager<Product>>(ProductManager);
            // Gives view models that read the current settings one record to start from.
            TheAppManager.Save(new TheApp { CurrentLanguage = LangageType.zh_CN, CurrentProductName = "Product01" });
            Robot.ConnectRobot("127.0.0.1");
            // Set explicitly after connecting, so view models that check the flag treat the robot
            // as online.
            Robot.IsConnected = true;
        }

        public T Resolve<T>() => Container.Resolve<T>();

        /// <summary>Waits (bounded) until the condition holds; a file caught half written counts as not yet.</summary>
        public static bool Eventually(Func<bool> condition)
        {
            // At most 100 tries 50 ms apart, about five seconds, before giving up with false.
            for (int i = 0; i < 100; i++)
            {
                // An exception from the condition counts as not yet and is retried.
                try { if (condition()) return true; } catch (Exception) { }
                Thread.Sleep(50);
            }
            return false;
        }

        public void Dispose()
        {
            // The managers are released before the folder is deleted. An IOException from a file
            // still in use is ignored, but other exceptions propagate.
            TheAppManager.Dispose();
            ProductManager.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
