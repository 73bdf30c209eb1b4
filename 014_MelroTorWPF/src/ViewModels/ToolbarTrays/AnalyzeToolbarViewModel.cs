/*
 * Backs the analysis toolbar. It follows window-selection and marker-selection state from
 * inter-component events and turns that state into button texts, tooltips and enabled flags. It
 * also launches power analysis, component (ICA) analysis and Word report generation.
 * CurrentAnalysisProps holds the selection state as it changes, and LastAnalysisProps is a deep
 * copy taken when Analyze runs; UpdateAnalysisState compares the two to set IsUptoDate. Every
 * event received by either event handler ends in SetAnalyzeButtonState, which recomputes the flags
 * and then refreshes the up-to-date state. The ICA run is started on a worker task, with progress
 * and cancellation wired through a cancellable popup, and its results are reported back through
 * the UI dispatcher.
 */
using Microsoft.Win32;
using Nordenix.Arction.Control.Markers;
using Nordenix.CoreUtils.ErrorHandling;
using Nordenix.CoreUtils.NFFile;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Common.WPF.ViewModels.Reports;
using MelroTor.Presenter.Models;
using MelroTor.WPF.Controllers;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers.Toolbars;
using MelroTor.WPF.ViewModels.Base;
using NordeNix.Common.ML2Wrapper;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Validators;
using Zalbezo.Common.Matlab;
using Zalbezo.Common.WPF.Controls.Popups;
using Nordenix.PowerReportSfNet5;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Events;
using Zalbezo.Common.DataTypes.Results;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using MelroTor.WPF.Helpers;
using Nordenix.Common.Scenarios.Interfaces;
using Application = System.Windows.Application;

namespace MelroTor.WPF.ViewModels.ToolbarTrays
{
    /// <summary>
    /// Every recording, montage, patient and analysis call in this class goes through the base's
    /// ViewManager, typed here as AnalyzeToolbarViewManager.
    /// </summary>
    public class AnalyzeToolbarViewModel : MelroTorViewComponent<AnalyzeToolbarViewManager>
    {
        #region Private Members

        private readonly IDockingLayout _dockingLayout;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly ICommonSettingsService _settingsService;

        /// <summary>
        /// Busy indicator for a power analysis run, created anew by each _analyzeSelection call and
        /// freed at its end.
        /// </summary>
        private BusyIndicatorPopup _busyIndicator;

        /// <summary>
        /// True when at least one marker in the last ShowMarkers model has IsViewSelected; with
        /// show-only-selected on, analysis stays enabled only while this is true.
        /// </summary>
        private bool _anyViewSelectedMarker;
        /// <summary>
        /// True when the last WindowSelection had From != To; ShowOnlySelectedMarkers and
        /// DocumentOpened clear it.
        /// </summary>
        private bool _isRangeSelected;

        /// <summary>
        /// Cancellable popup for the current ICA run, replaced on each run and fed by
        /// ICAProcessEventHandler.
        /// </summary>
        private BusyIndicatorPopup _busyIndicatorPopup;

        /// <summary>
        /// Created per ICA run, cancelled from the popup and passed to both PowerAnalyze and
        /// ICAAnalyze; it is checked after ICAAnalyze returns to choose the "Cancelled" or
        /// "Complete" message.
        /// </summary>
        private CancellationTokenSource _icaAnalysisToken;
        /// <summary>
        /// Last model received with a ShowMarkers event; the ICA export reads its SelectedMarkers
        /// when show-only-selected is on.
        /// </summary>
        private ShowOnlySelectedMarkersModel _selectedMarkersModel;

        /// <summary>
        /// Set only from ShowOnlySelectedMarkers events; it takes precedence over a free range in
        /// the button texts and in the ICA export selection.
        /// </summary>
        private bool _isShowOnlySelectedMarkers;
        private WindowedSelection _windowedSelection;

        /// <summary>
        /// Deep copy of CurrentAnalysisProps taken when Analyze runs, so that later in-place
        /// changes to the current state do not reach it.
        /// </summary>
        private AnalysisProps LastAnalysisProps { get; set; }
        /// <summary>
        /// Live selection state, created lazily by events and set to null on recording-mode change,
        /// document open and document close.
        /// </summary>
        private AnalysisProps CurrentAnalysisProps { get; set; }

        #endregion

        #region Public Members

        /// <summary>
        /// Tri-state: null while analysis is disabled, false when no analysis was run or the state
        /// changed since, and true when the current state matches the last analyzed one.
        /// </summary>
        public bool? IsUptoDate { get; set; }

        public bool IsEEGActive { get; set; }
        public DelegateCommand AnalyzeCommand { get; set; }
        public DelegateCommand ICAAnalyzeCommand { get; set; }
        public DelegateCommand ReportCommand { get; set; }
        public string AnalyzeButtonTooltip { get; set; }
        public string AnalyzeButtonText { get; set; }
        public string AnalyzeButtonName { get; set; }
        public bool AnalyzeButtonIsVisible { get; set; }
        public string ICAAnalyzeButtonText { get; set; }
        public bool ICAAnalyzeButtonIsVisible { get; set; }
        public bool IsAnalysisEnabled { get; set; }

