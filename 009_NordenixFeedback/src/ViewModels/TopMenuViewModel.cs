/*
 * Drives the application's top menu: it resolves docking, toolbar, settings, busy-indicator and
 * license services from the Prism container, wires menu commands to handlers, and hooks the main
 * window's Closing event. State changes reported by the view manager turn saving on or off and
 * refresh whether the layout can be reset. The first close attempt is cancelled and run through an
 * async check that may offer to save the recording; if the check passes, a flag is set and the
 * window is closed again, and that second Closing goes through. Saving picks a path with a file
 * dialog, writes the file on a background task under a busy indicator, and can then reopen that
 * file as an opened session. A second namespace holds a plain pair of channel color and name
 * strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Prism.Commands;
using Prism.Ioc;
using Nordenix.Feedback.Controllers;
using Nordenix.Feedback.Helpers;
using Nordenix.Feedback.Interfaces;
using Nordenix.Feedback.Models;
using Nordenix.Feedback.Models.Enums;
using Nordenix.Feedback.Models.ViewManagers;
using Nordenix.Feedback.Views;
using Microsoft.Win32;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Results;
using Zalbezo.Common.WPF.Controls.Popups;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Common.License;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Feedback.Docking;
using Nordenix.CoreUtils.Neurofeedback;

namespace Nordenix.Feedback.ViewModels
{
    /// <summary>
    /// ViewManager, EventAggregator and RegisterViewManagerEvents come from the generic base, which
    /// is typed to the feedback top-menu view manager.
    /// </summary>
    public class TopMenuViewModel : NordenixCommonViewComponent<FeedbackTopMenuViewManager>
    {
        #region Fields
        /// <summary>
        /// These services are resolved in the constructor. They stay null if the application is
        /// already shutting down, because the constructor returns before resolving them.
        /// </summary>
        private readonly IDockingLayout _dockingLayout;
        private readonly FeedbackToolbarsManager _toolbarsManager;
        private readonly ICommonSettingsService _settingsService;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly ILicenseService _licenseService;

        private bool _isSaveEnabled;
        /// <summary>
        /// Becomes true only after the closing check passes, so the Close call re-issued from
        /// MainWindow_Closing is not cancelled a second time.
        /// </summary>
        private bool _isClosingHandled;
        /// <summary>
        /// Set after a successful save. Once it is true, _askForSaving skips the unsaved-recording
        /// prompt.
        /// </summary>
        private bool _isSaved;

        #endregion

        #region Properties

        public override string Header => string.Empty;

        #region Commands
        #endregion

        #region Properties

        public DelegateCommand ResetLayoutCommand { get; }
        public DelegateCommand<string> NavigateCommand { get; }
        public DelegateCommand ExitCommand { get; }
        public DelegateCommand AboutCommand { get; }
        public DelegateCommand HelpCommand { get; }
        public DelegateCommand SaveCommand { get; }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool IsSaveEnabled
        {
            get => _isSaveEnabled;
            set
            {
                _isSaveEnabled = value;
                RaisePropertyChanged(nameof(IsSaveEnabled));
            }
        }

        public bool IsLicenseActivated => _licenseService.IsLicenseActivated;

        /// <summary>
        /// Pass-through values with no change notification of their own. IsRecordingMode is raised
        /// in the constructor and in InvalidateViews, and IsPlaying only in the constructor.
        /// </summary>
        public bool IsRecordingMode => ViewManager.IsRecordingMode;

        public bool IsPlaying => ViewManager.IsPlaying;

        /// <summary>
        /// Reset layout is disabled while the state is SettingSourceInfo.
        /// </summary>
        public bool IsResetLayoutEnabled => ViewManager.GetCurrentNFBState() != NFBState.SettingSourceInfo;

        #endregion

        #endregion

        #region Construction

        public TopMenuViewModel()
        {
            IFeedbackAppService applicationService = ContainerLocator.Current.Resolve<IFeedbackAppService>();

            // During shutdown, construction stops here: no commands are created and the Closing
            // handler is not attached.
            if (applicationService.GetShutdownApp()) return;

            _dockingLayout = ContainerLocator.Current.Resolve<IDockingLayout>();
            _toolbarsManager = ContainerLocator.Current.Resolve<FeedbackToolbarsManager>();
            _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
            _busyIndicatorService = ContainerLocator.Current.Resolve<IBusyIndicatorService>();
            _licenseService = ContainerLocator.Current.Resolve<ILicenseService>();

            ResetLayoutCommand = new DelegateCommand(ResetLayoutCommandHandler);
            NavigateCommand = new DelegateCommand<string>(Navigate);
            ExitCommand = new DelegateCommand(_exitCommandHandler);
            AboutCommand = new DelegateCommand(_aboutCommandHandler);
            // DelegateCommand takes a synchronous action, so the save runs as an async lambda that
            // the command does not await.
            SaveCommand = new DelegateCommand(async () => await _saveCommandHandler());
            HelpCommand = new DelegateCommand(_openHelpHtml);

            // Lets bindings read the initial recording and playing values from the view manager.
            RaisePropertyChanged(nameof(IsRecordingMode));
            RaisePropertyChanged(nameof(IsPlaying));

            ViewManager.InitializeControl();

            // The Closing hook is attached only if a main window already exists when this view
            // model is constructed.
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Closing += MainWindow_Closing;
            }
        }

        /// <summary>
        /// Opens the bundled help page from the application base directory. UseShellExecute hands
        /// the .html file to the default handler, and any exception from starting it is caught and
        /// ignored.
        /// </summary>
        private void _openHelpHtml()
        {
            try
            {
                string helpFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NFNeurofeedbackHelpFiles",
                    "NFNeurofeedback.html");

                Process.Start(new ProcessStartInfo
                {
                    FileName = helpFile,
                    UseShellExecute = true,
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Example: the user closes the window, so Cancel is set and the async check starts. If the
        /// check returns true, the flag is set and Close runs again on the dispatcher; this handler
        /// then returns at once and the window closes. If the check returns false, the flag stays
        /// false and the next attempt asks again.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (_isClosingHandled)
            {
                return;
            }

            e.Cancel = true;

            _handleClosingAsync().ContinueWith(t =>
            {
                if (t.Result)
                {
                    _isClosingHandled = true;
                    // The continuation is not tied to the UI thread, so the window is closed
                    // through the dispatcher.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Application.Current.MainWindow?.Close();
                    });
                }
            });
        }

        /// <summary>
        /// Closing is refused while a feedback recording is running. The docking layout is saved
        /// only when closing will go ahead.
        /// </summary>
        private async Task<bool> _handleClosingAsync()
        {
            if (ViewManager.GetCurrentNFBState() == NFBState.FeedbackRecording)
            {
                MessageBoxService.ShowError("Please stop the session first.", "Close Error");

                return false;
            }

            CloseDocumentResult result = await _checkCloseDocument();

            if (result.IsCancelled || !result.IsClose)
            {
                return false;
            }

            _dockingLayout.SaveLayout();

            return true;
        }

        /// <summary>
        /// Maps the dialog answer. No means close, and Cancel means cancelled. Yes triggers a save,
        /// and the window closes only if that save succeeds. If the save is cancelled or fails,
        /// both flags stay false and the window stays open.
        /// </summary>
        private async Task<CloseDocumentResult> _checkCloseDocument()
        {
            CloseDocumentResult result = new CloseDocumentResult();

            CustomDialogResults dialogResult = _askForSaving();

            if (dialogResult == CustomDialogResults.No)
            {
                result.IsClose = true;
            }
            else if (dialogResult == CustomDialogResults.Cancel)
            {
                result.IsCancelled = true;
            }
            else if (dialogResult == CustomDialogResults.Yes)
            {
                DataResult<string> saveResult = await _saveDocument();

                if (saveResult.IsSuccessful)
                {
                    result.IsClose = true;
                    MessageBoxService.ShowInformation("Save Successful", "Save");
                }

                // When the file dialog is cancelled, Information is set; when an exception is
                // caught, Exception is set and Information stays empty. That is how the two
                // branches are told apart.
                if (!string.IsNullOrEmpty(saveResult.Information))
                {
                    MessageBoxService.ShowError(saveResult.Information, "Save Cancelled");
                }
                else if (saveResult.Exception != null)
                {
                    await NordenixLogHelper.LogForDiagnosticsAsync(saveResult.Exception, "Save Feedback File Error");
                    MessageBoxService.ShowError(saveResult.Exception.Message, "Save Feedback File Error");
                }
            }

            return result;
        }

        /// <summary>
        /// The prompt appears only when the app is in recording mode, the session file exists on
        /// disk, and nothing has been saved yet. Otherwise No is returned, so closing goes ahead
        /// without asking.
        /// </summary>
        private CustomDialogResults _askForSaving()
        {
            bool isSessionFileExist = File.Exists(FeedbackAppResourcesController.SessionFilePath);
            string message = "There is unsaved recording in memory. Do You want to save it?";

            if (!IsRecordingMode || !isSessionFileExist || _isSaved)
            {
                return CustomDialogResults.No;
            }

            return MessageBoxService.ShowYesNoCancel(message, CustomDialogIcons.Warning);
        }

        private void _viewManager_NewFeedbackDataArrivedEvent(object sender, NFBUpdateArgs args)
        {
            double currTime = args.Time;
        }

        /// <summary>
        /// State changes in an opened session leave save and reset-layout availability untouched,
        /// because the method returns before any of those updates.
        /// </summary>
        private void _viewManager_NewStateArrivedEventHandler(object sender, NewStateArgs newStateArgs)
        {
            if (ViewManager.GetSessionMode() == SessionMode.OpenSession)
            {
                return;
            }

            // Relies on the enum order: any state below SettingSourceInfo disables saving.
            if (newStateArgs.NewState < NFBState.SettingSourceInfo)
            {
                IsSaveEnabled = false;
            }

            // The SettingSourceInfo to ReadyForBaseline transition is where channels become
            // available, so other components are told once at that point.
            if (newStateArgs.OldState == NFBState.SettingSourceInfo && newStateArgs.NewState == NFBState.ReadyForBaseline)
            {
                FeedbackPrismHelper.PublishFeedbackInterComponentEvent(EventAggregator,
                    FeedbackInterComponentEventType.ChannelsLoaded);
            }

            if (newStateArgs.NewState == NFBState.Done)
            {
                // Reaching Done from FeedbackRecording means new data was recorded. Any other
                // route into Done, such as stopping before playing, has nothing to save.
                if (newStateArgs.OldState == NFBState.FeedbackRecording)
                {
                    IsSaveEnabled = true;
                }
                else
                {
                    IsSaveEnabled = false;
                }
            }

            // Pausing or stopping the player also makes the current recording savable.
            if (newStateArgs.NewState == NFBState.PauseStoppedPlayer)
            {
                IsSaveEnabled = true;
            }

            // Reset availability depends on the state, so the binding is refreshed after every
            // handled transition.
            RaisePropertyChanged(nameof(IsResetLayoutEnabled));
        }

        #endregion

        #region Helper_functions

        private void ResetLayoutCommandHandler()
        {
            NordenixLogHelper.AddUserAction("Reset Layout.");

            // Reset the layout by invoking the _dockingLayout service
            _dockingLayout.ResetLayout();
        }

        #endregion

        #region CommandHandlers

        /// <summary>
        /// The About dialog is modal. Its license button opens the bundled EULA page, and the
        /// dialog is bound to the main window before it is shown.
        /// </summary>
        private void _aboutCommandHandler()
        {
            AboutWindow aboutWindow = new AboutWindow();

            aboutWindow.ShowLicenseAgreementBtn.Click += (_, _) =>
            {
                HtmlHelper.OpenHtml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NFEULA.html"));
            };

            App.BindPopupToMainWindow(aboutWindow);

            aboutWindow.ShowDialog();
        }

        private void _saveAsDocumentCommandHandler()
        {
        }

        /// <summary>
        /// Exit calls Close rather than shutting down directly, so the Closing handler still runs
        /// its recording and save checks.
        /// </summary>
        private void _exitCommandHandler()
        {
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Close();
            }
        }

        /// <summary>
        /// If looking up the patient directory throws, the exception is returned and no dialog is
        /// shown. A cancelled dialog returns only Information. The suggested file name is stamped
        /// with the current local date and minute.
        /// </summary>
        private async Task<DataResult<string>> _saveDocument()
        {
            DataResult<string> result = new DataResult<string>();
            string patientDir;

            try
            {
                patientDir = await ViewManager.GetDBPatientDirectoryInformation();
            }
            catch (Exception e)
            {
                result.Exception = e;

                return result;
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Title = "Save Session As",
                DefaultExt = "nfx",
                Filter = "Nordenix EEG files (*.nfx)|*.nfx;",
                FileName = $"Feedback_{DateTime.Now:yyyyMMdd_HHmm}",
                InitialDirectory = patientDir
            };

            // ShowDialog returns a nullable bool. Both null and false count as a cancel.
            if (!saveFileDialog.ShowDialog().GetValueOrDefault())
            {
                result.Information = "Saving current session is cancelled.";

                return result;
            }

            // The chosen path is stored before writing, so the caller gets it back even if the
            // write fails.
            result.Data = saveFileDialog.FileName;

            BusyIndicatorPopup busyIndicator = _busyIndicatorService.InitBusyIndicator(false);
            _busyIndicatorService.SetBusy(busyIndicator, "Saving File...", null, false);

            // The write runs off the UI thread. The finally block releases the busy indicator
            // whether SaveFeedbackFile succeeds or throws.
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    ViewManager.SaveFeedbackFile(result.Data);
                    result.IsSuccessful = true;
                    _isSaved = true;
                }
                catch (Exception e)
                {
                    result.Exception = e;
                }
                finally
                {
                    _busyIndicatorService.SetFree(busyIndicator, false);
                }
            });

            return result;
        }

        /// <summary>
        /// Task.Run unwraps the async lambda, so awaiting it waits for the whole open to finish. On
        /// success the view manager switches to OpenSession mode and the views are refreshed on the
        /// dispatcher. On failure the inner result's Exception and Information are copied across.
        /// </summary>
        private async Task<Result> _openDocument(string fileName)
        {
            Result result = new Result();

            BusyIndicatorPopup busyIndicator = _busyIndicatorService.InitBusyIndicator(false);
            _busyIndicatorService.SetBusy(busyIndicator, "Opening File...", null, false);

            await Task.Run(async () =>
            {
                try
                {
                    Result openSessionResult = await ViewManager.FeedbackOpenDocumentFromFile(fileName);

                    if (openSessionResult.IsSuccessful)
                    {
                        ViewManager.SetSessionMode(SessionMode.OpenSession);
                        // BeginInvoke returns a DispatcherOperation, and awaiting it waits until
                        // InvalidateViews has run on the UI thread.
                        await Application.Current.Dispatcher.BeginInvoke(InvalidateViews);

                        result.IsSuccessful = true;
                    }
                    else
                    {
                        result.Exception = openSessionResult.Exception;
                        result.Information = openSessionResult.Information;
                    }
                }
                catch (Exception e)
                {
                    result.Exception = e;
                }
                finally
                {
                    _busyIndicatorService.SetFree(busyIndicator, false);
                }
            });

            return result;
        }

        /// <summary>
        /// After a successful save the user may reopen the file at once. When the save fails, a
        /// non-empty Information means the user cancelled, so only a message is shown; otherwise
        /// the exception is logged and its message is displayed.
        /// </summary>
        private async Task _saveCommandHandler()
        {
            DataResult<string> result = await _saveDocument();

            if (result.IsSuccessful)
            {
                if (MessageBoxService.ShowYesNo("Feedback is saved. Do you want to open it?", CustomDialogIcons.Warning) ==
                    CustomDialogResults.Yes)
                {
                    Result openResult = await _openDocument(result.Data);
                    if (!openResult.IsSuccessful)
                    {
                        MessageBoxService.ShowError(openResult.Exception?.Message, "Open Feedback File Error");

                        await NordenixLogHelper.LogForDiagnosticsAsync(openResult.Exception, "Open Feedback File Error");
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(result.Information))
                {
                    MessageBoxService.ShowError(result.Information, "Save Cancelled");
                }
                else
                {
                    await NordenixLogHelper.LogForDiagnosticsAsync(result.Exception, "Save Feedback File Error");

                    MessageBoxService.ShowError(result.Exception.Message, "Save Feedback File Error");
                }
            }
        }

        /// <summary>
        /// Called after a file is opened, so menu bindings, document pages and toolbars pick up the
        /// new session mode.
        /// </summary>
        private void InvalidateViews()
        {
            RaisePropertyChanged(nameof(IsRecordingMode));
            _dockingLayout.InvalidateDocumentPages();
            _toolbarsManager.InvalidateToolbars();
        }

        #endregion

        /// <summary>
        /// A null path from the command parameter is ignored. Any other path is passed to the
        /// docking layout.
        /// </summary>
        private void Navigate(string navigatePath)
        {
            if (navigatePath == null)
            {
                return;
            }

            _dockingLayout.Navigate(navigatePath);
        }

        /// <summary>
        /// Returns the view manager's list itself, not a copy.
        /// </summary>
        public List<string> GetRecentFiles()
        {
            return ViewManager.RecentFiles;
        }

        /// <summary>
        /// The base registration runs first in both directions. When unregistering, the method
        /// returns early so the handlers are not attached again.
        /// </summary>
        protected override void RegisterViewManagerEvents(bool shallUnRegister)
        {
            base.RegisterViewManagerEvents(shallUnRegister);

            if (shallUnRegister)
            {
                ViewManager.NewFeedbackDataArrivedEvent -= _viewManager_NewFeedbackDataArrivedEvent;
                ViewManager.NewStateArrivedEvent -= _viewManager_NewStateArrivedEventHandler;

                return;
            }

            ViewManager.NewFeedbackDataArrivedEvent += _viewManager_NewFeedbackDataArrivedEvent;
            ViewManager.NewStateArrivedEvent += _viewManager_NewStateArrivedEventHandler;
        }
    }
}

namespace Nordenix.Feedback.ViewModels.ToolbarTrays
{
    /// <summary>
    /// Plain data holder for a channel's display color and name, with no change notification.
    /// </summary>
    public class ChannelInfoViewModel
    {
        public string Color { get; set; }

        public string Name { get; set; }
    }
}
