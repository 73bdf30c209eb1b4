/*
 * Boots the WPF application on Prism with a Unity container. The constructor runs the
 * second-instance check and license registration first, then hooks the UI-thread, app-domain and
 * unobserved-task exception events, registers an NLog layout renderer, sets the working directory
 * and initializes shared resources. Prism then fills the container in RegisterTypes and builds the
 * shell in CreateShell, which stores MainWindow in a static field that BindPopupToMainWindow
 * relies on. Each exception handler first looks for a known exception and shows its message
 * through the container's IMessageBoxService; any other exception is logged with log files copied
 * to the error log, and only the UI-thread handler then shuts the app down.
 */
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.CoreUtils.ErrorHandling;
using Zalbezo.CoreUtils;
using Zalbezo.CoreUtils.Services.Implementation;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.CoreUtils.Stim;
using Nordenix.Common.WPF.Services;
using Nordenix.GenesisSleep.WPF.Docking;
using Nordenix.GenesisSleep.WPF.Interfaces;
using Nordenix.GenesisSleep.WPF.Services;
using Nordenix.GenesisSleep.WPF.Views;
using Nordenix.Common.WPF.Interfaces;
using Zalbezo.Common.WPF.Services;
using Zalbezo.Common.WPF.Helpers;
using Nordenix.Common.Scenarios.Controllers;
using Nordenix.Common.WPF.Models;
using NLog.LayoutRenderers;
using Prism.Ioc;
using Prism.Unity;
using Syncfusion.Licensing;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Zalbezo.CascadeProcessing.Contracts;