        /// <summary>
        /// Computed with no backing field, so the event handlers raise its change notification
        /// themselves when recording mode or the document changes.
        /// </summary>
        public bool IsReportEnabled => IsAnalysisEnabled && !IsRecordingMode;
        public bool IsRecordingMode => ViewManager.IsRecordingMode;
        /// <summary>
        /// Mirrors !IsRecordingMode; a change notification is raised only when the value actually
        /// flips.
        /// </summary>
        public bool IsAnalyzeBtnActive { get; set; }

        #endregion

        #region Constructors

        public AnalyzeToolbarViewModel(IDockingLayout dockingLayout,IBusyIndicatorService busyIndicatorService, ICommonSettingsService settingsService)
        {
            _dockingLayout = dockingLayout;
            _busyIndicatorService = busyIndicatorService;
            _settingsService = settingsService;
            // These texts only hold until SetAnalyzeButtonState first runs on an incoming event
            // and replaces them.
            AnalyzeButtonText = "Power Analyze";
            ICAAnalyzeButtonText = "Independent Component Analysis";
            AnalyzeButtonIsVisible = true;
            AnalyzeCommand = new DelegateCommand(_analyzeCommandHandler);
            // The handler returns a Task, so it is wrapped in an async lambda; the command itself
            // does not wait for it to finish.
            ICAAnalyzeCommand = new DelegateCommand(async () => await ICAAnalyzeCommandHandler());
            ReportCommand = new DelegateCommand(ReportCommandHandler);
        }
        #endregion

        #region Private Methods
       
        #region Analysis State
        
        /// <summary>
        /// Update the IsUpToDate and the Analysis panel text on the toolbar
        /// </summary>
        private void UpdateAnalysisState()
        {
            // Four cases: disabled gives null; neither props set or only one set gives false; both
            // set compares them. For example, after Analyze, Last is a copy of Current, and a
            // later WindowSelection event changes Current's range so the comparison can differ.
            if (!IsAnalysisEnabled)
            {
                IsUptoDate = null;
                AnalyzeButtonText = string.Empty;
            }
            else if (CurrentAnalysisProps == null && LastAnalysisProps == null)
            {
                IsUptoDate = false;
                AnalyzeButtonText = string.Empty;
                AnalyzeButtonText = string.Empty;
            }
            else if (CurrentAnalysisProps == null || LastAnalysisProps == null)
            {
                IsUptoDate = false;
                AnalyzeButtonText = string.Empty;
            }
            else
            {
                var isSameProps = CurrentAnalysisProps != null && CurrentAnalysisProps.IsSame(LastAnalysisProps);
                IsUptoDate = isSameProps;
            }

            // GetValueOrDefault treats null as false, so a disabled toolbar gets the "Analyze ..."
            // wording.
            if (IsUptoDate.GetValueOrDefault())
            {
                AnalyzeButtonTooltip = $"Whole recording analyzed and the analysis pages are up to date.";
            }
            else
            {
                AnalyzeButtonTooltip = $"Analyze the whole recording and update analysis pages.";
            }
            // Whole Recording is the default. The marker branch is checked before the free-range
            // branch, so markers win when both apply.
            AnalyzeButtonName = "Whole Recording";
            // Both the field and Current's model are checked, because a ShowOnlySelectedMarkers
            // event writes the flag only into CurrentAnalysisProps.
            if ((_selectedMarkersModel != null && _selectedMarkersModel.ShowOnlySelected) ||
                (CurrentAnalysisProps != null && CurrentAnalysisProps.SelectedMarkersModel != null && CurrentAnalysisProps.SelectedMarkersModel.ShowOnlySelected))
            {
                if (IsUptoDate.GetValueOrDefault())
                {
                    AnalyzeButtonTooltip = $"Selected Markers analyzed and the analysis pages are up to date.";
                }
                else
                {
                    AnalyzeButtonTooltip = $"Analyze Selected Markers and update analysis pages.";
                }

                AnalyzeButtonName = "Selected Markers";
            }
            else if (CurrentAnalysisProps != null && CurrentAnalysisProps.WindowedSelection != null && CurrentAnalysisProps.WindowedSelection.IsRangeSelected())
            {
                if (IsUptoDate.GetValueOrDefault())
                {
                    AnalyzeButtonTooltip = $"Selected free interval analyzed and the analysis pages are up to date.";
                }
                else
                {
                    AnalyzeButtonTooltip = $"Analyze Selected free interval and update analysis pages.";
                }

                AnalyzeButtonName = "Free Selection";
            }

            RaisePropertyChanged(nameof(AnalyzeButtonName));
            RaisePropertyChanged(nameof(AnalyzeButtonTooltip));
            RaisePropertyChanged(nameof(IsUptoDate));
        }
        #endregion

        #region Report/ICA Analysis

