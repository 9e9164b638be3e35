/*
 * Starts the licensed Prism WPF application. It sends exceptions from the UI thread, from any
 * thread and from unobserved tasks to a message box, kills running launcher processes, lets only
 * one instance run through a named mutex, and loads modules from the Modules folder. RegisterTypes
 * fills the container in a fixed order: theme and translation services, then the file stores,
 * settings, motion card and timer, then the Modbus link with its heartbeat started, then default
 * materials, then the dialog views. When a store is empty it seeds default app settings, ten
 * materials and a time lock, so later code such as ShellViewModel finds a stored settings record.
 */
using Ixdelia.E300T.TimeLockTool;
using Prism.Ioc;
using Ixdelia.E300T.Communication.Interfaces;
using Ixdelia.E300T.Communication.Modbus;
using Ixdelia.E300T.Infrastructure;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.FileManager;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.Infrastructure.Models;
using Ixdelia.E300T.Infrastructure.StaticMethods;
using Ixdelia.E300T.Infrastructure.ViewModels;
using Ixdelia.E300T.Infrastructure.Views;
using Ixdelia.E300T.License;
using Ixdelia.E300T.UI.Components;
using Ixdelia.E300T.UI.Interfaces;
using E300T.Views;
using TrioMotion.TrioPC_NET;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace E300T
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : LicenseApplication
    {
        /// <summary>
        /// Held in a field for the app's lifetime so the named mutex stays owned by this process; a
        /// second copy finds it taken in Initialize and exits.
        /// </summary>
        Mutex mutexUpdater;
        public App()
        {
            this.DispatcherUnhandledException += OnDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }
        /// <summary>
        /// Shows the message of an exception thrown on the UI thread. Handled is set in finally,
        /// even if showing the box throws, so WPF does not end the application.
        /// </summary>
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                var exType = e.Exception;
                if (exType != null)
                {
                    MessageBox.Show(exType.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Exceptions from any thread end here. These event args have no Handled flag, so this only
        /// reports the message. If ExceptionObject is not an Exception, nothing is shown.
        /// </summary>
        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Exception exception = e.ExceptionObject as Exception;
                if (exception != null)
                {
                    MessageBox.Show(exception.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Task exceptions that no code read arrive here. SetObserved in finally marks them
        /// observed, even when showing the box fails, so the runtime does not escalate them.
        /// </summary>
        private void OnUnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                var exType = e.Exception;
                if (exType != null)
                {
                    MessageBox.Show(exType.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                e.SetObserved();
            }
        }
        /// <summary>
        /// The license handler is attached before base.OnStartup so it is in place if the base
        /// raises EnsureSafeEvent during startup. After that every process named E300TLauncher is
        /// killed; an empty array skips the loop.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.EnsureSafeEvent += App_EnsureSafeEvent;
            base.OnStartup(e);
            Process[] rProcess = Process.GetProcessesByName("E300TLauncher");
            if (rProcess.Length > 0)
            {
                foreach (var item in rProcess)
                {
                    item.Kill();
                    Console.WriteLine(item.ToString());
                }
            }
        }
        /// <summary>
        /// A false argument means the license check failed: the user is told, then a modal license
        /// window opens with an empty callback, and the handler returns once that window closes.
        /// </summary>
        private void App_EnsureSafeEvent(bool obj)
        {
            if (obj == false)
            {
                MessageBox.Show("软件未授权");
                LicenseManagementWindow licenseWindow = new LicenseManagementWindow(()=> { });
                licenseWindow.ShowDialog();
            }
        }
        /// <summary>
        /// Runs the base setup first, then requests the named mutex with initial ownership;
        /// createNew is false when another process already holds it, and this instance exits with
        /// code 0.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            mutexUpdater = new Mutex(true, "E300TUpdater", out bool createNew);
            if (!createNew)
                Environment.Exit(0);
        }
        protected override Prism.Modularity.IModuleCatalog CreateModuleCatalog()
        {
            // The relative path resolves against the current working directory, and modules are
            // discovered from the assemblies found there.
            return new Prism.Modularity.DirectoryModuleCatalog() { ModulePath = @".\Modules" };
        }
        protected override Window CreateShell()
        {
            // The main window comes from the container so its constructor dependencies are
            // injected.
            return Container.Resolve<Shell>();
        }
        /// <summary>
        /// Settings and stores first: the controller link and the materials read them.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // RegisterFileManager also imports the parameter store that InitMaterial reads a few
            // lines below.
            RegisterManager(containerRegistry);
            RegisterFileManager(containerRegistry);
            // ModbusReadWrite receives the container itself, which by this point already holds the
            // stores, settings, motion card and timer; its heartbeat monitor starts right after
            // registration.
            IParameterReadWrite readWrite = InitReadWrite();
            containerRegistry.RegisterInstance(readWrite);
            readWrite.StartMonitorHeart();
            // Resolved from the same container that RegisterFileManager has just filled.
            InitMaterial(Container.Resolve<ParameterManager>(), Container.Resolve<IFileManager<Material>>());
            // A custom dialog host plus four named dialogs; the strings are the names used to show
            // them.
            containerRegistry.RegisterDialogWindow<DialogWindow>();
            containerRegistry.RegisterDialog<KeyBoard, KeyBoardViewModel>("KeyBoard");
            containerRegistry.RegisterDialog<SelfMessageBox, SelfMessageBoxViewModel>("SelfMessageBox");
            containerRegistry.RegisterDialog<MessagePopup, MessagePopupViewModel>("MessagePopup");
            containerRegistry.RegisterDialog<FileRepeatAware, FileRepeatAwareViewModel>("FileRepeatAware");
        }
        /// <summary>
        /// Single instances shared by every consumer of the theme and translation interfaces.
        /// </summary>
        private void RegisterManager(IContainerRegistry registry)
        {
            IThemeManager manager = new ThemeManager();
            registry.RegisterInstance(manager);
            ITranslationManager translation = new TranslationManager();
            registry.RegisterInstance(translation);
        }
        /// <summary>
        /// Each store uses its own folder under the application base directory and its own Suffix.
        /// Upload and download modules both use dld but live in different folders. Parameters are
        /// kept in the single file Parameter.pa instead of a folder.
        /// </summary>
        private void RegisterFileManager(IContainerRegistry register)
        {
            IFileManager<Product> proFileManager = FileManagerBase<Product>.CreateMemoryFileManager(AppDomain.CurrentDomain.BaseDirectory + "Products");
            proFileManager.Suffix = "pdt";
            IFileManager<UpMoudle> upFileManager = FileManagerBase<UpMoudle>.CreateUpMoudleXmlManager(AppDomain.CurrentDomain.BaseDirectory + "UpMoudles");
            upFileManager.Suffix = "dld";
            IFileManager<DownMoudle> downFileManager = FileManagerBase<DownMoudle>.CreateDownMoudleJsonAesManager(AppDomain.CurrentDomain.BaseDirectory + "DownMoudles");
            downFileManager.Suffix = "dld";
            IFileManager<TheApp> theAppFileManager = FileManagerBase<TheApp>.CreateMemoryFileManager(AppDomain.CurrentDomain.BaseDirectory + "TheApp");
            theAppFileManager.Suffix = "cfg";
            ParameterManager parameterManager = ParameterManager.CreateJsonAESParameterManager(AppDomain.CurrentDomain.BaseDirectory + "Parameter.pa");
            IFileManager<Material> materialFileManager = FileManagerBase<Material>.CreateMemoryFileManager(AppDomain.CurrentDomain.BaseDirectory + "Materials");
            materialFileManager.Suffix = "mate";
            IFileManager<EsayBending> essayFileManager = FileManagerBase<EsayBending>.CreateMemoryFileManager(AppDomain.CurrentDomain.BaseDirectory + "EsayBending");
            essayFileManager.Suffix = "em";
            IFileManager<AuthorityPassword> passwordFileManager = FileManagerBase<AuthorityPassword>.CreateMemoryFileManager(AppDomain.CurrentDomain.BaseDirectory + "AuthorityPassword");
            passwordFileManager.Suffix = "pass";
            IFileManager<TimeLockManager> timeLockFileManager = FileManagerBase<TimeLockManager>.CreateMemoryFileManager(AppDomain.CurrentDomain.BaseDirectory + "TimeLock");
            timeLockFileManager.Suffix = "tl";
            register.RegisterInstance(proFileManager);
            register.RegisterInstance(upFileManager);
            register.RegisterInstance(downFileManager);
            register.RegisterInstance(theAppFileManager);
            register.RegisterInstance<ParameterManager>(parameterManager);
            register.RegisterInstance(materialFileManager);
            register.RegisterInstance(essayFileManager);
            register.RegisterInstance(passwordFileManager);
            register.RegisterInstance(timeLockFileManager);
            //运动控制卡
            register.RegisterInstance<TrioPC>(new TrioPC());
            //主线程调度时钟
            register.RegisterInstance<DispatcherTimer>(new DispatcherTimer());
            // Only parameters, upload modules, download modules and materials are imported here;
            // products, bending data and passwords are not. Parameters must be loaded before
            // InitMaterial clones its templates from them.
            parameterManager.Import();
            upFileManager.Import();
            downFileManager.Import();
            materialFileManager.Import();
            // Each of these saves a default record when its store is empty.
            InitTheApp(theAppFileManager);
            InitTimeLock(timeLockFileManager);
        }
        /// <summary>
        /// Builds a new ModbusReadWrite on each call; RegisterTypes calls it once and registers the
        /// result.
        /// </summary>
        private IParameterReadWrite InitReadWrite()
        {
            IParameterReadWrite readWrite = new ModbusReadWrite(Container);
            return readWrite;
        }
        /// <summary>
        /// On first run the empty list leads to saving default settings with IsDebug set to true.
        /// WindowsLimitEnable is called only when a record was already stored and its IsDebug is
        /// false. On first run Applist stays empty, so the call is skipped.
        /// </summary>
        private void InitTheApp(IFileManager<TheApp> theAppManager)
        {
            List<TheApp> Applist = theAppManager.Import();
            if (Applist.Count == 0)
            {
                TheApp newApp = new TheApp();
                newApp.CurrentLanguage = LangageType.zh_CN;
                newApp.CurrentThemeColor = ThemeType.DarkBlue;
                newApp.CurrentProductName = "Product01";
                newApp.CurrentStepIndex = 0;
                newApp.CurrentLengthUnit = LengthUnit.mm;
                newApp.CurrentPressureUnit = PressureUnit.kN;
                newApp.IsDebug = true;
                newApp.ProgramPath = "Products";
                theAppManager.Save(newApp);
            }
            if (Applist.Count > 0 && Applist[0].IsDebug == false)
            {
                NativeMethod.WindowsLimitEnable();
            }
        }
        /// <summary>
        /// Seeds defaults only when no material is stored at all. Material01 to Material06 (i runs
        /// from 1 to 6 and is formatted as 00) get strength 400, E module 210000 and strain
        /// hardening 0.23. Aluminium, Stainless Steel, Steel and Zinc follow, for ten saves in
        /// total. Each value is set on the Clone result of a template from parameterManager, not on
        /// the object that GetByKey returns.
        /// </summary>
        private void InitMaterial(ParameterManager parameterManager, IFileManager<Material> materialManager)
        {
            List<Material> materials = materialManager.Import();
            if (materials.Count > 0) return;
            for (int i = 1; i < 7; i++)
            {
                var strength = (Parameter)parameterManager.GetByKey(ParameterCommand.MatStrth).Clone();
                var moudle = (Parameter)parameterManager.GetByKey(ParameterCommand.EModule).Clone();
                var strainHarding = (Parameter)parameterManager.GetByKey(ParameterCommand.StrainHardening).Clone();
                strength.Value = 400;
                moudle.Value = 210000;
                strainHarding.Value = 0.23;
                materialManager.Save(new Material()
                {
                    Name = "Material" + i.ToString("00"),
                    Strength = strength,
                    EMoudle = moudle,
                    StrainHardening = strainHarding
                });
            }
            // The named materials differ only in their three values; their templates are cloned
            // the same way as in the loop.
            Material aluminium = new Material()
            {
                Name = "Aluminium",
                Strength = (Parameter)parameterManager.GetByKey(ParameterCommand.MatStrth).Clone(),
                EMoudle = (Parameter)parameterManager.GetByKey(ParameterCommand.EModule).Clone(),
                StrainHardening = (Parameter)parameterManager.GetByKey(ParameterCommand.StrainHardening).Clone()
            };
            aluminium.Strength.Value = 250;
            aluminium.EMoudle.Value = 210000;
            aluminium.StrainHardening.Value = 0.26;
            materialManager.Save(aluminium);
            Material StainlessSteel = new Material()
            {
                Name = "Stainless Steel",
                Strength = (Parameter)parameterManager.GetByKey(ParameterCommand.MatStrth).Clone(),
                EMoudle = (Parameter)parameterManager.GetByKey(ParameterCommand.EModule).Clone(),
                StrainHardening = (Parameter)parameterManager.GetByKey(ParameterCommand.StrainHardening).Clone()

            };
            StainlessSteel.Strength.Value = 750;
            StainlessSteel.EMoudle.Value = 210000;
            StainlessSteel.StrainHardening.Value = 0.32;
            materialManager.Save(StainlessSteel);
            Material steel = new Material()
            {
                Name = "Steel",
                Strength = (Parameter)parameterManager.GetByKey(ParameterCommand.MatStrth).Clone(),
                EMoudle = (Parameter)parameterManager.GetByKey(ParameterCommand.EModule).Clone(),
                StrainHardening = (Parameter)parameterManager.GetByKey(ParameterCommand.StrainHardening).Clone()
            };
            steel.Strength.Value = 470;
            steel.EMoudle.Value = 210000;
            steel.StrainHardening.Value = 0.23;
            materialManager.Save(steel);
            Material zinc = new Material()
            {
                Name = "Zinc",
                Strength = (Parameter)parameterManager.GetByKey(ParameterCommand.MatStrth).Clone(),
                EMoudle = (Parameter)parameterManager.GetByKey(ParameterCommand.EModule).Clone(),
                StrainHardening = (Parameter)parameterManager.GetByKey(ParameterCommand.StrainHardening).Clone()
            };
            zinc.Strength.Value = 200;
            zinc.EMoudle.Value = 94000;
            zinc.StrainHardening.Value = 0.2;
            materialManager.Save(zinc);
        }
        /// <summary>
        /// Saves TimeLockManager.CreateDefault only when the store holds no record.
        /// </summary>
        private void InitTimeLock(IFileManager<TimeLockManager> manager)
        {
            List<TimeLockManager> backColorList = manager.Import();
            if (backColorList.Count == 0)
            {
                manager.Save(TimeLockManager.CreateDefault());
            }
        }
    }
}
