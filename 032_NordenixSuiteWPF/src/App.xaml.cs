using Zalbezo.Common.Matlab;
using Zalbezo.Common.WPF.Helpers;
using Zalbezo.Common.WPF.Services;
using Zalbezo.CoreUtils;
using Zalbezo.CoreUtils.Helpers;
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
using MelroTor.WPF.Interfaces;
using MelroTor.WPF.Services;
using Nordenix.Suite.WPF.Controllers;
using Nordenix.Suite.WPF.Services;
using Prism.Ioc;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using Arction.Wpf.Charting;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.Devices.Nordenix;

namespace Nordenix.Suite.WPF;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Prism.Unity.PrismApplication
{
    #region Fields

    private SecondInstancePrevent _instancePrevent;
    private static MainWindow _mainWindow;

    /// <summary>
    /// Argument passed to the redirected instance.
    /// </summary>
    private const string ConsoleOutputRedirectedArgument = "--console-output-redirected";

    /// <summary>
    /// Log name passed to the redirected instance launcher.
    /// </summary>
    private const string SuiteLogName = "NFSuite";

    #endregion

    #region Properties

    /// <summary>
    /// Simulate the NF devices or not
    /// </summary>
    public static bool SimulateNFDevices { get; } = false;

    /// <summary>
    /// Flag to indicate that we are currently handling an exception. It prevents 'hanging' this application if another
    /// exception occurs while we are trying to handle an exception.
    ///
    /// Currently, I've not seen any issue with this 'hanging' of this app, but it is a good idea to keep this flag to
    /// protect against it. The risk here is this app terminating w/o the user seeing any error message. I'm not sure
    /// how the risk relates to the risk of this app hanging, but since the hanging has not been seen in this code,
    /// we will favor the chance of this app terminating without the user seeing an error message, which could lead to
    /// the user thinking this app has a bug that created an exception....and the app terminates, because the user
    /// can only see the exception if we log it or show it in a TraceLogViewer.
    /// </summary>
    private bool _isHandlingException = false;

    #endregion

    #region Constructors

    public App()
    {
        this._applicationSetup();
    }

    /// <summary>
    /// Application setup code: called from the constructor so that any work the process needs to do before its window,
    /// Prism shell, or other Application-level services come up is centralised here. When the process was started
    /// without arguments and without a debugger, the current exe is re-launched as a redirected child process
    /// and this process exits.
    /// </summary>
    private void _applicationSetup()
    {
        // The redirection check runs first, so the original process exits before any handler,
        // instance guard or licence registration is set up. Only the relaunched child does that
        // work.
        if (_startedWithRedirectedConsoleOutput())
        {
            // Exit the original process immediately. Environment.Exit, not Application.Shutdown, because
            // we can be inside the constructor before any window exists.
            Environment.Exit(0);
        }

        // The handlers are attached before the second-instance check and licence registration, so
        // failures in those steps reach them.
        this.DispatcherUnhandledException += App_DispatcherUnhandledExceptionAsync;
        AppDomain.CurrentDomain.UnhandledException += this.CurrentDomain_UnhandledExceptionAsync;
        TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskExceptionAsync;
        // Runs after redirection, so the check happens in the process that stays alive rather than
        // in the launcher that exits.
        this._instancePrevent = new SecondInstancePrevent("{NFSuiteGUID1}", "{NFSuiteGUID2}", this);
        this._instancePrevent.CheckSecondInstance();
        LightningChart.SetDeploymentKey("<LIGHTNINGCHART_DEPLOYMENT_KEY>");

        // Register the custom BuildConfigLayoutRenderer with NLog so it's available when the logger is configured
        NLog.LayoutRenderers.LayoutRenderer.Register<BuildConfigLayoutRenderer>("buildConfiguration");
        // Licences are registered in the constructor, before the Prism shell or any chart or
        // Syncfusion control is created.
        Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense(SyncfusionLicences.GetActiveLicenseKey());

        // Set the current directory to the application base path so that native DLLs (emotiv, riva, enobio32, etc.)
        // are found by the OS during P/Invoke.
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

        // Uses the application's base directory set just above, so any relative paths it resolves
        // point next to the executable.
        CommonAppResourcesController.InitializeApp(SuiteAppResourcesController.AppName);
    }

