using Arction.Wpf.Charting;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.Devices.Nordenix;
using Zalbezo.Common.WPF.Services;
using Zalbezo.CoreUtils;
using Zalbezo.CoreUtils.Services.Implementation;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.License;
using Nordenix.Common.Scenarios.Controllers;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.Scenarios.Implementations;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models;
using Nordenix.Common.WPF.Services;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.ErrorHandling;
using MelroTor.Persistence;
using MelroTor.Persistence.Initializers;
using MelroTor.Persistence.Interfaces;
using MelroTor.Persistence.Services;
using MelroTor.Presenter.Interfaces;
using MelroTor.Presenter.Licensing;
using MelroTor.WPF.Controllers;
using MelroTor.WPF.Docking;
using MelroTor.WPF.Interfaces;
using MelroTor.WPF.Services;
using MelroTor.WPF.Views;
using NLog.LayoutRenderers;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using Syncfusion.Licensing;
using System;
using System.Configuration;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace MelroTor.WPF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : PrismApplication
    {

        private static MainWindow _mainWindow;

        public const int HRChannelIndexWhileRecording = 19;

        public static bool SimulateNFDevices
        {
            get
            {
#if DEBUG
                return true;
#else
                return false;
#endif
            }
        }

        #region Constructor

        public App()
            : base()
        {
            ApplicationSetup();
        }

        #endregion Constructor

        #region Event Handlers

        /// <summary>
        /// Executed when the application is starting up.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            base.OnStartup(e);
        }

        /// <summary>
        /// The create shell.
        /// </summary>
        /// <returns>
        /// The <see cref="Window"/>.
        /// </returns>
        protected override Window CreateShell()
        {
            _mainWindow = Container.Resolve<MainWindow>();
            return _mainWindow;
        }

        /// <summary>
        /// Register all types that are to be used in the application.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterManySingleton<CommonSettingsService>(typeof(IBaseSettingsService), typeof(ICommonSettingsService));
            containerRegistry.RegisterSingleton<IBusyIndicatorService, BusyIndicatorService>();
            containerRegistry.RegisterManySingleton<EEGAppService>(typeof(IAppService), typeof(IEEGAppService));
            containerRegistry.RegisterSingleton<IDataProcessingService, DataProcessingService>();
            containerRegistry.RegisterSingleton<IDocumentService, EEGDocumentService>();
            containerRegistry.RegisterSingleton<IMessageBoxService, ZalbezoWpfMessageBoxService>();
            containerRegistry.RegisterSingleton<IDockingLayout, DockingLayout>();
            containerRegistry.RegisterSingleton<ToolbarsManager, ToolbarsManager>();
            containerRegistry.RegisterSingleton<ILicenseLocator, LicenseLocator>();
            containerRegistry.RegisterSingleton<ILicenseService, EEGLicenseService>();
            containerRegistry.RegisterSingleton(typeof(INordenixGetConnections),
                SimulateNFDevices ? typeof(NordenixGetSimConnections) : typeof(NordenixGetConnections));
            containerRegistry.RegisterSingleton<IDeviceService, EEGDeviceService>();
            containerRegistry.RegisterManySingleton<EEGRecordingService>(typeof(IRecordingService), typeof(IEEGRecordingService));
            containerRegistry.RegisterSingleton<ITimeTracker, EEGTimeTrackingService>();
            containerRegistry.RegisterSingleton<IWebService, WebServiceBase>();
            containerRegistry.RegisterSingleton<IMailService, MailService>();
            containerRegistry.RegisterSingleton<IPatientService, PatientService>();
            containerRegistry.RegisterSingleton<IMediaService, MediaService>();
            containerRegistry.RegisterSingleton<IVideoRecorderService, NFVideoRecorderService>();
            containerRegistry.RegisterSingleton<IVersionService, SuiteVersionService>();
            containerRegistry.RegisterSingleton<IDatabaseInitializer, DatabaseInitializer>();
            containerRegistry.RegisterSingleton<IMatlabRuntimeService, MatlabRuntimeService>();
            RegisterDBContext(containerRegistry);
        }

        private static void RegisterDBContext(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<ContextFactory>();
            ICommonSettingsService settingService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
            containerRegistry.Register<MelroTorDBContext>(provider =>
            {
                var factory = provider.Resolve<ContextFactory>();
                return factory.CreateApplicationDbContext(settingService.SQLLiteFilePath);
            });
        }

        /// <summary>
        /// Configures the module catalog with custom modules.
        /// </summary>
        /// <param name="moduleCatalog"></param>
        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            moduleCatalog.AddModule<UIModule>();
        }

        #endregion Event Handlers

        #region Private Methods

        private void ApplicationSetup()
        {
            this.DispatcherUnhandledException += App_DispatcherUnhandledExceptionAsync;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledExceptionAsync;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskExceptionAsync;


            LightningChart.SetDeploymentKey("YOUR_LIGHTNINGCHART_DEPLOYMENT_KEY");

            LayoutRenderer.Register<BuildConfigLayoutRenderer>("buildConfiguration");

            SyncfusionLicenseProvider.RegisterLicense(SyncfusionLicences.GetActiveLicenseKey());

            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            CommonAppResourcesController.InitializeApp(EEGAppResourcesController.AppName);

            EEGAppResourcesController.InitializeApp();
        }

        private static void RestoreSettings()
        {
            string configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
            string lastConfigFile = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\..\\last.config";
            if (!File.Exists(lastConfigFile))
                return;

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(configFile));
                File.Copy(lastConfigFile, configFile, true);
                File.Delete(lastConfigFile);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private async void TaskScheduler_UnobservedTaskExceptionAsync(object sender, UnobservedTaskExceptionEventArgs e)
        {
            SpecialUserNotificationInfo notification = SpecialExceptionUserNotifications.FindSpecialException(e.Exception);
            if (notification != null)
            {
                Current.Dispatcher.InvokeAsync(() =>
                {
                    var dialogService = ContainerLocator.Current.Resolve<IMessageBoxService>();
                    dialogService.ShowError(notification.UserMsg, notification.Caption);
                });
            }
            else
                await NordenixLogHelper.LogForDiagnosticsAsync(e.Exception, "TaskScheduler_UnobservedTaskException", false);
        }

        private void CurrentDomain_UnhandledExceptionAsync(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                SpecialUserNotificationInfo notification = SpecialExceptionUserNotifications.FindSpecialException((Exception)e.ExceptionObject);
                if (notification != null)
                {
                    Current.Dispatcher.Invoke(() =>
                    {
                        var dialogService = ContainerLocator.Current.Resolve<IMessageBoxService>();
                        dialogService.ShowError(notification.UserMsg, notification.Caption);
                    });
                }
                else
                    Task.Run(() => NordenixLogHelper.LogForDiagnosticsAsync((Exception)e.ExceptionObject, "CurrentDomain_UnhandledException", false)).GetAwaiter().GetResult();
            }
            catch(Exception ex)
            {
                Task.Run(() => NordenixLogHelper.LogForDiagnosticsAsync(ex, "CurrentDomain_UnhandledException", false)).GetAwaiter().GetResult();
            }
        }

        public static void ApplicationCloses()
        {
            EEGAppResourcesController.ClearAppOnExit();
        }

        public static void BindPopupToMainWindow(Window popUpWindow)
        {
            popUpWindow.Topmost = false;
            if (_mainWindow is null)
                return;
            EventHandler windowActivated = (sender, e) => popUpWindow?.Activate();
            _mainWindow.Activated += windowActivated;
            EventHandler popupClosed = null;
            popupClosed = (sender, e) =>
            {
                if(popUpWindow is not null)
                    popUpWindow.Closed -= popupClosed;

                if(_mainWindow is not null)
                    _mainWindow.Activated -= windowActivated;
            };
            popUpWindow.Closed += popupClosed;
        }

        private bool _isHandlingException = false;

        private async void App_DispatcherUnhandledExceptionAsync(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
        
            if (_isHandlingException)
                return;
        
            _isHandlingException = true;

            SpecialUserNotificationInfo notification = SpecialExceptionUserNotifications.FindSpecialException(e.Exception);
            if (notification != null)
            {
                await Current.Dispatcher.InvokeAsync(() =>
                {
                    var dialogService = ContainerLocator.Current.Resolve<IMessageBoxService>();
                    dialogService.ShowError(notification.UserMsg, notification.Caption);
                });
                _isHandlingException = false;
                return;
            }

            //general exceptions that have not been caught before are recorded in the log
            //and the app is shut down.
            try
            {
                await NordenixLogHelper.LogForDiagnosticsAsync(e.Exception, "Uncaught exception-App Crashes", false);
            }
            catch
            { }
            Current.Shutdown();
        }

        #endregion Private Methods
    }
}