namespace Nordenix.GenesisSleep.WPF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : PrismApplication
    {
        #region Members

        /// <summary>
        /// Created in _application_Startup and kept for the app's lifetime.
        /// </summary>
        SecondInstancePrevent _instancePrevent;

        /// <summary>
        /// Static so that the static BindPopupToMainWindow can reach the shell; it stays null until
        /// CreateShell has run, and binding a popup before then throws when subscribing to
        /// Activated.
        /// </summary>
        static MainWindow _mainWindow;

        #endregion

        #region Application Startup - Registering license keys MUST be the VERY first thing most early

        /// <summary>
        /// Called first in the constructor, so the instance check and both license registrations
        /// happen before any handler, container or window exists.
        /// </summary>
        void _application_Startup()
        {
            _instancePrevent = new SecondInstancePrevent("{GenesisSleepGUID1}", "{GenesisSleepGUID2}", this);
            _instancePrevent.CheckSecondInstance();

            global::Arction.Wpf.Charting.LightningChart.SetDeploymentKey("YOUR_LIGHTNINGCHART_DEPLOYMENT_KEY");

            // Registered before any Syncfusion control is created, including MainWindow, which
            // turns on Syncfusion skinning in its constructor.
            SyncfusionLicenseProvider.RegisterLicense(SyncfusionLicences.GetActiveLicenseKey());
        }
        #endregion Application Startup-  - Registering license keys MUST be the VERY first thing

        #region Startup Simulating License

        /// <summary>
        /// Picks the device registered for IGenesisSleepAPI in RegisterTypes; true gives
        /// GenesisSleepAPISim, false the real device. Read once, when the container is built.
        /// </summary>
        public static bool SimulateGenesisSleepDevice
        {
            // Fixed at false, so the container always gets the real device API; choosing the
            // simulator means changing this getter.
            get { return false; }
        }


        #endregion Startup Simulating License

        #region Construction and Application Global Exception Handling
        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        public App()
        {
            // Order matters: the instance check and licenses come before the exception hooks and
            // the working-directory change in _applicationSetup.
            _application_Startup();

            _applicationSetup();
        }

        void _applicationSetup()
        {
            global::Arction.Wpf.Charting.LightningChart.SetDeploymentKey("YOUR_LIGHTNINGCHART_DEPLOYMENT_KEY");

            // Covers exceptions thrown on the UI thread.
            DispatcherUnhandledException += App_DispatcherUnhandledExceptionAsync;

            // Makes ${buildConfiguration} usable in NLog layouts.
            LayoutRenderer.Register<BuildConfigLayoutRenderer>("buildConfiguration");

            SyncfusionLicenseProvider.RegisterLicense(SyncfusionLicences.GetActiveLicenseKey());

            // set exe working folder to executable root path, otherwise hosting and accessing files (reports image etc) will fail
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            CommonAppResourcesController.InitializeApp("GenesisSleep");

            // Covers exceptions from threads other than the UI dispatcher.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledExceptionAsync;
            // Covers faulted tasks whose exception nobody observed.
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskExceptionAsync;
        }

        #endregion

        #region App Crash Exception handler

        async void TaskScheduler_UnobservedTaskExceptionAsync(object sender, UnobservedTaskExceptionEventArgs e)
        {
            var notification = SpecialExceptionUserNotifications.FindSpecialException(e.Exception);
            if (notification != null)
            {
                // This event is raised off the UI thread, so the message box is queued onto the
                // dispatcher; InvokeAsync returns at once without waiting for it.
                Application.Current.Dispatcher.InvokeAsync(() =>
                    Container.Resolve<IMessageBoxService>()
                        .ShowError(notification.UserMsg, notification.Caption));
                return;
            }

            await
                NordenixLogHelper.LogForDiagnosticsAsync(e.Exception, "TaskScheduler_UnobservedTaskException",
                    bCopyLogFilesToErrorLog: true);
        }

        /// <summary>
        /// Kept synchronous: once this handler returns the runtime may end the process, so the
        /// message box and the logging must both finish before it returns.
        /// </summary>
        void CurrentDomain_UnhandledExceptionAsync(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // If ExceptionObject is not an Exception the cast throws, and the catch below logs
                // that cast failure instead.
                var notification = SpecialExceptionUserNotifications.FindSpecialException((Exception)e.ExceptionObject);
                if (notification != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                        Container.Resolve<IMessageBoxService>()
                            .ShowError(notification.UserMsg, notification.Caption));
                    return;
                }

                // Task.Run moves the async logging to the thread pool and GetResult blocks this
                // handler until it completes.
                Task.Run(() => NordenixLogHelper.LogForDiagnosticsAsync((Exception)e.ExceptionObject,
                    "CurrentDomain_UnhandledException", bCopyLogFilesToErrorLog: true)).GetAwaiter().GetResult();
            }
            catch (Exception exceptionNew)
            {
                // Any failure inside the try, such as in the lookup or the message box, is logged
                // here the same way.
                Task.Run(() => NordenixLogHelper.LogForDiagnosticsAsync(exceptionNew, "CurrentDomain_UnhandledException",
                    bCopyLogFilesToErrorLog: true)).GetAwaiter().GetResult();
            }
        }

        //------------------------------------------------------------------------------------------
        /// <summary>
        /// Handle uncaught exceptions
        /// </summary>
        /// <param name="sender">ignored</param>
        /// <param name="e">ignored</param>
        //------------------------------------------------------------------------------------------
        async void App_DispatcherUnhandledExceptionAsync(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF's default crash, so a known exception only
            // shows a message and the app keeps running; other exceptions reach the explicit
            // Shutdown below.
            e.Handled = true;
            var notification = SpecialExceptionUserNotifications.FindSpecialException(e.Exception);
            if (notification != null)
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                    Container.Resolve<IMessageBoxService>()
                        .ShowError(notification.UserMsg, notification.Caption));
                return;
            }

            // Awaited so the log and copied files are written before Shutdown runs.
            await NordenixLogHelper.LogForDiagnosticsAsync(e.Exception, "Uncaught exception-App Crashes",
                bCopyLogFilesToErrorLog: true);
            Application.Current.Shutdown();
        }

        #endregion

        #region Create Shell

        /// <summary>
        /// Prism calls this after RegisterTypes, so resolving through the container lets MainWindow
        /// get its dependencies injected.
        /// </summary>
        protected override Window CreateShell()
        {
            _mainWindow = Container.Resolve<MainWindow>();
            return _mainWindow;
        }

        #endregion

        #region Register Types

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registers one shared CommonSettingsService instance under ICommonSettingsService.
            containerRegistry.RegisterManySingleton<CommonSettingsService>(typeof(ICommonSettingsService));

            // Each registration below is a singleton, so every resolve, including those in the
            // exception handlers, returns the same instance.
            containerRegistry.RegisterSingleton(typeof(IMessageBoxService), typeof(ZalbezoWpfMessageBoxService));
            containerRegistry.RegisterSingleton(typeof(IGenesisSleepSettingsService), typeof(GenesisSleepSettingsService));
            containerRegistry.RegisterSingleton(typeof(IBusyIndicatorService), typeof(BusyIndicatorService));
            containerRegistry.RegisterSingleton(typeof(IAppService), typeof(GenesisSleepAppService));
            containerRegistry.RegisterSingleton(typeof(IMailService), typeof(MailService));
            containerRegistry.RegisterSingleton(typeof(IDockingLayout), typeof(DockingLayout));

            //Emulator decisive in Code
            containerRegistry.RegisterSingleton(
                typeof(IGenesisSleepAPI),
                SimulateGenesisSleepDevice
                    ? typeof(GenesisSleepAPISim)
                    : typeof(global::Zalbezo.Common.Devices.Minozo.GenesisSleepAPI));

            containerRegistry.RegisterSingleton(typeof(Nordenix.Common.Scenarios.Interfaces.IVersionService),
                typeof(GenesisSleepVersionService));
        }

        #endregion Register Types

        #region Bind Popup to MainWindow

        /// <summary>
        /// bind pop up window to this parent window
        /// (close with it and event handling relations)
        /// </summary>
        /// <param name="popUpWindow"></param>
        static public void BindPopupToMainWindow(Window popUpWindow)
        {
            // Not kept above other applications; instead the Activated handler brings the popup
            // forward whenever the main window is activated.
            popUpWindow.Topmost = false;

            EventHandler activatedHandler = delegate (object sender, EventArgs e) { popUpWindow?.Activate(); };
            // Declared as null first so that the delegate can refer to itself when unsubscribing.
            EventHandler closedHandler = null;
            closedHandler = delegate (object sender, EventArgs e)
            {
                if (popUpWindow != null)
                    popUpWindow.Closed -= closedHandler;
                // Detaching here stops the main window from activating a closed popup and from
                // holding a reference to it.
                _mainWindow.Activated -= activatedHandler;
            };

            _mainWindow.Activated += activatedHandler;

            popUpWindow.Closed += closedHandler;
        }

        #endregion
    }
}
