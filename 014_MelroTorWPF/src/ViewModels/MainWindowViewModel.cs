/*
 * View model for the main window; its constructor pulls its services from the Prism container and
 * subscribes to inter-component events on the UI thread. The load command first awaits creation of
 * the database in the workspace path, then builds the docking and toolbar views. After that it
 * checks the license through the web service and shows an expired-license warning unless the user
 * has turned it off. The closing command stops time tracking and writes the selected EEG source
 * into settings. A CloseApp event runs the app's close routine and exits the process.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.License;
using Nordenix.Common.Scenarios;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.Scenarios.Models.Enums;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.CoreUtils.Devices;
using MelroTor.Persistence.Interfaces;
using MelroTor.WPF.Docking;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;

namespace MelroTor.WPF.ViewModels;

public class MainWindowViewModel : BindableBase
{
    private readonly IDockingLayout _dockingLayout;
    private readonly ToolbarsManager _toolbarsManager;
    private readonly IMessageBoxService _messageBoxService;
    private readonly ITimeTracker _timeTrackingService;
    private readonly ILicenseService _licenseService;
    private readonly IWebService _webService;
    private readonly ICommonSettingsService _settingsService;
    private readonly IEventAggregator _eventAggregator;
    private readonly IDeviceService _deviceService;
    private readonly IDatabaseInitializer _databaseInitializer;

    public DelegateCommand OnLoadedCommand { get; }
    public DelegateCommand OnClosingCommand { get; }
    
    public string ProgramTitle 
    {
        get
        {
            // Any mode other than Legacy, including modes added later, shows the Acquisition
            // title.
            return NordenixRuntimeConfiguration.Mode switch
            {
                NordenixMode.ModeLegacy => "MelroTor",
                NordenixMode.ModeAcquisition => "MelroTor Acquisition",
                _ => "MelroTor Acquisition",
            };
        }
    }
        


    public MainWindowViewModel(IDatabaseInitializer databaseInitializer)
    {
        _databaseInitializer = databaseInitializer;
        
        _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
        _deviceService = ContainerLocator.Current.Resolve<IDeviceService>();
        _eventAggregator = ContainerLocator.Current.Resolve<IEventAggregator>();
        // ThreadOption.UIThread makes the handler run on the UI thread whatever thread publishes
        // the event, so it can touch application state directly.
        _eventAggregator.GetEvent<CommonInterComponentEvent>()
            .Subscribe(_commonInterComponentEventSubscription, ThreadOption.UIThread);
        _messageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>();
        _dockingLayout = ContainerLocator.Current.Resolve<IDockingLayout>();
        _toolbarsManager = ContainerLocator.Current.Resolve<ToolbarsManager>();

        // The async lambda makes Execute return at the first await that yields, so the rest of the
        // load sequence finishes after the command call has returned.
        OnLoadedCommand = new DelegateCommand(async () => await OnLoadedAsync());
        OnClosingCommand = new DelegateCommand(_onClosingCommandHandler);

        _timeTrackingService = ContainerLocator.Current.Resolve<ITimeTracker>();
        _licenseService = ContainerLocator.Current.Resolve<ILicenseService>();
        _webService = ContainerLocator.Current.Resolve<IWebService>();
    }

    /// <summary>
    /// Runs when the window is closing: it stops the time tracker, then copies the current EEG
    /// source selection into LastSelectedEEGDeviceSelectionType.
    /// </summary>
    private void _onClosingCommandHandler()
    {
        _timeTrackingService.Stop();
        _settingsService.LastSelectedEEGDeviceSelectionType = _deviceService.SelectedEEGSource;
    }

    private readonly DispatcherTimer _dispatcherTimer = new();

    private async Task OnLoadedAsync()
    {
        
        // The database must exist at the workspace path before any docking or toolbar view is
        // created, so this is awaited first.
        await _databaseInitializer.EnsureDatabaseCreated(_settingsService.WorkspacePath);

        _dockingLayout.CreateViews();
        _toolbarsManager.CreateViews();

        var webResult = await _webService.CheckLicense(false);
        // Any result other than Continue asks the application to shut down.
        if (webResult != WebServiceResult.Continue)
        {
            Application.Current.Shutdown();
        }

        var isLicenseExpired = _licenseService.IsLicenseExpired;
        // A valid license resets the suppression flag, so if the license expires later the warning
        // is shown again even if the user had turned it off before.
        if(!isLicenseExpired)
            _settingsService.DoNotShowLicenseExpiredMessage = false;
        else if(isLicenseExpired && !_settingsService.DoNotShowLicenseExpiredMessage)
        {
            // The warning shows only when the license is expired and not suppressed; the value the
            // prompt returns becomes the new suppression flag.
            var showAgain = _messageBoxService.ShowWarningWithShowAgainPrompt(
                "Your license has expired. Renew to access the latest features.",
                "Licence Expired");
            _settingsService.DoNotShowLicenseExpiredMessage = showAgain;
        }
    }

    private void _commonInterComponentEventSubscription(CommonInterComponentEventArgs eventArgs)
    {
        switch (eventArgs.EventType)
        {
            // Other event types are ignored. CloseApp runs App.ApplicationCloses first, then
            // Environment.Exit(0) ends the process with exit code 0.
            case CommonInterComponentEventType.CloseApp:
                App.ApplicationCloses();
                Environment.Exit(0);
                break;
        }
    }
}