        /// <summary>
        /// Being async void, this handler must catch everything itself; the checks run in order:
        /// report enabled, saved recording, non-raw view, template compatibility, then the save
        /// dialog.
        /// </summary>
        private async void ReportCommandHandler()
        {
            try
            {
                // When the block comes from analysis being disabled rather than from recording
                // mode, the information box is shown with an empty message.
                if (!IsReportEnabled)
                {
                    var errorMsg = "";
                    if (ViewManager.IsRecordingMode)
                    {
                        errorMsg = "Report not available when I am in recording mode";
                    }

                    MessageBoxService.ShowInformation(errorMsg);
                    return;
                }

                // Reports require the application to have been opened by a saved recording file.
                if (!ApplicationHelper.OpenedByRecording)
                {
                    MessageBoxService.ShowInformation("Save the recording before running reports.", "Please save first!");
                    return;
                }

                if (ViewManager.MontageOptions.OutputSetting.OutputView == ChannelViewType.ViewRaw)
                {
                    MessageBoxService.ShowInformation("ViewRaw Report is not available.");
                    return;
                }

                // A failed compatibility check returns here with no further message from this
                // method.
                var reportTemplateValidationResult = NFReportHelper.CheckTemplateCompatibility(_settingsService, MessageBoxService);
                if (!reportTemplateValidationResult.IsSuccessful)
                {
                    return;
                }

                var info = ViewManager.GetPatientInfo();

                NordenixLogHelper.AddUserAction("Report Document");
                var saveFileDlg = new SaveFileDialog();
                // The default file name is FirstName and LastName joined with no separator.
                saveFileDlg.FileName = info.FirstName + info.LastName;
                saveFileDlg.Filter = "Word Documents (.docx)|*.docx";

                var rst = saveFileDlg.ShowDialog();
                // Both a false and a null dialog result end the command without creating anything.
                if (!rst.GetValueOrDefault()) return;

                var fileName = saveFileDlg.FileName;

                // The indicator is handed to GenerateReportAsync; this method never frees it
                // itself.
                var busyIndicator = _busyIndicatorService.InitBusyIndicator(true, true);

                // The report receives the show-only-selected flag and marker model, so it uses the
                // same marker selection as the toolbar. The settings service here comes from the
                // container rather than the injected field.
                var reportViewModel = new MultipleReportViewModel(_isShowOnlySelectedMarkers, _selectedMarkersModel, ContainerLocator.Current.Resolve<ICommonSettingsService>(), _busyIndicatorService);
                await reportViewModel.GenerateReportAsync(fileName, busyIndicator, ViewManager.MontageOptions.OutputSetting.OutputView, true, ApplicationHelper.GetCurrentRecordingFilePath());
            }
            catch (SharpDX.SharpDXException ex)
            {
                // A SharpDX exception thrown directly is only logged, and the user sees no dialog.
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Report SharpDXException");
            }
            catch (Exception ex)
            {
                // Only a SharpDX exception wrapped as the inner exception gets the graphics
                // wording; any other failure shows its own Message.
                var message = string.Empty;
                if (ex.InnerException is SharpDX.SharpDXException)
                {
                    message = "A graphics related error has occurred. This may be due to open windows. Please Reset Layout and try again";
                }

                if (string.IsNullOrEmpty(message))
                {
                    message = ex.Message;
                }
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Report Error");

                MessageBoxService.ShowError(message, "Report Error");
            }
        }

        /// <summary>
        /// Forwards ViewManager's ICA progress percent and text to the popup; it is subscribed only
        /// for the span of one ICA run and removed in the run's finally block.
        /// </summary>
        private void ICAProcessEventHandler(object sender, ZalbezoProgressEventArgs e)
        {
            _busyIndicatorPopup.SetProgress(e.Percent, e.Message);
        }

