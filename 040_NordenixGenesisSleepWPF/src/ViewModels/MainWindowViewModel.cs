/*
 * Builds the main window's state. The constructor shows a splash window for five seconds, then
 * starts an update check, then creates the DashboardViewModel it owns and resolves the docking
 * layout. The update check asks the user before downloading anything. It then shows progress while
 * a background task downloads and applies the update, and it logs any failure. Closing the window
 * disposes the dashboard and, through it, the device controller.
 */
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.WPF.Controls.Popups;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.GenesisSleep.WPF.Views;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Configuration;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Velopack;
using Nordenix.GenesisSleep.WPF.Interfaces;
using Nordenix.Common.Scenarios.Interfaces;

namespace Nordenix.GenesisSleep.WPF.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        private readonly IDockingLayout _dockingLayout;
        private readonly IMessageBoxService _messageBoxService;

        public DashboardViewModel DashboardViewModel { get; }

        public DelegateCommand OnLoadedCommand { get; }
        public DelegateCommand OnClosingCommand { get; }
        public static string ProgramTitle
        {
            get { return "Genesis Sleep"; }
        }

        public MainWindowViewModel
        (
            IMessageBoxService messageBoxService,
            IGenesisSleepAPI genesisSleep,
            IGenesisSleepSettingsService genesisSleepSettingsService,
            IVersionService versionService
        )
        {
            // ShowDialog inside _showSplashWindow blocks, so the rest of the constructor waits
            // until the splash closes.
            _showSplashWindow();
            // Not awaited: the constructor continues once the check reaches its first await.
            _checkForUpdates();

            _messageBoxService = messageBoxService;

            DashboardViewModel = new DashboardViewModel(messageBoxService, genesisSleep, genesisSleepSettingsService , versionService);

            _dockingLayout = ContainerLocator.Current.Resolve<IDockingLayout>();

            OnLoadedCommand = new DelegateCommand
            (
                new Action( async () => 
                    {
                        await OnLoadedAsync();
                    }
                )
            );

            OnClosingCommand = new DelegateCommand(new Action(_onClosingCommandHandler));
        }

        private async Task _checkForUpdates()
        {
            // Without a connection nothing is checked and no message is shown.
            if (!WebHelper.InternetAvailable())
            {
                return;
            }
            var isNewVersionAvailable = false;

            await Task.Run(() => 
            {
                // The work returns to the UI thread so the message box and progress popup can be
                // shown there; Invoke returns once the async lambda reaches its first await.
                Application.Current.Dispatcher.Invoke(async () => 
                {
                    try
                    {
                        // The update source is read from the S3BucketLink app setting.
                        var updateManager = new UpdateManager(ConfigurationManager.AppSettings["S3BucketLink"]);
                        var newVersion = await updateManager.CheckForUpdatesAsync();
                        isNewVersionAvailable = newVersion != null;
                        if (isNewVersionAvailable == false)
                        {
                            return;
                        }
                        // newVersion is known to be non-null past the check above.
                        var result = _messageBoxService.ShowOkCancel(GetMessage(newVersion!), CustomDialogIcons.Question);

                        if (result != CustomDialogResults.OK)
                        {
                            return;
                        }

                        var progressBar = new CircularProgressBarPopup("Progress", "Installing updates...");
                        Exception? anyException = null;
                        // The download runs off the UI thread and reports progress through
                        // progressBar.SetProgress. A failure is stored in anyException rather than
                        // thrown, and the finally block always ends the progress display.
                        Task.Run(async () => 
                        {
                            try
                            {
                                await updateManager.DownloadUpdatesAsync(newVersion!, progressBar.SetProgress);
                                updateManager.ApplyUpdatesAndRestart(newVersion);
                            }
                            catch (Exception ex)
                            {
                                anyException = ex;
                            }
                            finally
                            {
                                progressBar.StopProgress();
                            }
                        });
                        progressBar.ShowProgress(true);

                        // An error captured by the download task is rethrown so the catch below
                        // logs it.
                        if (anyException != null)
                        {
                            throw anyException;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors from any step of the check end here; they are only logged, never
                        // shown to the user.
                        SynchronizationHelper.AccessSharedResource(() => 
                        {
                            new ExceptionLogger("GenesisSleep").LogException(ex);
                        }, null, "ExceptionLogMutex", 2500);
                    }
                });
            });
        }

        /// <summary>
        /// Builds the prompt text from the running version and the target release version.
        /// </summary>
        private static string GetMessage(UpdateInfo updateInfo)
        {
            return $"New version available!" +
                $"\n\nCurrent version: {NordenixLogHelper.VersionNumber}" +
                $"\nNew version: {updateInfo.TargetFullRelease.Version}" +
                $"\n\nUpdate application now? " +
                $"{ProgramTitle} will restart automatically after update. If not, please start {ProgramTitle} manually.";
        }

        private void _showSplashWindow()
        {
            var timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 5);

            var splashWindow = new SplashWindow();
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                splashWindow.Close();
            };
            // The timer starts before ShowDialog because ShowDialog blocks; its tick fires inside
            // the dialog's message loop and closes the splash after five seconds.
            timer.Start();
            splashWindow.ShowDialog();
        }

        private void _onClosingCommandHandler()
        {
            // Disposing the dashboard releases its device controller when the window closes.
            DashboardViewModel.Dispose();
        }

        private async Task OnLoadedAsync()
        {
        }
    }
}