    /// <summary>
    /// Decides whether this process should hand over to a redirected instance:
    /// <list type="bullet">
    ///   <item>Returns <c>false</c> if any command-line arguments were provided.</item>
    ///   <item>Returns <c>false</c> if a debugger is attached.</item>
    ///   <item>Returns <c>false</c> if the process path is unknown.</item>
    ///   <item>Otherwise launches the current exe with <c>--console-output-redirected</c> and returns <c>true</c>,
    ///         which causes the caller to exit this process. If launch fails, returns <c>false</c> so the
    ///         original process can run normally.</item>
    /// </list>
    /// </summary>
    /// <returns><c>true</c> when the original process should exit immediately after this call.</returns>
    private static bool _startedWithRedirectedConsoleOutput()
    {
        // The relaunched child receives the redirect argument, so it sees more than one argument
        // and does not relaunch itself again. Any other argument also skips redirection.
        if (Environment.GetCommandLineArgs().Length > 1)
        {
            return false;
        }

        if (Debugger.IsAttached)
        {
            return false;
        }

        string processPath = Environment.ProcessPath;
        if (string.IsNullOrEmpty(processPath))
        {
            return false;
        }

        try
        {
            RedirectedProcessLauncher.Start(
                processPath,
                ConsoleOutputRedirectedArgument,
                SuiteLogName);
            // Returning true makes the constructor call Environment.Exit, so this only happens
            // once the child process was started without throwing.
            return true;
        }
        catch (Exception)
        {
            // Couldn't start the redirected instance. Run the original process normally so the
            // user still gets the app.
            return false;
        }
    }
    #endregion

    /// <summary>
    /// The MATLAB check runs after base.OnInitialized, once the shell exists, so its dialogs can
    /// appear over the main window.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();