        /// <summary>
        /// Runs ICA analysis on the current opened (or unsaved) recording 
        /// The current recording is exported as .XDF and .CSV and a Matlab script is invoked to use the
        /// EEGLAB library to perform ICA analysis.
        /// </summary>
        /// <returns></returns>
        private async Task ICAAnalyzeCommandHandler()
        {
            // Guards run in this order and each returns early: analysis enabled, Linked Ears
            // montage, patient info, warning acceptance, file choice, file name checks.
            if (!IsAnalysisEnabled)
            {
                return;
            }

            if (ViewManager.MontageOptions.MontageType != MontageType.LinkedEars)
            {
                MessageBoxService.ShowError("Please switch to Linked Ears montage before running ICA analysis.");
                return;
            }

            // A failed check blocks the run and navigates to the dashboard; a successful check can
            // still carry Information that needs the user's answer.
            var requiredPatientInfo = ViewManager.CheckPatientInfoAndRecordingInfo();
            if (!requiredPatientInfo.IsSuccessful)
            {
                MessageBoxService.ShowError("Please complete all dashboard information, save the data and then run component analysis again");
                _dockingLayout.Navigate(NavigationController.NavigateToDocumentDashboard);
                return;
            }

            if (CollectionHelper.IsNullOrEmpty(requiredPatientInfo.Information) == false)
            {
                // Only a Cancel result stops and navigates to the dashboard; any other answer
                // continues with the default date of birth.
                var answer = MessageBoxService.ShowOkCancel(requiredPatientInfo.Information, string.Empty, CustomDialogIcons.Question,
                    new[] { "Continue with default Date of Birth", "Go to Dashboard" });

                if (answer == CustomDialogResults.Cancel)
                {
                    _dockingLayout.Navigate(NavigationController.NavigateToDocumentDashboard);
                    return;
                }
            }

            // The run continues only when the warning helper reports that the user accepted.
            if (!await FDAWarningHelper.DisplayWarning())
            {
                return;
            }


            NordenixLogHelper.AddUserAction("ICAAnalyzeCommandHandler");
            var saveFileDlg = new SaveFileDialog();
            saveFileDlg.FileName = "Document";
            saveFileDlg.Filter = "Documents (.xdf)|*.xdf";

            var rst = saveFileDlg.ShowDialog();
            if (!rst.GetValueOrDefault())
                return;

            // Dots are rejected only in the name part. For example, "run.1.xdf" gives "run.1" and
            // is refused, while "run1.xdf" passes.
            if (Path.GetFileNameWithoutExtension(saveFileDlg.FileName).Contains('.'))
            {
                MessageBoxService.ShowError("Please do not use dot (.) in the file name", Path.GetFileName(saveFileDlg.FileName) + " is an Invalid File Name.");
                return;
            }

            // Returns the same path for a local location, a local replacement, or null when the
            // user cancels the network-drive dialog.
            var fileName = AdjustReportOutputFolder(saveFileDlg.FileName);
            if (fileName == null)
            {
                // user canceled
                return;
            }

            // GetDirectoryName yields null for a root path, so such a choice is refused here.
            var reportFolder = Path.GetDirectoryName(fileName);
            if (reportFolder == null)
            {
                MessageBoxService.ShowError("Please select a valid folder.");
                return;
            }

            if (PathValidator.ContainsNonAsciiCharacters(fileName))
            {
                MessageBoxService.ShowError(fileName + Environment.NewLine + PathValidator.ContainsNonAsciiCharactersMessageSinglePath);
                return;
            }

            // The progress handler is attached before the worker starts, so the first progress
            // reports reach the popup.
            ViewManager.ICAProgressEvent += ICAProcessEventHandler;
            _busyIndicatorPopup = new BusyIndicatorPopup(cancellable: true);
            // A fresh token per run means a cancel from an earlier run never affects this one.
            _icaAnalysisToken = new CancellationTokenSource();
            _busyIndicatorPopup.CancellationRequestedEvent += ICAAnalyzeCancelEventHandler;

            // The run is started but not awaited. The method goes on to show the popup and returns
            // while export and analysis continue on a worker thread, and dialogs from inside are
            // marshalled through the dispatcher.
            Task.Factory.StartNew(async () =>
            {
                string msg = string.Empty;
                string caption = string.Empty;

                // Set whenever an error dialog has already been queued, so the finally block skips
                // the result dialog.
                bool userAlreadyInformed = false;
                // The export path is forced to .xdf, and filtering settings are null when
                // filtering is bypassed.
                var setting = new NFXExportSettings()
                {
                    FilePath = Path.ChangeExtension(fileName, ".xdf"),
                    MontageSetting = ViewManager.MontageOptions.OutputSetting,
                    FilteringSettings = ViewManager.FilteringOptions.ByPassFiltering ? null : ViewManager.FilteringOptions
                };

                try
                {
                    // Selection priority matches the button text: selected markers, mapped to
                    // label indices through GetMarkerIndex, then a free range, then the whole
                    // recording.
                    if (_isShowOnlySelectedMarkers)
                    {
                        var selectedLabels = new List<int>();
                        foreach (var marker in _selectedMarkersModel.SelectedMarkers)
                        {
                            selectedLabels.Add(ViewManager.GetMarkerIndex(marker.Name));
                        }

                        setting.SelectedMarkerLabels = selectedLabels;
                    }
                    else if (_isRangeSelected)
                    {
                        setting.SelectedMarkerLabels = null;
                        setting.IndexMin = _windowedSelection.From;
                        // The upper bound is clamped to the last sample. For example, with 4000
                        // samples, To = 5000 becomes 3999 and To = 3000 stays 3000.
                        setting.IndexMax = (_windowedSelection.To >= ViewManager.TotalSampleCount) ? ViewManager.TotalSampleCount - 1 : _windowedSelection.To;
                    }
                    else
                    {
                        setting.SelectedMarkerLabels = null;
                        // Bounds of -1 for both ends are what this code passes for the
                        // whole-recording case.
                        setting.IndexMin = -1;
                        setting.IndexMax = -1;
                    }

                    // Power analysis runs first with the same token and fills the popup from 0 to
                    // 5 percent before ICA starts.
                    _busyIndicatorPopup.SetProgress(0, "Power analysis...");
                    ViewManager.PowerAnalyze(_icaAnalysisToken);
                    _busyIndicatorPopup.SetProgress(5, "Power analysis complete");

                    // zScoreInformation is passed along even when no z-score file is written; in
                    // that case the path stays null.
                    var isZScoreAvailableForSelectedParameters = ViewManager.GetZScoreAvailabilityForSelectedParameters(out var zScoreInformation);
                    var zScoreFilePath = (string) null;

                    if (isZScoreAvailableForSelectedParameters)
                    {
                        // The z-score file goes into the same folder as the chosen export file and
                        // honours the gender-aware setting.
                        zScoreFilePath = Path.Combine(reportFolder, EEGAppResourcesController.ZScoresFileName);
                        ViewManager.SaveAllZScoresToBinaryFile(zScoreFilePath, _settingsService.UseGenderAwareZScores);
                    }

                    var icaAnalysisSettings = new ICAAnalysisSettings
                    {
                        ExportSettings = setting,
                        ZScoreSettings = new ICAAnalysisZScoreSettings
                        {
                            AvailabilityInformation = zScoreInformation,
                            ZScoreFilePath = zScoreFilePath
                        }
                    };

                    // ICAAnalyze blocks this worker until it returns; cancellation is read only
                    // afterwards, to pick the message and caption.
                    ViewManager.ICAAnalyze(icaAnalysisSettings, _icaAnalysisToken);
                    msg = _icaAnalysisToken.IsCancellationRequested ? "Analysis Cancelled." : "Analysis Complete.\nExported Recording is still open in EEGLAB.\nIf you want, you can do additional analysis on EEGLAB.\nOtherwise, you can close EEGLAB window.\nSee output folder for the results.\nCheck out the Analysis_Log.txt for details.";
                    caption = _icaAnalysisToken.IsCancellationRequested ? "Analysis Cancelled." : "Analysis Complete.";
                }
                catch (Exception e)
                {
                    // Errors are sorted in order: unreadable file, special notification,
                    // user-facing message, generic. The first two return from the catch without
                    // sending diagnostics, but the finally block still runs.
                    if (e.Message.Contains("Unable to read file", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The file name shown is the single-quoted text taken from the exception
                        // message.
                        string unreadableFileName = StringHelper.GetSingleQuotesText(e.Message);
                        // This runs on a worker thread, so the dialog is queued to the UI
                        // dispatcher instead of being shown directly.
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            MessageBoxService.ShowError("Unable to read file:\n" + unreadableFileName + "\nPlease make sure that you use simple file paths.\nMake sure that the file name does not contain any dots or other invalid characters", "File Path Error");
                        });
                        userAlreadyInformed = true;
                        return;
                    }

                    var notification = SpecialExceptionUserNotifications.FindSpecialException(e);
                    if (notification != null)
                    {
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            MessageBoxService.ShowError(notification.UserMsg, notification.Caption);
                        });
                        userAlreadyInformed = true;
                        return;
                    }

                    if (ExceptionHelper.ShowMessageToUser(e))
                    {
                        // This case informs the user but does not return, so it still goes on to
                        // the diagnostics step below.
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            MessageBoxService.ShowError(e.Message, "Analysis Error:");
                        });

