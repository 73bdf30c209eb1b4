using System;
using System.IO;
using System.Linq;
using System.Windows;
using Arction.Wpf.Charting;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.Devices.Nordenix;
using Zalbezo.Common.WPF.Services;
using Zalbezo.CoreUtils;
using Zalbezo.CoreUtils.Services.Implementation;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.License;
using Nordenix.Common.Scenarios.Controllers;
using Nordenix.Common.Scenarios.Implementations;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Services;
using Nordenix.CoreUtils.Devices;
using MelroTor.Persistence;
using MelroTor.Persistence.Initializers;
using MelroTor.Persistence.Interfaces;
using MelroTor.Persistence.Services;
using MelroTor.Presenter.Interfaces;
using SelbeLor.Controllers;
using SelbeLor.Interfaces;
using SelbeLor.Services;
using SelbeLor.Views;
using Prism.Ioc;
using Prism.Regions;
using Prism.Unity;
using Syncfusion.Licensing;

namespace SelbeLor
{
    /// <summary>
    /// The ERP program's start: registers its services and the views that NavigationController
    /// navigates to, and shows MainWindow.
    /// </summary>
    public partial class App : PrismApplication
    {
        private static MainWindow _mainWindow;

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

        /// <summary>
        /// Set when the program is started with the argument "ReleaseNotes", after an update.
        /// </summary>
        public static bool ForwardToReleaseNotes { get; private set; }

        public static bool IsLoretaInstalled => _isInstalled("LORETA");

        public static bool IsMPICH2Installed => _isInstalled("MPICH2");

        private static bool _isInstalled(string folderName) =>
            Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), folderName))
            || Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), folderName));

        public App()
        {
            LightningChart.SetDeploymentKey("YOUR_LIGHTNINGCHART_DEPLOYMENT_KEY");
            SyncfusionLicenseProvider.RegisterLicense(SyncfusionLicences.GetActiveLicenseKey());
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            CommonAppResourcesController.InitializeApp(ERPAppResourcesController.AppName);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            ForwardToReleaseNotes = e.Args.Contains("ReleaseNotes");
            ERPDataController.CheckInAppFiles();
            base.OnStartup(e);
        }

        protected override Window CreateShell()
        {
            _mainWindow = Container.Resolve<MainWindow>();
            return _mainWindow;
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IMessageBoxService, ZalbezoWpfMessageBoxService>();
            containerRegistry.RegisterManySingleton<CommonSettingsService>(typeof(IBaseSettingsService), typeof(ICommonSettingsService));
            containerRegistry.RegisterSingleton<IAppService, ERPAppService>();
            containerRegistry.RegisterSingleton<IBusyIndicatorService, BusyIndicatorService>();
            containerRegistry.RegisterSingleton<ILicenseLocator, LicenseLocator>();
            containerRegistry.RegisterSingleton<ILicenseService, ERPLicenseService>();
            containerRegistry.RegisterSingleton<IWebService, WebServiceBase>();
            containerRegistry.RegisterSingleton<IMailService, MailService>();
            containerRegistry.RegisterSingleton<IMediaService, MediaService>();
            containerRegistry.RegisterSingleton<IVersionService, SuiteVersionService>();
            containerRegistry.RegisterSingleton(typeof(INordenixGetConnections),
                SimulateNFDevices ? typeof(NordenixGetSimConnections) : typeof(NordenixGetConnections));
            containerRegistry.RegisterSingleton<IDeviceService, ERPDeviceService>();
            containerRegistry.RegisterSingleton<IDataProcessingService, ERPDataProcessingService>();
            containerRegistry.RegisterSingleton<IVideoRecorderService, NFVideoRecorderService>();
            containerRegistry.RegisterManySingleton<ERPRecordingService>(typeof(IRecordingService), typeof(IERPRecordingService));
            containerRegistry.RegisterSingleton<ITimeTracker, ERPTimeTrackingService>();
            // The subjects are kept in the patient database (ERPPatientService implements none of it).
            containerRegistry.RegisterSingleton<IPatientService, PatientService>();
            containerRegistry.RegisterSingleton<IDocumentService, DocumentService>();
            containerRegistry.RegisterSingleton<IDataService, DataService>();
            containerRegistry.RegisterSingleton<IStudyService, StudyService>();
            containerRegistry.RegisterSingleton<IEEGService, EEGService>();
            containerRegistry.RegisterSingleton<IDatabaseInitializer, DatabaseInitializer>();
            containerRegistry.RegisterSingleton<ContextFactory>();
            containerRegistry.Register<MelroTorDBContext>(provider =>
                provider.Resolve<ContextFactory>().CreateApplicationDbContext(provider.Resolve<ICommonSettingsService>().SQLLiteFilePath));

            containerRegistry.RegisterForNavigation<Dashboard>(NavigationController.NavigateToDashboard);
            containerRegistry.RegisterForNavigation<Options>(NavigationController.NavigateToOptions);
            containerRegistry.RegisterForNavigation<VisualTask>(NavigationController.NavigateToVisualTask);
            containerRegistry.RegisterForNavigation<AudioTask>(NavigationController.NavigateToAudioTask);
            containerRegistry.RegisterForNavigation<MixedTask>(NavigationController.NavigateToMixedTask);
            containerRegistry.RegisterForNavigation<TestPage>(NavigationController.NavigateToTestPage);
            containerRegistry.RegisterForNavigation<RecoverTemporaryRecordingPage>(NavigationController.NavigateToRecoverTemporaryRecordingPage);
            containerRegistry.RegisterForNavigation<TaskAnalysis>(NavigationController.NavigateToTaskAnalysis);
            containerRegistry.RegisterForNavigation<ERPGraph>(NavigationController.NavigateToERPGraph);
            containerRegistry.RegisterForNavigation<Study>(NavigationController.NavigateToStudy);
            containerRegistry.RegisterForNavigation<TopMenu>();
            containerRegistry.RegisterForNavigation<Toolbars>();
        }

        /// <summary>
        /// Fills the main window's regions: the top menu, the toolbars and the dashboard.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            var regionManager = Container.Resolve<IRegionManager>();
            regionManager.RequestNavigate(RegionController.TopMenuRegion, nameof(TopMenu));
            regionManager.RequestNavigate(RegionController.ToolbarsRegion, nameof(Toolbars));
            regionManager.RequestNavigate(RegionController.ContentRegion, NavigationController.NavigateToDashboard);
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
                popUpWindow.Closed -= popupClosed;
                _mainWindow.Activated -= windowActivated;
            };
            popUpWindow.Closed += popupClosed;
        }
    }
}