        // MATLAB runtime version check. Informs the user only; the license is not invalidated.
        _checkMatlab();
    }

    /// <summary>
    /// A system-defined method that returns the main window or shell for the Prism application.
    /// </summary>
    /// <returns>The instance of the main window.</returns>
    protected override Window CreateShell()
    {
        // The window is kept in a static field so BindPopupToMainWindow can attach to it. Calling
        // that method before the shell is created would dereference null.
        _mainWindow = Container.Resolve<MainWindow>();
        return _mainWindow;
    }

    /// <summary>
    /// Checks which MATLAB Runtime version (if any) is installed and prompts the user accordingly.
    /// </summary>
    private void _checkMatlab()
    {
        var messageBoxService = Container.Resolve<IMessageBoxService>();

        // The newest runtime is checked first. When it is found, nothing is shown, even if the
        // older runtime is also installed.
        if (MatlabRuntimeDetector.FindRuntime2026A() != null)
        {
            return;
        }
        else
        {
            // An older runtime produces a migration prompt. No runtime at all produces the install
            // prompt in the else branch. Both only inform the user and never stop startup.
            if (MatlabRuntimeDetector.FindRuntime2024A() != null)
            {
                // 2024A installed — warn users that 2026A is required.
                if (messageBoxService.ShowOkCancel("NF Suite is migrating from MATLAB Runtime 2024A to 2026A."
                    + " Please upgrade your runtime to 2026A from this link: \n\n    "
                    + "https://www.mathworks.com/products/compiler/matlab-runtime.html "
                    + "\n\nAfter you install 2026A, you can uninstall 2024a. "
                    + "Runtime 2024A support will end on 31 December 2026)\n\n"
                    + "Do you want to download 2026A now?",
                    "MATLAB Runtime Information",
                    Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Question,
                    new string[] { "Yes", "No" },
                    640d,
                    480d) == Zalbezo.Common.DataTypes.Enums.CustomDialogResults.OK)
                {
                    // UseShellExecute is required in .NET for a URL to open in the default
                    // browser. Without it, Process.Start treats the string as an executable path
                    // and throws.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = "https://ssd.mathworks.com/supportfiles/downloads/R2026a/Release/4/deployment_files/installer/complete/win64/MATLAB_Runtime_R2026a_Update_4_win64.zip",
                        UseShellExecute = true,
                    });
                }
            }
            else
            {
                // No MATLAB Runtime installed at all.
                if (messageBoxService.ShowOkCancel("Most advanced analysis functions require MATLAB runtime and EEGLAB.\n"
                    + "Please install MATLAB Runtime R2026a (26.1) 64 - bit from the following link and then restart your computer. \n\n    "
                    + @"https://www.mathworks.com/products/compiler/matlab-runtime.html "
                    + "\n\nNote: You can still record EEG and conduct power analysis without MATLAB Runtime.\n\n"
                    + "Do you want to download MATLAB Runtime now?",
                    "MATLAB Runtime Information",
                    Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Question,
                    new string[] { "Yes", "No" },
                    640d,
                    480d) == Zalbezo.Common.DataTypes.Enums.CustomDialogResults.OK)
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = "https://ssd.mathworks.com/supportfiles/downloads/R2026a/Release/4/deployment_files/installer/complete/win64/MATLAB_Runtime_R2026a_Update_4_win64.zip",
                        UseShellExecute = true,
                    });
                }
            }
        }
    }

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // Services
        containerRegistry.RegisterSingleton(typeof(IMessageBoxService), typeof(ZalbezoWpfMessageBoxService));
        containerRegistry.RegisterSingleton(typeof(ILicenseLocator), typeof(Nordenix.Suite.WPF.Services.LicenseLocator));
        containerRegistry.RegisterSingleton(typeof(ILicenseService), typeof(SuiteLicenseService));
        // RegisterManySingleton maps both interfaces to the same CommonSettingsService instance,
        // so base and common settings share one state.
        containerRegistry.RegisterManySingleton(typeof(CommonSettingsService), typeof(IBaseSettingsService), typeof(ICommonSettingsService));

        containerRegistry.RegisterSingleton(typeof(IBusyIndicatorService), typeof(BusyIndicatorService));
        containerRegistry.RegisterSingleton(typeof(IAppService), typeof(SuiteAppService));
        containerRegistry.RegisterSingleton(typeof(IDeviceService), typeof(DeviceService));
        // Chosen once when the container is built. SimulateNFDevices is a get-only static property
        // initialised to false, so the real connections type is always registered.
        containerRegistry.RegisterSingleton(typeof(INordenixGetConnections), SimulateNFDevices ? typeof(NordenixGetSimConnections) : typeof(NordenixGetConnections));
        containerRegistry.RegisterSingleton(typeof(IMailService), typeof(MailService));
        containerRegistry.RegisterSingleton(typeof(ITimeTracker), typeof(SuiteTimeTrackingService)); // must be assigned before this.CreateShell();
        containerRegistry.RegisterSingleton(typeof(IWebService), typeof(WebServiceBase));
        containerRegistry.RegisterSingleton(typeof(IDataProcessingService), typeof(DataProcessingService));
        // Both recording interfaces resolve to a single EEGRecordingService instance.
        containerRegistry.RegisterManySingleton(typeof(EEGRecordingService), typeof(IRecordingService), typeof(IEEGRecordingService));
        containerRegistry.RegisterSingleton(typeof(IDocumentService), typeof(DocumentService));
        containerRegistry.RegisterSingleton(typeof(IFeedbackDocumentServiceBase), typeof(FeedbackDocumentServiceBase));
        containerRegistry.RegisterSingleton(typeof(IPatientService), typeof(PatientService));
        containerRegistry.RegisterSingleton(typeof(IVideoRecorderService), typeof(NFVideoRecorderService));
        containerRegistry.RegisterSingleton(typeof(IVersionService), typeof(SuiteVersionService));
        containerRegistry.RegisterSingleton(typeof(INFBProtocolService), typeof(XmlNFBProtocolService));
        containerRegistry.RegisterSingleton(typeof(IAIHttpWorkflow), typeof(AIHttpBundledWorkflowDurable));
        containerRegistry.RegisterSingleton(typeof(IDatabaseInitializer), typeof(DatabaseInitializer));
        containerRegistry.RegisterSingleton(typeof(IPatientDatabaseBackupService), typeof(PatientDatabaseBackupService));
        containerRegistry.RegisterSingleton(typeof(IMatlabRuntimeService), typeof(MatlabRuntimeService));

        RegisterDBContext(containerRegistry);
    }

    private static void RegisterDBContext(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterSingleton<ContextFactory>();
        // The settings service is resolved while types are still being registered, so
        // ICommonSettingsService must already be registered above. Its SQLite path is captured
        // once and reused for every context.
        var settingService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
        // Registered as transient rather than singleton, so each resolve gets a new context built
        // from the factory singleton.
        containerRegistry.Register<MelroTorDBContext>(provider => provider.Resolve<ContextFactory>().CreateApplicationDbContext(settingService.SQLLiteFilePath));
    }

    /// <summary>
    /// Let this Pop Up window stay on top of all other apps.
    /// </summary>
    /// <param name="popUpWindow">Pop Up window object.</param>
    public static void BindPopupToMainWindow(Window popUpWindow)
    {
        // Ensure that this pop up window appears on the top of all other apps
        popUpWindow.Topmost = false;

        // to show the window on top
        void ActivatedAction(object sender, EventArgs e)
        {
            popUpWindow?.Activate();
        }
        // Each time the main window is activated, the popup is brought forward as well. This keeps
        // the popup above the main window without making it Topmost.
        _mainWindow.Activated += ActivatedAction;

        // ref: https://stackoverflow.com/questions/3725781/move-a-child-window-when-the-main-window-moves
        void ClosedAction(object sender, EventArgs e)
        {
            if (popUpWindow != null)
            {
                // Both handlers are removed when the popup closes. Otherwise the main window's
                // Activated event would keep the closed popup alive and keep trying to activate
                // it.
                popUpWindow.Closed -= ClosedAction;
            }

            _mainWindow.Activated -= ActivatedAction;
        }
        popUpWindow.Closed += ClosedAction;
    }

    #region UNHANDLED EXCEPTIONS

    /// <summary>
    /// all uncaught exceptions that occur on a task can be handled by this method.
    ///
    /// https://stackoverflow.com/questions/54175378/visual-studio-break-when-check-for-uncaught-task-exceptions?noredirect=1&lq=1
    ///
    /// When we don't register to this event, and an `unobserved exception` is raised you will get VS or .NET runtime telling you
    /// that this exception was raised and not observed. It may cause the task exception to fail silently and if you use the Unit test
    /// courtesy it will catch the exception and crash the test host process
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void TaskScheduler_UnobservedTaskExceptionAsync(
        object sender,
        UnobservedTaskExceptionEventArgs e)
    {
        // Known exceptions are shown to the user instead of being logged. This handler never marks
        // the exception as observed.
        var notification = SpecialExceptionUserNotifications.FindSpecialException(e.Exception);

        if (notification != null)
        {
            // Show special message to user
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var msgBox = Container.Resolve<IMessageBoxService>();
                msgBox.ShowError(notification.UserMsg, notification.Caption);
            });
            return;
        }

        // Because this handler is async void, anything thrown by the logging call is rethrown
        // outside any catch.
        await NordenixLogHelper.LogForDiagnosticsAsync(
            e.Exception,
            "TaskScheduler_UnobservedTaskException");
    }

    /// <summary>
    /// Handles any unhandled exceptions that occur within the current application domain. This method is typically
    /// used to log or review exceptions that were not caught elsewhere in the code.
    /// </summary>
    /// <remarks>This method should be registered as the handler for the UnhandledException event of the
    /// current AppDomain. It is recommended to use this handler only for logging or diagnostic purposes, as the
    /// application may be in an unstable state after an unhandled exception.</remarks>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CurrentDomain_UnhandledExceptionAsync(
        object sender,
        UnhandledExceptionEventArgs e)
    {
        // Failures inside this handler are caught and logged, but the runtime still terminates the
        // process after a non-terminating-false UnhandledException.
        try
        {
            // ExceptionObject need not be an Exception. The cast then yields null, which is passed
            // on to both the lookup and the logger.
            var notification = SpecialExceptionUserNotifications.FindSpecialException(e.ExceptionObject as Exception);

            if (notification != null)
            {
                // Show special message to user
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var msgBox = Container.Resolve<IMessageBoxService>();
                    msgBox.ShowError(notification.UserMsg, notification.Caption);
                });

                return;
            }

            Task.Run(() => NordenixLogHelper.LogForDiagnosticsAsync(
                e.ExceptionObject as Exception,
                "CurrentDomain_UnhandledException")).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            // If the logger itself throws here, the exception escapes this handler.
            Task.Run(() => NordenixLogHelper.LogForDiagnosticsAsync(
                ex,
                "CurrentDomain_UnhandledException")).GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Handle this app's unhandled exception.
    /// https://gist.github.com/damianh/2611201
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void App_DispatcherUnhandledExceptionAsync(
        object sender,
        DispatcherUnhandledExceptionEventArgs e)
    {
        // Handled is set before the re-entrancy check, so an exception raised while an earlier one
        // is being handled is swallowed instead of reaching WPF's default crash path.
        e.Handled = true;
        // Only one dispatcher exception is processed at a time. A second one arriving during the
        // awaited logging below is dropped without being shown or logged.
        if (this._isHandlingException)
        {
            return;
        }

        this._isHandlingException = true;

        // Known exceptions produce a user message and the app keeps running. Every other exception
        // is logged and then the application shuts down.
        var notification = SpecialExceptionUserNotifications.FindSpecialException(e.Exception);

        if (notification != null)
        {
            // Show special message to user
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var msgBox = Container.Resolve<IMessageBoxService>();
                msgBox.ShowError(notification.UserMsg, notification.Caption);
            });

            // The flag is cleared only on the notification path. The other path ends in Shutdown,
            // so the flag stays set and later dispatcher exceptions during shutdown are ignored.
            this._isHandlingException = false;
            return;
        }

        // other exception, exit application
        try
        {
            // save the exception to log file so that we can see what happens later
            await NordenixLogHelper.LogForDiagnosticsAsync(e.Exception, "Uncaught exception-App Crashes");
        }
        catch
        {
            // Ignore so we can continue to shutdown the app
        }

        // Any exception without a special notification ends the application, even though Handled
        // was set to true above. Logging failures are ignored so this line is always reached.
        Application.Current.Shutdown();
    }
    #endregion
}
