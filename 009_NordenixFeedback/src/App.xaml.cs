/*
 * Prism application bootstrap for the Feedback program. The constructor attaches global exception
 * handlers, registers library licenses, sets the working directory and initializes app resources.
 * Prism then calls RegisterTypes to fill the container, mostly with singleton services plus a
 * database context created on each resolve, and CreateShell to check the license and build the
 * main window. The shell is kept in a static field so BindPopupToMainWindow can tie popup windows
 * to it. Dispatcher, AppDomain and unobserved task exceptions each have a handler: recognized
 * exceptions get a message box through IMessageBoxService, others are logged, and an unrecognized
 * dispatcher exception shuts the application down.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

using Nordenix.CoreUtils.ErrorHandling;
using Nordenix.Common.License;
using Zalbezo.CoreUtils.Services.Interfaces;

using NLog.LayoutRenderers;
using Syncfusion.Licensing;
using Zalbezo.CoreUtils;
using Prism.Ioc;
using Prism.Unity;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.WPF.Services;
using Zalbezo.Common.WPF.Services;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using MelroTor.Persistence.Interfaces;
using MelroTor.Presenter.Interfaces;
using MelroTor.Persistence.Services;
using Nordenix.Feedback.Controllers;
using Nordenix.Feedback.Interfaces;
using Zalbezo.Common.Devices.Nordenix;
using Nordenix.Common.Scenarios.Implementations;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models;
using Zalbezo.CoreUtils.Services.Implementation;
using Nordenix.CoreUtils.Devices;
using MelroTor.Persistence.Initializers;
using Nordenix.Feedback.Services;
using Nordenix.Feedback.Views;
using Nordenix.Common.Scenarios.Controllers;
using MelroTor.Persistence;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Feedback.Docking;
using Prism.Services.Dialogs;
using Nordenix.Feedback.ViewModels;

namespace Nordenix.Feedback
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Set by CreateShell; BindPopupToMainWindow dereferences it, so popups can only be bound
        /// after the shell has been created.
        /// </summary>
        private static MainWindow? _mainWindow;

        /// <summary>
        /// Re-entrancy guard for the dispatcher handler: while it is true, further dispatcher
        /// exceptions are marked handled and dropped with no notification or logging.
        /// </summary>
        private bool _isHandlingException = false;

        /// <summary>
        /// Chooses which INordenixGetConnections is registered; being constant false, the real
        /// connection class is always used.
        /// </summary>
        public static bool SimulateNFDevices => false;

        /// <summary>
        /// Runs before Prism's startup sequence, so the handlers and licenses are in place before
        /// RegisterTypes and CreateShell run.
        /// </summary>
        public App()
        {
            ApplicationSetup();
        }


        protected override void OnStartup(StartupEventArgs e)
        {
            // Restoring the working directory to the EXE location makes
            // relative paths land where the rest of the app expects them.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // base.OnStartup starts Prism's initialization, which calls RegisterTypes and then
            // CreateShell, so both run with the directory already set.
            base.OnStartup(e);
        }


        #region app events

        //this causes whole app shut down... (shutsdown if main window is closed)
        protected override Window CreateShell()
        {
            // Both services come from the registrations in RegisterTypes; ILicenseService resolves
            // to FeedbackLicenseService.
            var licenseService = Container.Resolve<ILicenseService>();
            var messageService = Container.Resolve<IMessageBoxService>();
            // When activation is missing, the user is warned and shutdown is requested; the main
            // window is still resolved and returned below.
            if (!licenseService.IsLicenseActivated)
            {
                messageService.ShowWarning("Feedback license is not found. Please request license from suite application", "License Error");
                Current.Shutdown();
            }
            _mainWindow = Container.Resolve<MainWindow>();
            return _mainWindow;
        }

        /// <summary>
        /// Keeps a non-topmost popup in front of the main window: each time the main window is
        /// activated, the popup is activated too. Both handlers are removed when the popup closes,
        /// so a closed popup is not reactivated and the main window keeps no reference to it.
        /// </summary>
        public static void BindPopupToMainWindow(Window popUpWindow)
        {
            popUpWindow.Topmost = false;
            // when main window gets focus and popup dialog exists bring it to front front
            EventHandler mainActivatedHandler = (sender, e) => popUpWindow?.Activate();
            _mainWindow.Activated += mainActivatedHandler;
            // Declared as null first so the lambda assigned below can refer to itself and
            // unsubscribe on the first Closed event.
            EventHandler popClosedHandler = null;
            popClosedHandler = (sender, e) =>
            {
                if (popUpWindow != null)
                {
                    popUpWindow.Closed -= popClosedHandler;
                }
                _mainWindow.Activated -= mainActivatedHandler;

            };
            popUpWindow.Closed += popClosedHandler;
        }

        #endregion

        #region register container

        /// <summary>
        /// Prism calls this once during startup. Every registration here is a singleton except the
        /// database context, which RegisterDBContext registers per resolve.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // This comes first because RegisterDBContext resolves ICommonSettingsService while
            // registrations are still being made in this same pass.
            containerRegistry.RegisterManySingleton<CommonSettingsService>(typeof(IBaseSettingsService), typeof(ICommonSettingsService));
            containerRegistry.RegisterSingleton<IBusyIndicatorService, BusyIndicatorService>();
            containerRegistry.RegisterSingleton<IMessageBoxService, ZalbezoWpfMessageBoxService>();
            containerRegistry.RegisterSingleton<IDockingLayout, FeedbackDockingLayout>();
            containerRegistry.RegisterSingleton(typeof(INordenixGetConnections),
                    SimulateNFDevices ? typeof(NordenixGetSimConnections) : typeof(NordenixGetConnections));
            containerRegistry.RegisterSingleton<FeedbackToolbarsManager, FeedbackToolbarsManager>();

            // The concrete type and each interface share one singleton instance.
            containerRegistry.RegisterManySingleton<FeedbackAppService>(typeof(IAppService), typeof(IFeedbackAppService));

            containerRegistry.RegisterSingleton<ILicenseLocator, FeedbackLicenseLocator>();
            containerRegistry.RegisterSingleton<ILicenseService, FeedbackLicenseService>();

            containerRegistry.RegisterSingleton<IDeviceService, FeedbackDeviceService>();
            containerRegistry.RegisterManySingleton<FeedbackRecordingService>(typeof(IRecordingService), typeof(IFeedbackRecordingService));

            containerRegistry.RegisterManySingleton<FeedbackDataProcessingService>(typeof(IDataProcessingService), typeof(IFeedbackDataProcessingService));

            containerRegistry.RegisterManySingleton<FeedbackDocumentService>(typeof(IDocumentService), typeof(IFeedbackDocumentService));

            containerRegistry.RegisterSingleton<ITimeTracker, FeedbackTimeTrackingService>();

            containerRegistry.RegisterSingleton<IWebService, WebServiceBase>();
            containerRegistry.RegisterSingleton<IMailService, MailService>();
            //Database operations
            containerRegistry.RegisterSingleton<IPatientService, PatientService>();


            containerRegistry.RegisterSingleton<IVideoRecorderService, NFVideoRecorderService>();
            containerRegistry.RegisterSingleton<IVersionService, SuiteVersionService>();
            containerRegistry.RegisterSingleton<IMediaService, MediaService>();
            containerRegistry.RegisterSingleton<INFBProtocolService, XmlNFBProtocolService>();

            containerRegistry.RegisterSingleton<IDatabaseInitializer, DatabaseInitializer>();
            RegisterDBContext(containerRegistry);
        }

        /// <summary>
        /// Registers ContextFactory as a singleton and MelroTorDBContext as per-resolve, so each
        /// resolve asks the factory for a new context on the SQLite file path. The settings service
        /// is resolved once, here during registration. The lambda captures that instance and reads
        /// SQLLiteFilePath from it at each resolve.
        /// </summary>
        private static void RegisterDBContext(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<ContextFactory>();
            var settingService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
            containerRegistry.Register<MelroTorDBContext>((provider) =>
            {
                var dbContextFactory = provider.Resolve<ContextFactory>();
                return dbContextFactory.CreateApplicationDbContext(settingService.SQLLiteFilePath);
            });

        }
        #endregion

        #region app setup
        /// <summary>
        /// Called from the constructor. The three exception handlers are attached before the
        /// third-party license registration and the resource initialization that follow.
        /// </summary>
        private void ApplicationSetup()
        {
            DispatcherUnhandledException += App_DispatcherUnhandledExceptionAsync;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledExceptionAsync;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskExceptionAsync;
            global::Arction.Wpf.Charting.LightningChart.SetDeploymentKey("YOUR_LIGHTNINGCHART_DEPLOYMENT_KEY");

            //for custom logging
            LayoutRenderer.Register<BuildConfigLayoutRenderer>("buildConfiguration");

            SyncfusionLicenseProvider.RegisterLicense(SyncfusionLicences.GetActiveLicenseKey());

            // Set before the resource controllers initialize, so any relative paths they use
            // resolve against the executable's folder; OnStartup sets it again later.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // Common resources are initialized with the Feedback app name before the
            // Feedback-specific resources are initialized.
            CommonAppResourcesController.InitializeApp(FeedbackAppResourcesController.AppName);
            FeedbackAppResourcesController.InitializeApp();
        }

        /// <summary>
        /// An async void handler. A recognized exception is shown on the UI thread without waiting
        /// for the dialog; any other exception is awaited into the diagnostics log.
        /// </summary>
        private async void TaskScheduler_UnobservedTaskExceptionAsync(object? sender, UnobservedTaskExceptionEventArgs e)
        {
            var notification = SpecialExceptionUserNotifications.FindSpecialException(e.Exception);
            if (notification != null)
            {
                // InvokeAsync marshals to the UI thread, because this event can be raised from a
                // non-UI thread such as the finalizer; the discard means the handler does not wait
                // for the box.
                _ = Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    Container.Resolve<IMessageBoxService>().ShowError(notification.UserMsg, notification.Caption);

                });
            }
            else
            {
                await NordenixLogHelper.LogForDiagnosticsAsync(e.Exception, "TaskScheduler_UnobservedTaskException");
            }
        }
        /// <summary>
        /// The runtime still terminates after this event, so the logging is waited for here.
        /// </summary>
        private void CurrentDomain_UnhandledExceptionAsync(object? sender, UnhandledExceptionEventArgs e)
        {
            // Any failure while classifying the exception or showing the notification is caught
            // and logged in the catch below.
            try
            {

                var notification = SpecialExceptionUserNotifications.FindSpecialException((Exception)e.ExceptionObject);
                if (notification != null)
                {
                    // Invoke blocks until the message box call has completed on the UI thread, so
                    // the dialog is dealt with before this handler returns.
                    Application.Current.Dispatcher.Invoke(()
                        => Container.Resolve<IMessageBoxService>().ShowError(notification.UserMsg, notification.Caption));
                }
                else
                {
                    // Task.Run moves the async logging onto the thread pool, so blocking with
                    // GetResult waits for it without needing this thread's synchronization
                    // context.
                    Task.Run(() => NordenixLogHelper.LogForDiagnosticsAsync((Exception)e.ExceptionObject, "CurrentDomain_UnhandledException")).GetAwaiter().GetResult();
                }
            }
            catch (Exception ex)
            {
                Task.Run(() => NordenixLogHelper.LogForDiagnosticsAsync(ex, "CurrentDomain_UnhandledException")).GetAwaiter().GetResult();
            }
        }


        /// <summary>
        /// Called by MainWindow's Closed handler just before Environment.Exit. The body is empty,
        /// so the call has no effect.
        /// </summary>
        public static void ApplicationCloses()
        {
        }
        /// <summary>
        /// Every dispatcher exception is marked handled so WPF does not terminate on it. A
        /// recognized one is shown as a message box and the app keeps running; any other is logged
        /// and the app is shut down.
        /// </summary>
        private async void App_DispatcherUnhandledExceptionAsync(object? sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true; //we have handled it do not show crash in NordenixLogHelper.LogForDiagnosticsAsync
            // A second exception that arrives while one is being handled is dropped, including one
            // thrown by the dialog or by the logging.
            if (_isHandlingException)
            {
                return;
            }

            // Reset once a known exception has been shown; the other path shuts the app down.
            _isHandlingException = true;

            var notification = SpecialExceptionUserNotifications.FindSpecialException(e.Exception);
            if (notification != null)
            {

                _ = Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // The finally clears the guard even if showing the box throws, so later
                    // exceptions are processed again.
                    try
                    {
                        Container.Resolve<IMessageBoxService>().ShowError(notification.UserMsg, notification.Caption);
                    }
                    finally
                    {
                        _isHandlingException = false;
                    }
                });

            }
            else
            {
                // A logging failure is swallowed so that the shutdown below still runs.
                try
                {
                    await NordenixLogHelper.LogForDiagnosticsAsync(e.Exception, "Uncaught exception-App Crashes");
                }
                catch
                {
                }

                Application.Current.Shutdown();
            }
        }

        #endregion


    }
}
