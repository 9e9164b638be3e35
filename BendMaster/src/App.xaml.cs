/*
 * Sets up the Prism-based WPF application. The constructor attaches global handlers that show the
 * message of any unhandled UI, background or task exception in a message box. OnStartup also hooks
 * the license result from the base class. RegisterTypes fills the container with the translation,
 * theme, parameter, robot, TCP and bending machine services, then hands off to
 * RegisterFileManager. RegisterFileManager builds the file managers, and InitTheApp uses the saved
 * TheApp record to connect the robot, start the TCP server and connect the bending machine
 * controller. CreateShell prepares the order database and then resolves the Shell window.
 */
using BendMaster.Views;
using Ixdelia.BendMaster.License;
using Ixdelia.BendMaster.Module.Navigation;
using Ixdelia.BendMaster.Module.Production;
using Ixdelia.BendMaster.Module.ProductionStates;
using Ixdelia.BendMaster.Module.StatusMonitor;
using Ixdelia.BendMaster.Module.SystemSettings;
using Ixdelia.BendMaster.Infrastructure.Events;
using Ixdelia.BendMaster.Infrastructure.ExternalServices;
using Ixdelia.BendMaster.Infrastructure.FileManager;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.Repositories;
using Ixdelia.BendMaster.Infrastructure.ViewModels;
using Ixdelia.BendMaster.Infrastructure.Views;
using Ixdelia.BendMaster.UI.Components;
using Ixdelia.BendMaster.UI.Interfaces;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using Prism.Ioc;
using Prism.Modularity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace BendMaster
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : LicenseApplication
    {
        /// <summary>
        /// The handlers are attached in the constructor, so they are already in place while
        /// OnStartup and the container setup run.
        /// </summary>
        public App()
        {
            // 注册异常处理事件
            this.DispatcherUnhandledException += OnDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }

        // 主线程未处理异常
        private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // If showing the message fails, the catch tries once more with the new exception.
            // Because Handled is set in finally, the dispatcher keeps running even then.
            try
            {
                if (e.Exception != null)
                {
                    // 显示友好的错误消息
                    MessageBox.Show( e.Exception.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // 标记异常已被处理，防止应用程序崩溃
                e.Handled = true;
            }
        }

        // 非UI线程未处理异常
        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // This event has no Handled flag, so the handler can only report the exception. If the
            // exception is terminating, the process still ends.
            try
            {
                // ExceptionObject is typed as object, so a thrown value that is not an Exception
                // becomes null and is skipped without a message.
                var exception = e.ExceptionObject as Exception;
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

        // 任务未观察到的异常
        private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // This event fires when a faulted task whose exception was never read is finalized.
            // The message can therefore appear long after the failure, for example from the
            // discarded Task.Run calls in InitTheApp.
            try
            {
                if (e.Exception != null)
                {
                    MessageBox.Show(e.Exception.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // 标记异常已被观察到，防止应用程序崩溃
                e.SetObserved();
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // The handler is attached before base.OnStartup, so it is in place for the whole of
            // that call.
            base.EnsureSafeEvent += App_EnsureSafeEvent;
            base.OnStartup(e);
            // 全局字体 Skiasharp
            LiveCharts.Configure(config => config.HasGlobalSKTypeface(SkiaSharp.SKFontManager.Default.MatchCharacter('汉')));
        }

        /// <summary>
        /// A false value shows the warning and opens the license window with an empty callback.
        /// ShowDialog blocks until the user closes it, and startup then carries on.
        /// </summary>
        private void App_EnsureSafeEvent(bool obj)
        {
            if (!obj)
            {
                MessageBox.Show("软件未授权");
                LicenseManagementWindow licenseManagementWindow = new LicenseManagementWindow(() =>
                {
                });
                licenseManagementWindow.ShowDialog();
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
        }


        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The same TranslationManager object is registered under both the interface and the
            // concrete type, so either resolves to one shared instance.
            TranslationManager translation = new TranslationManager();
            containerRegistry.RegisterInstance<ITranslationManager>(translation);
            containerRegistry.RegisterInstance(translation);
            containerRegistry.RegisterInstance<IThemeManager>(new ThemeManager());
            // BaseDirectory ends with a path separator, so plain concatenation gives a valid file
            // path. Import runs after registration, so the registered instance holds the loaded
            // values.
            ParameterManager parameterManager = ParameterManager.CreateJsonAESParameterManager(AppDomain.CurrentDomain.BaseDirectory + "Parameter.pa");
            containerRegistry.RegisterInstance(parameterManager);
            parameterManager.Import();
            // The three services are single instances, set here because InitTheApp uses them.
            _robotManager = new RobotManager();
            _tcpServer = new TcpServer();
            _bendingMachine = new E300T();
            containerRegistry.RegisterInstance(_robotManager);
            containerRegistry.RegisterInstance(_tcpServer);
            containerRegistry.RegisterInstance(_bendingMachine);
            // OrderRepository is a container singleton, so CreateShell and any later consumer
            // share the one repository.
            containerRegistry.RegisterSingleton<OrderRepository>();
            // The strings given to RegisterDialog are the names the dialog service uses to open
            // each view and view model pair.
            containerRegistry.RegisterDialogWindow<BendMaster.Views.DialogWindow>();
            containerRegistry.RegisterDialog<SelfMessageBox, SelfMessageBoxViewModel>("SelfMessageBox");
            containerRegistry.RegisterDialog<KeyBoard, KeyBoardViewModel>("KeyBoard");
            containerRegistry.RegisterDialog<MessagePopup, MessagePopupViewModel>("MessagePopup");
            containerRegistry.RegisterDialog<FileRepeatAware, FileRepeatAwareViewModel>("FileRepeatAware");
            // This call comes last because InitTheApp, reached through it, reads the three service
            // fields assigned just above.
            RegisterFileManager(containerRegistry);
        }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            moduleCatalog.AddModule<NavigationModule>();
            moduleCatalog.AddModule<ProductionModule>();
            moduleCatalog.AddModule<ProductionStatesModule>();
            moduleCatalog.AddModule<StatusMonitorModule>();
            moduleCatalog.AddModule<SystemSettingsModule>();
        }

        /// <summary>
        /// 文件管理器
        /// </summary>
        /// <param name="register"></param>
        private void RegisterFileManager(IContainerRegistry register)
        {
            //注册 配置中心工厂类 IFileManager 最原始那种方式注册
            IFileManager<TheApp> theAppManager = FileManagerBase<TheApp>.CreateMemoryFileManager(AppDomain.CurrentDomain.BaseDirectory + @"TheApp");

            //其他类使用的话  foreach  循环创建就行 
            IFileManager<Product> productManager = FileManagerBase<Product>.CreateMemoryFileManager(AppDomain.CurrentDomain.BaseDirectory + @"Products");
            // 设置产品文件后缀名
            productManager.Suffix = "pdt";

            //其他类使用的话  foreach  循环创建就行 
            IFileManager<UpMoudle> upMoudleManager = FileManagerBase<UpMoudle>.CreateUpMoudleXmlManager(AppDomain.CurrentDomain.BaseDirectory + @"UpMoudles");
            // 设置模具文件后缀名
            upMoudleManager.Suffix = "dld";

            //其他类使用的话  foreach  循环创建就行 
            IFileManager<DownMoudle> downMoudleManager = FileManagerBase<DownMoudle>.CreateDownMoudleJsonAesManager(AppDomain.CurrentDomain.BaseDirectory + @"DownMoudles");
            // 设置模具文件后缀名
            downMoudleManager.Suffix = "dld";

            // Each manager is registered under its closed IFileManager<T> type. ShellViewModel
            // resolves IFileManager<TheApp> this way.
            register.RegisterInstance(theAppManager);
            register.RegisterInstance(productManager);
            register.RegisterInstance(upMoudleManager);
            register.RegisterInstance(downMoudleManager);
            // 初始化 程序单例启动文件
            InitTheApp(theAppManager);
        }

        /// <summary>
        /// 初始化 程序单例启动文件
        /// </summary>
        /// <param name="theAppManager"></param>
        private void InitTheApp(IFileManager<TheApp> theAppManager)
        {
            //单例导入页面加载的时候 导入全局单例对应的文件 将数据初始化到单例类，
            List<TheApp> dbs = theAppManager.Import();
            // On first run a default record is written to the TheApp directory, so later Import
            // calls, such as the one in ShellViewModel, find a record.
            if (dbs.Count == 0)
            {
                // 展示页面 第一次进入页面的时候 数据为空 创建一个新的实体类 对象 
                TheApp theApp = new TheApp();
                theApp.CurrentLanguage = LangageType.zh_CN;
                theApp.CurrentThemeColor = ThemeType.Light;
                theApp.CurrentProductName = "Product01";
                theApp.CurrentLengthUnit = Ixdelia.BendMaster.Infrastructure.Enums.LengthUnit.mm;
                theApp.CurrentPressureUnit = Ixdelia.BendMaster.Infrastructure.Enums.PressureUnit.ton;
                theAppManager.Save(theApp);
            }
            // 强制设置Qt插件路径，覆盖环境变量
            string pluginsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "platforms");
            // Setting the variable at process level makes it take precedence over any value
            // inherited from the system environment for code loaded later in this process.
            Environment.SetEnvironmentVariable("QT_QPA_PLATFORM_PLUGIN_PATH", pluginsPath);

            // The IP is set on the robot before the background connect, which reads it back from
            // the same property.
            _robotManager.Robot.IPAddress = dbs[0].RobotIP;
            // 连接机器人
            _ = Task.Run(() =>
            {
                _robotManager.ConnectRobot(_robotManager.Robot.IPAddress);
                _robotManager.StartRobotMonitor();
            });
            // 启动socket
            int port = Convert.ToInt32(dbs[0]._socketPort);
            // The port must be set before Start, because the server listens on whatever port it
            // holds at that moment.
            _tcpServer.SetPort(port);
            _tcpServer.Start();

            // 连接折弯机控制器
            string serverUrl = dbs[0]._opcuaServerUrl;
            // 使用 Task.Run 避免 ConfigureAwait(false) 导致的跨线程问题
            _ = Task.Run(() => _bendingMachine.ConnectAndInitialize(serverUrl));
        }

        // 注入机器人管理服务
        Ixdelia.BendMaster.Infrastructure.Models.RobotManager _robotManager;
        // 注入折弯机管理服务
        Ixdelia.BendMaster.Infrastructure.Interfaces.IBendingMachine _bendingMachine;
        // 注入TCP服务
        Ixdelia.BendMaster.Infrastructure.Models.TcpServer _tcpServer;

        protected override Window CreateShell()
        {
            // WPF数据库初始化
            var orderRepo = Container.Resolve<Ixdelia.BendMaster.Infrastructure.Repositories.OrderRepository>();
            // The database and the initial plate count are prepared before the Shell is resolved,
            // so views created with it find the data in place.
            orderRepo.InitializeDatabase();
            orderRepo.EnsureInitialPlateCount();

            // Resolving through the container gives the Shell its injected dependencies.
            return Container.Resolve<Shell>();
        }

    }
}