                        userAlreadyInformed = true;
                    }
                    else
                    {
                        // Prepare the error message to be shown to the user
                        msg = ExceptionHelper.FormatExceptionString(e);
                        // The generic case leaves its text in msg and caption so that the finally
                        // block shows it in the result dialog, with the folder and log buttons.
                        msg = "I have experienced an error during EEGLAB analysis.\nI will try to send a diagnostic message to the development team so that they can fix it.\nI recommend you also to contact Nordenix tell them when and under which condition this error happened. Better to take a screen shot now and throw at their face :-).\n------------------------------\n\n" + msg;
                        caption = "Oops!!! Santa Barbara, we have a problem.";
                    }

                    // Write the error into the log file and send it to the remote diagnostics server (if the user has accepted previously.)
                    if (ExceptionHelper.SendDiagnostics(e))
                    {
                        // The log file is looked up in the working directory derived from the
                        // export path and is attached only if it exists.
                        var analysisOutputLogFileForThisRun = Path.Combine(NordenixMatlabAnalyzer.GetDefaultMatlabWorkingDirectory(setting.FilePath), "Analysis_Log.txt");
                        var attachedFiles = (List<string>)null;

                        // if our log is there attach it
                        if (File.Exists(analysisOutputLogFileForThisRun))
                        {
                            attachedFiles = new List<string> { analysisOutputLogFileForThisRun };
                        }

                        await NordenixLogHelper.LogForDiagnosticsAsync(e, "Uncaught exception during EEGLAB Analysis", false, attachedFiles);
                    }
                }
                finally
                {
                    // Detaching runs on success, cancellation and every error path, so a later run
                    // does not drive a stale popup.
                    ViewManager.ICAProgressEvent -= ICAProcessEventHandler;
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        // The popup is freed before any result dialog, and an error already shown
                        // ends the work here.
                        this._busyIndicatorPopup.SetFree();
                        if (userAlreadyInformed)
                        {
                            return;
                        }

                        var rslt = MessageBoxService.ShowYesNoCancel(
                            msg,
                            caption,
                            CustomDialogIcons.Information,
                            new[] { "Goto Output Folder", "Open analysis Log", "Ok" });

                        // The dialog reappears after each action until Cancel, so the user can
                        // open the folder and the log in turn. Yes opens the folder, OK opens
                        // Analysis_Log.txt through explorer, and any other non-Cancel result just
                        // shows the dialog again.
                        while (rslt != CustomDialogResults.Cancel)
                        {
                            if (rslt == CustomDialogResults.Yes)
                            {
                                var rFolder = NordenixMatlabAnalyzer.GetDefaultMatlabWorkingDirectory(setting.FilePath);
                                Process.Start("explorer.exe", rFolder);
                            }
                            else if (rslt == CustomDialogResults.OK)
                            {
                                // The log path is built by appending a backslash and the file name
                                // to the working directory.
                                var rFolder = NordenixMatlabAnalyzer.GetDefaultMatlabWorkingDirectory(setting.FilePath)
                                              + @"\Analysis_Log.txt";
                                Process.Start("explorer.exe", rFolder);
                            }

                            rslt = MessageBoxService.ShowYesNoCancel(
                                msg,
                                caption,
                                CustomDialogIcons.Information,
                                new[] { "Goto Output Folder", "Open analysis Log", "Ok" });
                        }
                    });
                }
            });

            // This runs right after the worker is started, while the analysis may already be
            // reporting progress.
            App.BindPopupToMainWindow(_busyIndicatorPopup);
            _busyIndicatorPopup.SetBusy(false);
        }
        protected string AdjustReportOutputFolder(string requestedReportFilePath)
        {
            // Local paths are returned unchanged. Network paths get a three-way choice: Cancel
            // returns null, OK returns a local path, and any other result (Continue) keeps the
            // requested path.
            if (!FilePathHelper.IsNetworkPath(requestedReportFilePath))
            {
                return requestedReportFilePath;
            }

            var messageText = "The location " + requestedReportFilePath + " seems to be a network location not on this computer. " +
                "Running report/analysis on a network drive is known to create issues due to network speed, access rights etc.";

            CustomDialogResults rslt = MessageBoxService.ShowYesNoCancel(
                messageText,
                " Network Drive Warning",
                CustomDialogIcons.Question,
                new[] { "Continue", "Select a local folder for me", "Cancel" });

            var fileName = Path.GetFileName(requestedReportFilePath);

            switch (rslt)
            {
                case CustomDialogResults.Cancel:
                    return null;
                case CustomDialogResults.OK: // Select a local location
                    {
                        // The cast requires ViewManager to be a FileViewManager at run time.
                        var fileViewManager = (FileViewManager)ViewManager;
                        var info = fileViewManager.GetPatientInfo();

                        var patientOpenedFromDb = false;
                        // A database failure is shown and then treated as "not opened from the
                        // database", which falls through to My Documents.
                        try
                        {
                            patientOpenedFromDb = ViewManager.CheckPatient(info);
                        }
                        catch (Exception e)
                        {
                            MessageBoxService.ShowError(e.Message, "Database Access Error");
                        }

                        string localReportFilePath;

                        // d5 pads the numeric id to at least five digits: 42 becomes "00042",
                        // while 123456 stays whole.
                        var patientId = $"{info.PatientId:d5}";

                        // Assemble the patient folder path inside the workspace
                        var patientFolderName = string.Format(ViewManager.PatientFolderName, patientId);
                        var patientFolderPath = Path.Combine(ViewManager.WorkspacePath, patientFolderName);

                        // if patient was opened from DB and that patient folder is local, use the file name from the file requested in the new location.
                        if (patientOpenedFromDb && !FilePathHelper.IsNetworkPath(patientFolderPath))
                        {
                            // if the patient Folder does not exit create it
                            // (which actually indicates that no report was saved for that patient
                            // so this is basically an extra check to be sure)
                            if (!Directory.Exists(patientFolderPath))
                            {
                                Directory.CreateDirectory(patientFolderPath);
                            }

                            localReportFilePath = Path.Combine(patientFolderPath, fileName);
                            // if the file already exist increment sequentially.
                            localReportFilePath = FilePathHelper.NextAvailableFilename(localReportFilePath);
                        }
                        else  // patient was not opened from DB, use the My Documents folder as default.
                        {
                            // The My Documents path keeps the original file name with no renaming,
                            // so it can point at an existing file.
                            localReportFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), fileName);
                        }

                        return localReportFilePath;
                    }
                default:
                    return requestedReportFilePath;
            }
        }

        private void ICAAnalyzeCancelEventHandler(object sender, CancelEventArgs e)
        {
            // Cancel only signals the token; PowerAnalyze and ICAAnalyze must observe it for the
            // run to stop.
            _icaAnalysisToken.Cancel();
        }
        #endregion

        #region Analysis


        /// <summary>
        /// Runs when an AnalyzeSelection event arrives. A non-cancellable indicator tracks power
        /// analysis on a pool thread, errors are logged and kept, and the result-ready event is
        /// published only on success.
        /// </summary>
        private async Task _analyzeSelection()
        {
            _busyIndicator = _busyIndicatorService.InitBusyIndicator(false, false);
            _busyIndicatorService.SetBusy(_busyIndicator, "Calculating...", "Calculation started.");

            // The lambda is kept in a local so the same instance can be detached after the run.
            EventHandler<ZalbezoProgressEventArgs> progressHandler = (sender, e) => {
                _busyIndicatorService.SetBusyProgress(_busyIndicator, e.Percent, e.Message);
            };
            ViewManager.PowerAnalysisProgressEvent += progressHandler;

            Exception exception = null;
            await Task.Run(async () =>
            {
                try
                {
                    // A fresh token source is passed that nothing ever cancels, so this run cannot
                    // be stopped from the toolbar.
                    ViewManager.PowerAnalyze(new CancellationTokenSource());
                }
                catch (Exception ex)
                {
                    await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Power Analysis Error", false);
                    exception = ex;
                }

                // The indicator is set to 100 percent with the outcome text for both success and
                // failure.
                var text = exception == null ? "Analysis Complete." : "Analysis Failed.";
                _busyIndicatorService.SetBusyProgress(_busyIndicator, 100, text);

                // Keeps the final 100 percent state on screen for 200 ms before the indicator is
                // freed.
                Thread.Sleep(200);
            });

            ViewManager.PowerAnalysisProgressEvent -= progressHandler;

            _busyIndicatorService.SetFree(_busyIndicator);
            // After a failure the error box replaces the publish, so listeners of
            // PowerAnalysisResultReadyEvent only hear about successful runs.
            if (exception != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                    MessageBoxService.ShowError("Analysis failed. Please reopen the app and try again.", "Analysis Error"));
                return;
            }

            EventAggregator.GetEvent<PowerAnalysisResultReadyEvent>().Publish();
        }

        private void _analyzeCommandHandler()
        {
            // Current is rebuilt from the fields, so it reflects the selection at the moment
            // Analyze is pressed.
            CurrentAnalysisProps = new AnalysisProps() { WindowedSelection = _windowedSelection, IsRangeSelected = _isRangeSelected, SelectedMarkersModel = _selectedMarkersModel };
            // The JSON round trip makes a deep copy. Events later change Current and its nested
            // objects in place, and a shared reference would leave IsUptoDate true forever.
            LastAnalysisProps = JsonConvert.DeserializeObject<AnalysisProps>(JsonConvert.SerializeObject(CurrentAnalysisProps));
            UpdateAnalysisState();

            WindowedSelection windowedSelection;
            // A missing or empty selection means the whole recording. Its end is total time length
            // times sampling rate: for example, 120 at 256 gives the selection (0, 30720).
            if (_windowedSelection == null || _windowedSelection.From == _windowedSelection.To)
            {
                var totalSampleCount = ViewManager.GetTotalTimeLength() * ViewManager.SamplingRate;
                windowedSelection = new WindowedSelection(0, totalSampleCount);
            }
            else
            {
                windowedSelection = _windowedSelection;
            }
            NordenixLogHelper.AddUserAction("Analyze: From: " + windowedSelection.From.ToString() + ", to: " + windowedSelection.To.ToString());

            // The analysis itself starts when the AnalyzeSelection event is handled, as in
            // OnInterComponentEvent, which calls _analyzeSelection.
            EventAggregator.GetEvent<InterComponentEvent>().Publish(new InterComponentEventArgs()
            {
                EventType = InterComponentEventType.AnalyzeSelection,
                Data = windowedSelection
            });
        }

        #endregion

        #endregion

        #region Event Handlers

        /// <summary>
        /// Each event type is checked separately rather than with else-if. For AnalyzeSelection,
        /// the await delays SetAnalyzeButtonState and the base call until power analysis has
        /// finished.
        /// </summary>
        protected override async void OnInterComponentEvent(InterComponentEventArgs eventArgs)
        {
            if (eventArgs.EventType == InterComponentEventType.RecordingModeChanged)
            {
                // Clearing both props makes IsUptoDate false, or null while analysis is disabled.
                LastAnalysisProps = null;
                CurrentAnalysisProps = null;

                RaisePropertyChanged(nameof(IsReportEnabled));
            }

            if (eventArgs.EventType == InterComponentEventType.WindowSelection)
            {
                var data = (WindowedSelection)eventArgs.Data;
                // Equal ends mean no range: (100, 100) clears the flag, while (100, 500) sets it.
                _isRangeSelected = data.From != data.To;
                _windowedSelection = data;

                // Current is changed in place here; Last is unaffected because it is a separate
                // copy.
                CurrentAnalysisProps ??= new AnalysisProps();
                CurrentAnalysisProps.WindowedSelection = _windowedSelection;
                CurrentAnalysisProps.IsRangeSelected = _isRangeSelected;
            }

            if (eventArgs.EventType == InterComponentEventType.ShowMarkers)
            {
                _selectedMarkersModel = (ShowOnlySelectedMarkersModel)eventArgs.Data;
                // Reset before recomputing, so a null model or a null marker list leaves it false.
                _anyViewSelectedMarker = false;
                if (_selectedMarkersModel?.SelectedMarkers != null)
                {
                    _anyViewSelectedMarker = _selectedMarkersModel.SelectedMarkers.Any(x => x.IsViewSelected);
                }

                CurrentAnalysisProps ??= new AnalysisProps();
                CurrentAnalysisProps.SelectedMarkersModel = _selectedMarkersModel;
            }

            if (eventArgs.EventType == InterComponentEventType.ShowOnlySelectedMarkers)
            {
                var selectedMarkersModel = (ShowOnlySelectedMarkersModel)eventArgs.Data;
                // A null model keeps the previous show-only flag, but the free range is still
                // cleared below.
                if (selectedMarkersModel != null)
                {
                    _isShowOnlySelectedMarkers = selectedMarkersModel.ShowOnlySelected;
                }

                _windowedSelection = new WindowedSelection(0, 0);
                _isRangeSelected = false;

                // Makes sure a marker model exists before the flag is written. When Current
                // already holds the ShowMarkers model, that is the same object as
                // _selectedMarkersModel, so the write changes both.
                if (CurrentAnalysisProps == null || CurrentAnalysisProps.SelectedMarkersModel == null)
                {
                    CurrentAnalysisProps = new AnalysisProps() { SelectedMarkersModel = new ShowOnlySelectedMarkersModel() };
                }

                CurrentAnalysisProps.SelectedMarkersModel.ShowOnlySelected = _isShowOnlySelectedMarkers;
                CurrentAnalysisProps.WindowedSelection = _windowedSelection;
                CurrentAnalysisProps.IsRangeSelected = false;

                // We do not reset LastAnalysisProps as no analysis was performed, but the state was changed visually
            }

            if (eventArgs.EventType == InterComponentEventType.DocumentOpened)
            {
                // A new document resets the selection and both props and asks ViewManager to reset
                // its power analysis.
                _windowedSelection = new WindowedSelection(0, 0);
                _isRangeSelected = false;

                LastAnalysisProps = null;
                CurrentAnalysisProps = null;

                ViewManager.ResetPowerAnalysis();
                RaisePropertyChanged(nameof(LastAnalysisProps));
                RaisePropertyChanged(nameof(IsReportEnabled));
            }

            if (eventArgs.EventType == InterComponentEventType.AnalyzeSelection)
            {
                await _analyzeSelection();
            }

            if (eventArgs.EventType == InterComponentEventType.AnalyzeButtonSimulate)
            {
                // A simulated press goes through the same command as a click, but only when
                // analysis is enabled; it ends by publishing AnalyzeSelection.
                if (IsAnalysisEnabled)
                {
                    AnalyzeCommand.Execute();
                }
            }

            // Runs after every event so the flags and texts always reflect the state just updated.
            SetAnalyzeButtonState();

            base.OnInterComponentEvent(eventArgs);
        }

        protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            if (eventArgs.EventType == CommonInterComponentEventType.WindowLoaded && eventArgs.Data != null)
            {
                // EEG plot windows are recognised by their type's full name; a null FullName
                // counts as no match.
                if (eventArgs.Data.GetType().FullName?.Contains("ViewModels.EEGPlot") ?? false)
                {
                    IsEEGActive = true;
                    RaisePropertyChanged(nameof(IsEEGActive));
                }
            }

            if (eventArgs.EventType == CommonInterComponentEventType.WindowUnLoaded && eventArgs.Data != null)
            {
                if (eventArgs.Data.GetType().FullName?.Contains("ViewModels.EEGPlot") ?? false)
                {
                    IsEEGActive = false;
                    RaisePropertyChanged(nameof(IsEEGActive));
                }
            }

            if (eventArgs.EventType == CommonInterComponentEventType.CloseDocument)
            {
                RaisePropertyChanged(nameof(IsReportEnabled));

                // Only Current is cleared on close; Last stays, so IsUptoDate becomes false until
                // the next analysis.
                CurrentAnalysisProps = null;
            }

            SetAnalyzeButtonState();

            base.OnCommonInterComponentEvent(eventArgs);
        }

        #endregion

        #region Set Analysis Button State
        private void SetAnalyzeButtonState()
        {
            // Text priority is markers, then free range, then whole recording, matching the ICA
            // export selection.
            string buttonText = "Power Analyze The Recording";
            string ICAButtonText = "Component Analysis - Whole Recording";

            // only selected markers
            if (_isShowOnlySelectedMarkers)
            {
                buttonText = "Power Analyze Selected Marker(s)";
                ICAButtonText = "Component Analysis - Selected Marker(s)";
            }
            else if (_isRangeSelected)
            {
                buttonText = "Power Analyze Selection";
                ICAButtonText = "Component Analysis - Current Selection";
            }


            // Analysis is disabled only when show-only-selected is on with no view-selected
            // marker. For example, show-only on with none selected gives false and hides the ICA
            // button.
            IsAnalysisEnabled = !_isShowOnlySelectedMarkers || _anyViewSelectedMarker;
            ICAAnalyzeButtonIsVisible = IsAnalysisEnabled;

            AnalyzeButtonText = buttonText;
            ICAAnalyzeButtonText = ICAButtonText;

            // Without the Matlab runtime the ICA button is hidden even when analysis is enabled,
            // and its text becomes the install note.
            if (ICAAnalyzeButtonIsVisible && MatlabRuntimeDetector.MatlabMissing)
            {
                ICAAnalyzeButtonText = "In order to carry out EEGLAB analysis on the recordings, Matlab Runtime R2026a (26.1) 64-bit is required.\nPlease install Matlab Runtime R2026a (26.1) 64 - bit from the following link and then restart your computer. \n\n    https://www.mathworks.com/products/compiler/matlab-runtime.html\n\nMatlab Runtime Information";
                ICAAnalyzeButtonIsVisible = false;
            }


            // IsAnalyzeBtnActive is updated before it is used in the AND below, so a
            // recording-mode change takes effect in this same call.
            bool tmpIsAnalyzeBtnActive = !IsRecordingMode;
            if (tmpIsAnalyzeBtnActive != IsAnalyzeBtnActive)
            {
                IsAnalyzeBtnActive = tmpIsAnalyzeBtnActive;
                RaisePropertyChanged(nameof(IsAnalyzeBtnActive));
            }

            // In recording mode this forces analysis off regardless of the selection state.
            IsAnalysisEnabled = IsAnalysisEnabled && IsAnalyzeBtnActive;

            RaisePropertyChanged(nameof(ICAAnalyzeButtonIsVisible));
            RaisePropertyChanged(nameof(AnalyzeButtonIsVisible));
            RaisePropertyChanged(nameof(IsAnalysisEnabled));
            RaisePropertyChanged(nameof(AnalyzeButtonText));
            RaisePropertyChanged(nameof(ICAAnalyzeButtonText));

            // Must run last, because UpdateAnalysisState reads the final IsAnalysisEnabled to
            // choose its null case.
            UpdateAnalysisState();
        }
        #endregion
    }
}
