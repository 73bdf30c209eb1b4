/*
 * Drives the application's top menu: new session, open, save, save as, export, help, about, layout
 * reset and exit, each command handing work to the shared view manager. The unsaved-change check
 * in _checkCloseDocument runs before a new session, an open or a window close, and every save path
 * passes through _checkSaveDocument before writing. The current recording path and the
 * OpenedByRecording flag, both kept in ApplicationHelper, decide whether Save writes in place or
 * asks for a new file. Selection and marker state from inter-component events is stored here and
 * later turned into export settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.ViewModels.Base;
using MelroTor.WPF.Views;
using Microsoft.Win32;
using Nordenix.Common.Scenarios.Helpers;
using MelroTor.WPF.Helpers;
using MelroTor.WPF.Controls;
using MelroTor.WPF.ViewModels.Export;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.CoreUtils.Devices;
using Nordenix.Common.WPF.ViewModels.Reports;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.WPF.Controllers;
using MelroTor.WPF.Controllers;
using Nordenix.Common.WPF.Models;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Arction.Control.Markers;
using Nordenix.Common.License;
using Arction.Wpf.Charting.Util;
using MelroTor.WPF.Interfaces;
using Zalbezo.Common.Windows;
using Nordenix.CoreUtils.NFFile;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.PowerProcessing;
using Nordenix.Common.WPF;
using Prism.Commands;
using Prism.Ioc;
using MelroTor.WPF.Docking;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.CoreUtils.Devices;
using Nordenix.Common.License;
using Nordenix.Common.WPF.ViewModels.Reports;
using MelroTor.WPF.Interfaces;
using MelroTor.WPF.Models.Dtos;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.WPF.Controls.Popups;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.WPF;
using Zalbezo.CoreUtils.Enums;
using Zalbezo.Common.DataTypes.Results;

namespace MelroTor.WPF.ViewModels
{
    /// <summary>
    /// Menu view model bound to the shared view manager; dependencies are resolved from the
    /// container in the constructor, not injected, so it can be created without arguments.
    /// </summary>
    public class TopMenuViewModel : MelroTorViewComponent<Nordenix.Common.WPF.Models.ViewManagers.Base.NFViewManagerBase>        
    {
        #region Fields

        /// <summary>
        /// Docking layout used to save and reset the window layout, navigate between pages and
        /// refresh document pages.
        /// </summary>
        private readonly IDockingLayout _dockingLayout;

        private readonly IDeviceService _deviceService;
        private readonly ToolbarsManager _toolbarsManager;
        private readonly ICommonSettingsService _settingsService;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly ILicenseService _licenseService;
        private readonly IEEGAppService _eegAppService;

        /// <summary>
        /// Last range reported by a WindowSelection event; read by the Free Selection export as
        /// sample indices From and To.
        /// </summary>
        private Presenter.Models.WindowedSelection _windowedSelection;
        /// <summary>
        /// True only when the last WindowSelection event had From different from To, so a click
        /// without a dragged range counts as no selection.
        /// </summary>
        bool _isRangeSelected = false;

        #endregion

        #region Commands

        /// <summary>
        /// Every command is created in the constructor and bound to one handler below; commands
        /// with no CanExecute delegate are always enabled.
        /// </summary>
        public DelegateCommand ResetLayoutCommand { get; private set; }

        public DelegateCommand<string> NavigateCommand { get; }

        public DelegateCommand ExitCommand { get; }

        public DelegateCommand HelpCommand { get; }

        public DelegateCommand AboutCommand { get; }

        public DelegateCommand StartNewRecordingCommand { get; private set; }

        public DelegateCommand OpenDocumentCommand { get; private set; }
        /// <summary>
        /// Runs the same open routine as OpenDocumentCommand; an ERP file is recognised there by
        /// its extension.
        /// </summary>
        public DelegateCommand OpenERPCommand { get; private set; }

        public DelegateCommand SaveDocumentCommand { get; private set; }

        public DelegateCommand SaveAsDocumentCommand { get; private set; }

        public DelegateCommand ExportDocumentCommand { get; private set; }
        public DelegateCommand PowerAnalysisCommand { get; private set; }
        public MultipleReportViewModel MultipleReportVm { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Read straight from the license service on each access, with no cached copy here.
        /// </summary>
        public bool IsLicenseActivated => _licenseService.IsLicenseActivated;

        /// <summary>
        /// Computed from the view manager, so bindings only refresh when RaisePropertyChanged is
        /// called for it, as InvalidateViews does.
        /// </summary>
        public bool IsRecordingMode => ViewManager.IsRecordingMode;

        public bool IsPlaying => ViewManager.IsPlaying;
        /// <summary>
        /// True when the runtime configuration is in legacy mode; read on each access.
        /// </summary>
        public bool IsLegacyMode => NordenixRuntimeConfiguration.Mode == NordenixMode.ModeLegacy;

        /// <summary>
        /// Flag for "Markers->Show Only Selected Markers" option
        /// </summary>
        private bool _isShowOnlySelectedMarkers { get; set; }

        /// <summary>
        /// Model that keeps the selected marker names
        /// </summary>
        private ShowOnlySelectedMarkersModel _selectedMarkersModel { get; set; }
        #endregion

        #region Initialization

        public TopMenuViewModel()
        {
            // Services are resolved before any command exists, so every handler can use them
            // without null checks.
            _dockingLayout = ContainerLocator.Current.Resolve<IDockingLayout>();
            _toolbarsManager = ContainerLocator.Current.Resolve<ToolbarsManager>();
            _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
            _busyIndicatorService = ContainerLocator.Current.Resolve<IBusyIndicatorService>();
            _licenseService = ContainerLocator.Current.Resolve<ILicenseService>();
            _deviceService = ContainerLocator.Current.Resolve<IDeviceService>();
            _eegAppService = ContainerLocator.Current.Resolve<IEEGAppService>();

            ResetLayoutCommand = new DelegateCommand(ResetLayoutCommandHandler);

            // The two open commands wrap the async routine in a lambda because DelegateCommand
            // takes a synchronous action; the task is awaited inside the lambda.
            StartNewRecordingCommand = new DelegateCommand(_startNewSession);
            OpenDocumentCommand = new DelegateCommand(async () => await _openDocument());
            OpenERPCommand = new DelegateCommand(async () => await _openDocument());
            SaveDocumentCommand = new DelegateCommand(_saveDocumentHandler);
            ExportDocumentCommand = new DelegateCommand(_exportDocumentCommandHandler);
            PowerAnalysisCommand = new DelegateCommand(_powerAnalysisCommandHandler);
            SaveAsDocumentCommand = new DelegateCommand(_saveAsDocumentCommandHandler);
            NavigateCommand = new DelegateCommand<string>(Navigate);
            HelpCommand = new DelegateCommand(_openHelpHtml);
            ExitCommand = new DelegateCommand(_exitCommandHandler);
            AboutCommand = new DelegateCommand(_aboutCommandHandler);

            // Raised once at start so bindings pick up the view manager's current recording and
            // playing state.
            RaisePropertyChanged(nameof(IsRecordingMode));
            RaisePropertyChanged(nameof(IsPlaying));

            if (Application.Current.MainWindow != null)
            {
                // The unsaved-change check runs whenever the main window tries to close, including
                // through ExitCommand.
                Application.Current.MainWindow.Closing += (_, e) =>
                {
                    // _checkCloseDocument returns true when nothing needs saving or a save
                    // succeeded, and false otherwise; the negation is what goes into e.Cancel.
                    var isCleanToCloseApp = !_checkCloseDocument(out var isCancelled);
                    if (isCancelled)
                    { e.Cancel = true; }
                    else
                    {
                        // The layout is saved only when closing actually proceeds, so a cancelled
                        // close keeps the earlier saved layout untouched.
                        e.Cancel = isCleanToCloseApp;
                        if (!e.Cancel) { _dockingLayout.SaveLayout(); }
                    }
                };
            }

            try
            {
                // args[0] is the program path, so a document passed on the command line, for
                // example by double-clicking a file, sits in args[1].
                var args = Environment.GetCommandLineArgs();
                if ((args.Length <= 1) || args[1].IsNullOrEmpty()) { return; }

                var fileName = args[1];
                if (File.Exists(fileName))
                {
                    NordenixLogHelper.AddUserAction($"OpenDocument from double click: {fileName}");
                    // The constructor cannot await, so the open task continues on its own;
                    // AskToSaveModification is false because no document is loaded yet.
                    OpenDocument(
                        new OpenRecordingModel()
                        {
                            FileName = fileName,
                            AskToSaveModification = false
                        });
                }
            }
            catch (NotSupportedException)
            {
                // ignored
            }
        }   
        #endregion

        #region Command Handlers
        /// <summary>
        /// Logs the action, then asks the docking layout to restore its default arrangement.
        /// </summary>
        private void ResetLayoutCommandHandler()
        {
            NordenixLogHelper.AddUserAction("Reset Layout.");
            _dockingLayout.ResetLayout();
        }

        /// <summary>
        /// Shows the About dialog modally; its license button opens the EULA HTML file from the
        /// application folder.
        /// </summary>
        private void _aboutCommandHandler()
        {
            AboutWindow aboutwindow = new AboutWindow();
            aboutwindow.ShowLicenseAgreementBtn.Click += (_, _) =>
            {
                HtmlHelper.OpenHtml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NFEULA.html"));
            };
            App.BindPopupToMainWindow(aboutwindow);
            aboutwindow.ShowDialog();
            
        }

        /// <summary>
        /// Suggests the current file name without folder or extension, for example "Session1" for
        /// "Session1.nfx"; with no current path it passes null, so SaveDocument falls back to its
        /// timestamped default name.
        /// </summary>
        private void _saveAsDocumentCommandHandler()
        {
            NordenixLogHelper.AddUserAction($"SaveAsDocumentCommandHandler.");
            SaveDocument(string.IsNullOrEmpty(ApplicationHelper.GetCurrentRecordingFilePath()) ? null : Path.GetFileNameWithoutExtension(ApplicationHelper.GetCurrentRecordingFilePath()));
        }

        /// <summary>
        /// Returns true when the caller may go on: nothing to save, recording mode (the prompt
        /// returns None), or Yes followed by a successful save. Returns false after No, Cancel or a
        /// failed save; Cancel also sets cancelled so callers can stop entirely.
        /// </summary>
        private bool _checkCloseDocument(out bool cancelled)
        {
            // The view manager decides what kind of save is needed; DoNotSave skips the prompt
            // entirely.
            var saveStatus = ViewManager.AnyChangeToBeSaved();         

            cancelled = false;
            if (saveStatus == SaveStatus.DoNotSave) { return true; }

            var result = _askForSaving();

            if (result == CustomDialogResults.None) { return true; }

            if (result == CustomDialogResults.Cancel) { cancelled = true; }

            if (result == CustomDialogResults.Yes)
            {
                var isSuccess = false;
                // A status other than SaveFile or SaveNewFile leaves isSuccess false, so
                // the method returns false even when the user answered Yes.
                switch (saveStatus)
                {
                    case SaveStatus.SaveFile:
                        // SaveFile writes to the existing document through the in-place save path.
                        isSuccess = _saveDocumentToCurrentRecording();
                        break;
                    case SaveStatus.SaveNewFile:
                        // SaveNewFile needs a location, so the Save As dialog is shown.
                        isSuccess = SaveDocument();
                        break;
                }
                if (isSuccess) { return true; }
            }            
            
            return false;
        }

        /// <summary>
        /// Closing the window raises the Closing handler set in the constructor, so the save prompt
        /// and layout save happen there.
        /// </summary>
        private void _exitCommandHandler()
        {
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Close();
            }
        }

        private void _openHelpHtml()
        {
            try
            {
                // UseShellExecute lets the operating system open the HTML help page with its
                // default handler instead of starting it as an executable.
                Process.Start(new ProcessStartInfo
                {
                    FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NFEEGHelpFiles", "nfeegHelpMain.html"),
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                this.MessageBoxService.ShowError($"Could not open Help. Reason:{ex.Message}");
            }
        }

        /// <summary>
        /// Builds export settings from the export dialog choices plus the selection and marker
        /// state gathered from events. On any invalid choice the settings become null and the
        /// returned result carries IsSuccessful false and an error message.
        /// </summary>
        private DataResult<NFXExportSettings> _getNFXExportSettings(ChannelViewType selectedChannelViewType,
            MontageType selectedMontageType,
            List<int> averageReferenceExcludedChannels,
            AnalysisTimeType selectedAnalysisTimeType,
            bool isRaw)
        {
            // Filtering is left null for raw export or when the view manager bypasses filters,
            // which later shows as unfiltered raw data in the confirmation text.
            var retVal = new NFXExportSettings
            {
                FilteringSettings = isRaw || ViewManager.FilterByPass ? null : ViewManager.FilteringOptions,
                MontageType = selectedMontageType,
                AverageReferenceExcludedChannels = averageReferenceExcludedChannels,
                MontageSetting = new MontageOutputSetting { OutputView = selectedChannelViewType, IncludeHR = true}
            };

            string errorMessage = null;
            switch (selectedAnalysisTimeType)
            {
                case AnalysisTimeType.WholeData:
                    // Index bounds of -1 mark the whole recording rather than a range.
                    retVal.IndexMin = -1;
                    retVal.IndexMax = -1;
                    break;
                case AnalysisTimeType.FreeSelection:        // Update indices to the selected range
                    // _isRangeSelected is false when the last WindowSelection event had From
                    // equal to To. A zero-length selection is therefore rejected here.
                    if (_isRangeSelected)
                    {
                        // The selected window's From and To are used as sample indices for the
                        // exported range.
                        retVal.IndexMin = _windowedSelection.From;
                        retVal.IndexMax = _windowedSelection.To;
                    }
                    else
                    {
                        retVal = null;
                        errorMessage = "No range selected for 'Free Selection'.";
                    }
                    break;                
                case AnalysisTimeType.SelectedMarkers:      // Update index list of the selected markers
                    // Marker-based export needs both the Show Only Selected Markers option on and
                    // at least one selected marker; each failure gets its own message.
                    if (_isShowOnlySelectedMarkers)
                    {
                        if (_selectedMarkersModel?.SelectedMarkers != null && _selectedMarkersModel.SelectedMarkers.Any())
                        {
                            var markerList = new List<int>();

                            foreach (var marker in _selectedMarkersModel.SelectedMarkers)
                            {
                                // Each selected marker name is turned into its index in the view
                                // manager's marker list; that index is later used to look up the
                                // name for the confirmation text.
                                markerList.Add(ViewManager.GetMarkerIndex(marker.Name));
                            }
                            retVal.SelectedMarkerLabels = markerList;
                        }
                        else
                        {
                            retVal = null;
                            errorMessage = "No markers selected for 'Selected Markers'.";
                        }
                    }
                    else
                    {
                        retVal = null;
                        errorMessage = "'Selected Markers' option is not checked.";
                    }
                    break;
                default: // Unsupported cases goes here
                    retVal = null;
                    errorMessage = "Unsupported or invalid analysis time type.";
                    break;
            }

            // If not a marker (boundary) call, check there is any boundary marker is in the List
            // and set the property in the Export Settings object
            if (retVal != null && selectedAnalysisTimeType != AnalysisTimeType.SelectedMarkers)
            {
                // The boundary marker is looked up by its constant name in the selected marker
                // set; if present, its index is stored so the export can use it.
                var boundaryMarker = _selectedMarkersModel?.SelectedMarkers?.FirstOrDefault(m => m.Name == MarkerConsts.BoundaryMarkerName);

                if (boundaryMarker != null)
                {
                    var boundaryIndex = ViewManager.GetMarkerIndex(MarkerConsts.BoundaryMarkerName);
                    retVal.BoundaryMarkerLabelId = boundaryIndex;
                }
            }
                       
            // Information is empty on success and holds the error message on failure, for the
            // caller to display.
            var result =  new DataResult<NFXExportSettings>
            {
                Data = retVal,
                IsSuccessful = retVal != null,
                Information = retVal != null ? string.Empty : errorMessage
            };

            return result;
        }

        private void _powerAnalysisCommandHandler()
        {
            // Only publishes an event with no data; whichever component handles
            // AnalyzeButtonSimulate performs the analysis.
            EEGPrismHelper.PublishInterComponentEvent(this.EventAggregator, InterComponentEventType.AnalyzeButtonSimulate, null);
        }

        private void _exportDocumentCommandHandler()
        {
            // Export needs a loaded document, so it is refused while recording.
            if (IsRecordingMode)
            { MessageBoxService.ShowInformation("Not available in recording mode."); return; }

            var exportWindowVm = new ExportWindowViewModel();

            // The dialog's channel view choices come from the application service before the
            // window is shown.
            exportWindowVm.SetChannelViewTypes(_eegAppService.GetChannelViewTypes());
            var exportWindow = new ExportWindow() {DataContext = exportWindowVm};
            exportWindow.ShowDialog();

            if (!exportWindowVm.IsConfirmed) 
            {
                MessageBoxService.ShowWarning("Export Cancelled.");
                return;
            }

            // Settings are built before the file dialog, so an invalid time selection is reported
            // without asking for a path.
            var exportSettingsResult = _getNFXExportSettings(
                    exportWindowVm.SelectedChannelViewType,
                    exportWindowVm.SelectedMontageType,
                    ViewManager.MontageOptions.AverageReferenceExcludedChannels,
                    exportWindowVm.SelectedAnalysisTimeType,
                    exportWindowVm.IsRaw);

            if (!exportSettingsResult.IsSuccessful)
            {
                MessageBoxService.ShowError(exportSettingsResult.Information, "Export Error");
                return;
            }

            var saveFileDialog = new SaveFileDialog 
            { 
                Title = $"Save As",
                DefaultExt = "edf",
                Filter = "Extensible Data File (XDF) File Format (*.xdf)|*.xdf|" +
                "European Data File Plus Format (EDF+) (*.edf)|*.edf"
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                var exportSettings = exportSettingsResult.Data;
                var selectedFilteringOptions = exportSettings.FilteringSettings;
                // The chosen path goes into the settings that the view manager export uses.
                exportSettings.FilePath = saveFileDialog.FileName;

                // The confirmation text starts with the filter state: unfiltered raw data when
                // FilteringSettings is null, otherwise band-pass, notch and frequency range,
                // followed by the montage type.
                string exportInfoMessage = $"You are Exporting: {Environment.NewLine}" +
                $"{ (selectedFilteringOptions == null ? "Unfiltered raw data" : $"Filtered{Environment.NewLine}" +
                $"BandPassEnabled: {selectedFilteringOptions.BandPassEnabled}, " +
                $"NotchType: {selectedFilteringOptions.NotchType}, " +
                $"Frequency: {selectedFilteringOptions.FMin}-{selectedFilteringOptions.FMax}")}" +
                $"{Environment.NewLine}Montage Type: {exportSettings.MontageType}{Environment.NewLine}";

                switch (exportSettings.TimeType)
                {
                    case AnalysisTimeType.WholeData:
                        exportInfoMessage += $"Whole Data";
                        break;
                    case AnalysisTimeType.FreeSelection:
                        // Sample indices become seconds by dividing by the sampling rate; for
                        // example 7680 at 256 Hz is 30 seconds, shown as 00:00:30.
                        var selectedTimeRangeStart = TimeSpan.FromSeconds(exportSettings.IndexMin / ViewManager.SamplingRate);
                        var selectedTimeRangeEnd = TimeSpan.FromSeconds(exportSettings.IndexMax / ViewManager.SamplingRate);
                        exportInfoMessage += $"Selected interval: " +
                        $"[{selectedTimeRangeStart.ToString(@"hh\:mm\:ss")}" +
                        $" - " +
                        $"{selectedTimeRangeEnd.ToString(@"hh\:mm\:ss")}]";
                        break;
                    case AnalysisTimeType.SelectedMarkers:
                        var markerList = ViewManager.GetMarkers();
                        exportInfoMessage += $"Selected Marker(s):";
                        foreach (var markerIdx in exportSettings.SelectedMarkerLabels)
                        {
                            // Each marker adds " name," and the Remove below drops the final
                            // comma, so indices for A and B give "Selected Marker(s): A, B".
                            exportInfoMessage += $" " + markerList.ElementAt(markerIdx).Name + ",";
                        }
                        exportInfoMessage = exportInfoMessage.Remove(exportInfoMessage.Length - 1);
                        break;
                    default:
                        throw new Exception($"No Export for {exportSettings.TimeType} TimeType.");
                }

                exportInfoMessage += $"{Environment.NewLine}" +
                $"View Type: {exportSettings.MontageSetting.OutputView}";
                exportInfoMessage += Environment.NewLine + "Note: If you are going to use a 3rd party application to analyze this data, we always recommend to export the unfiltered whole data.";

                // Custom button labels and a fixed dialog size are passed; Cancel stops the export
                // with a warning.
                var userInput = MessageBoxService.ShowOkCancel(exportInfoMessage, "Export Info", Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Question, ["Continue", "Cancel"], 600, 500);
                if (userInput == CustomDialogResults.Cancel)
                {
                    MessageBoxService.ShowWarning("Export Cancelled", "Export");
                    return;
                }

                // Only .edf and .xdf are exported; the comparison is exact, so the extension must
                // match in lower case.
                var ext = Path.GetExtension(saveFileDialog.FileName);

                if (ext == ".edf" || ext == ".xdf")
                {
                    // The extension alone picks the EDF or XDF writer of the view manager.
                    var exportResult = ext == ".edf" ? ViewManager.ExportToEDF(exportSettings) : ViewManager.ExportToXDF(exportSettings);

                    if (exportResult.IsSuccessful)
                    { MessageBoxService.ShowInformation("Export completed."); }
                    else
                    {
                        // A failure shows the result's Information when present, otherwise its
                        // exception message.
                        if (!string.IsNullOrEmpty(exportResult.Information))
                        {
                            MessageBoxService.ShowError(exportResult.Information, "Export Error");
                        }
                        else
                        {
                            MessageBoxService.ShowError(exportResult.Exception.Message, "Export Error");
                        }
                    }
                }
                else
                { 
                    MessageBoxService.ShowInformation("Unsupported export file extension: " + ext + ". Please select edf, xdf, nfe or nfb.");
                }
            }
            else
            {
                // Reached when the file dialog is closed without choosing a path.
                MessageBoxService.ShowWarning("Export cancelled.");
            }
        }

        /// <summary>
        /// Asks the user, whether information would like to be saved
        /// </summary>
        private CustomDialogResults _askForSaving()
        {
            // Recording mode returns None without a prompt, which _checkCloseDocument treats as
            // permission to continue.
            if (IsRecordingMode) 
            {
                return CustomDialogResults.None;
            }
            return MessageBoxService.ShowYesNoCancel("There is unsaved recording in memory. Do You want to save it?", Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Question);
        }

        /// <summary>
        /// This is started from File menu.
        /// </summary>
        private void _startNewSession()
        {
            // Runs the unsaved-change check, then resets the view manager and refreshes views as a
            // new session.
            NordenixLogHelper.AddUserAction("StartNewSession");
            var result = _checkCloseDocument(out var isCancelled);
            if (isCancelled) { return; }
            // A false check result opens the Save As dialog before the reset; the reset runs
            // whatever that dialog returns.
            if (!result) { SaveDocument(); }
            ViewManager.Reset();
            // Passing true tells listeners of RecordingModeChanged that this is a new session
            // rather than a finished recording.
            InvalidateViews(true);

            // Cleared so a later Save on the new session goes through Save As instead of writing
            // to a previous file path.
            ApplicationHelper.OpenedByRecording = false;
        }

        /// <summary>
        /// Opens an existing nfb or nfe file
        /// </summary>
        private async Task _openDocument()
        {
            NordenixLogHelper.AddUserAction("OpenDocument");
            // Same close check and fallback save as a new session, done before the file dialog
            // appears.
            var result = _checkCloseDocument(out var isCancelled);
            if (isCancelled) { return; }
            if (!result) { SaveDocument(); }

            var openFileDialog = new OpenFileDialog
            {
                Title = "Open an Existing Document",
                Filter = "All supported file formats (*.nfx; *.nfe; *.nfb; *.xdf; *.edf; *.erp)|*.nfx; *.nfe; *.nfb; *.xdf; *.edf; *.erp|" +
                "MelroTor files (*.nfx; *.nfe; *.nfb)|*.nfx; *.nfe; *.nfb|" +
                "Legacy NFEEG File Formats (*.nfe; *.nfb)|*.nfe; *.nfb|" +
                "Extended Data Format (*.xdf)|*.xdf|" +
                "European DataFile Format (*.edf)|*.edf|" +
                "MelroTor File Format (*.nfx)|*.nfx|" +
                "Nordenix ERP File Format (*.erp)|*.erp"
            };

            if (openFileDialog.ShowDialog() != true) { return; }

            // ERP archives take a separate path that extracts tasks first; the extension match is
            // exact.
            if (Path.GetExtension(openFileDialog.FileName).Equals(".erp")) 
            {
                await _openERPDocument(openFileDialog.FileName);
                return;
            }

            NordenixLogHelper.AddUserAction($"OpenDocument: {openFileDialog.FileName}");
            // AskToSaveModification is false because the unsaved-change check already ran above.
            await OpenDocument(new OpenRecordingModel
            {
                FileName = openFileDialog.FileName,
                AskToSaveModification = false
            });                
           
        }


        /// <summary>
        /// Opens an Erp file and processes recording task selection
        /// </summary>
        private async Task _openERPDocument(string fileName)
        {

            // The indicator is set free in the finally block, so early returns inside the try also
            // release it.
            var busyIndicator = _busyIndicatorService.InitBusyIndicator();

            Exception exception = null;

            try
            {
                // A false result from the cut-off date check stops the open before any extraction.
                if(!CutOffDateHelper.CheckMediaCutOffDate(true)) { return; } //check for license

                NordenixLogHelper.AddUserAction($"OpenERPDocument: {fileName}");

                // Extract & parse ERP and create data models
                var erpDataController = new ERPDataController(Path.Combine(EEGAppResourcesController.EEGExtractERPTempFolder, "Temp_" + DateTime.Now.ToString("yyyy_MM_dd_hh_mm_ss")));
                // Extraction goes into a new temp folder named with the current time; the returned
                // summary holds each task's video path and offset.
                var summaryInfo = erpDataController.OpenERPData(fileName);

                // Get user decision for recording task to analyze
                var taskPopup = new TaskSelectionPopup(erpDataController.AudioTaskFilePath, erpDataController.VisualTaskFilePath, erpDataController.MixedTaskFilePath);
                App.BindPopupToMainWindow(taskPopup);            
                // Closing the task popup without confirming stops the open.
                if(taskPopup.ShowDialog() != true) { return; }

                string selectedFilePath;
                string videoFilePath;
                double videoOffset;
                // The chosen task decides which extracted recording is opened and which video and
                // offset are attached; an unknown task ends the method.
                switch (taskPopup.SelectedTask)
                {
                    case ERPTaskType.Audio:
                        selectedFilePath = erpDataController.AudioTaskFilePath;
                        videoFilePath = summaryInfo.AudioTaskSummary.VideoPath;
                        videoOffset = summaryInfo.AudioTaskSummary.VideoOffset;
                        break;
                    case ERPTaskType.Visual:
                        selectedFilePath = erpDataController.VisualTaskFilePath;
                        videoFilePath = summaryInfo.VisualTaskSummary.VideoPath;
                        videoOffset = summaryInfo.VisualTaskSummary.VideoOffset;
                        break;
                    case ERPTaskType.Mixed:
                        selectedFilePath = erpDataController.MixedTaskFilePath;
                        videoFilePath = summaryInfo.MixedTaskSummary.VideoPath;
                        videoOffset = summaryInfo.MixedTaskSummary.VideoOffset;
                        break;
                    default:
                        return;
                }

                NordenixLogHelper.AddUserAction($"OpenERPTask: " + taskPopup.SelectedTask.ToString());

                // The extracted task file opens through the normal open routine, which sets up
                // views, title and recent files.
                await OpenDocument(new OpenRecordingModel
                {
                    FileName = selectedFilePath,
                    AskToSaveModification = false
                });

                // If no valid video file path, return
                if (string.IsNullOrEmpty(videoFilePath)) { return; }

                // Create media file grid model
                var mediaGridModel = new MediaDefinitionGridModel()
                {
                    FilePath = videoFilePath,
                    Name = "ERPMedia1",
                    Offset = videoOffset,
                    VideoLength = VideoHelpers.GetVideoDuration(videoFilePath)
                };

                // The video is attached only after the recording has opened, so the media
                // definition belongs to the new document.
                ViewManager.AddMediaDefinition(mediaGridModel.ToMediaDefinition());
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                _busyIndicatorService.SetFree(busyIndicator);
            }
            if (exception != null) //moved out of finally to avoid deadlock
            {
                // The error is shown after the busy indicator is set free, so the dialog is not
                // shown behind the indicator.
                MessageBoxService.ShowError(exception.Message, $"I have failed to open this ERP document.");
            }
        }

        /// <summary>
        /// Opens an nfx, nfb, nfe, xdf or edf format
        /// </summary>
        public async Task OpenDocument(OpenRecordingModel model)
        {
            // Serves both the menu and external callers such as the OpenRecordingCommand event and
            // the command line.
            var busyIndicator = _busyIndicatorService.InitBusyIndicator();
            string errorMessage = string.Empty;
            try
            {
                // doesContinue carries the close check's result when one is asked for; only when
                // it is true is the file read and added to recent files.
                var doesContinue = true;

                if (model.AskToSaveModification)
                {
                    doesContinue = _checkCloseDocument(out var isCancelled);

                    if (isCancelled) { return; }
                }

                _busyIndicatorService.SetBusy(busyIndicator,"Open Document");

                if (doesContinue)
                {
                    // The view manager reads the file and may return an informational message,
                    // which is shown as a warning after the indicator is freed.
                    ViewManager.OpenDocumentFromFile(model.FileName, out var infoMessage);
                    errorMessage = infoMessage;
                    _addRecentFiles(model.FileName);
                    // Marks the document as file-backed so a later Save writes back to this path.
                    ApplicationHelper.OpenedByRecording = true;
                }
            }
            catch (Exception ex)
            {
                // The indicator is freed before the error dialog so the dialog can be used.
                _busyIndicatorService.SetFree(busyIndicator);

                MessageBoxService.ShowError(ex.Message, "I have failed to open this document.");

                // Diagnostics are logged only when the exception helper returns true.
                var result = ExceptionHelper.SendDiagnostics(ex);
                if (result)
                {
                    await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Failure in opening document");
                }
                return;
            }

            // Refreshes bindings, pages and toolbars for the new document before listeners receive
            // DocumentOpened.
            InvalidateViews();

            EEGPrismHelper.PublishInterComponentEvent(this.EventAggregator, InterComponentEventType.DocumentOpened, null);
            ApplicationHelper.SetTitle(model.FileName);
            _busyIndicatorService.SetFree(busyIndicator);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                MessageBoxService.ShowWarning(errorMessage);
            }
            // After a successful open the EEG plot page is shown.
            _dockingLayout.Navigate(NavigationController.NavigateToEEGPlot);
        }

        /// <summary>
        /// Keeps up to five recent files with the newest first. With [a,b,c,d,e] and a new f the
        /// list becomes [f,a,b,c,d]; reopening c removes it first, leaving four, giving
        /// [c,a,b,d,e].
        /// </summary>
        private void _addRecentFiles(string fileName)
        {
            var existingRecentFiles = ViewManager.RecentFiles;
            var allRecentFiles = new List<string> { fileName };
            if (existingRecentFiles.IsNullOrEmpty())
            {
                ViewManager.SetRecentFiles(allRecentFiles);
                return;
            }
            // Removing an existing entry moves a reopened file to the front instead of listing it
            // twice.
            if (existingRecentFiles.Any(x => x == fileName))
            {
                existingRecentFiles.Remove(fileName);
            }

            // Four older entries plus the new one keep the total at five.
            var resultAllRecentFiles = existingRecentFiles.Count >= 5
                ? allRecentFiles.Concat(existingRecentFiles.Take(4)).ToList()
                : allRecentFiles.Concat(existingRecentFiles).ToList();

            ViewManager.SetRecentFiles(resultAllRecentFiles);
        }


        /// <summary>
        /// Returns true only when the view manager says the document can be saved. Otherwise it
        /// explains why and offers the document dashboard; it returns false either way, including
        /// in recording mode.
        /// </summary>
        private bool _checkSaveDocument()
        {
            if (ViewManager.IsRecordingMode)
            {
                MessageBoxService.ShowError("Please make a recording or open a previous recording first.");
                return false;
            }
            var saveStatus = ViewManager.CanSaveDocument();
            if (saveStatus.CanSave) { return saveStatus.CanSave; }

            var message = saveStatus.Message + "\n Please select one of the following.";
            var userInput = MessageBoxService.ShowOkCancel(
                message, 
                "I need something more in order to save this document...",
                Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Question, ["Go to Dashboard", "Cancel"]);
            if (userInput == CustomDialogResults.OK)
            {
                Navigate(NavigationController.NavigateToDocumentDashboard);
            }
            return false;
        }

        private void _saveDocumentHandler()
        {
            NordenixLogHelper.AddUserAction("SaveDocumentHandler");
            // The Save menu ignores the boolean result; the called method reports outcomes itself.
            _saveDocumentToCurrentRecording();
        }
        /// <summary>
        /// Saves in place when the document is file-backed and through Save As otherwise, then may
        /// offer to move the file into the patient's folder. Returns true only after a successful
        /// save.
        /// </summary>
        private bool _saveDocumentToCurrentRecording()
        {
            if (!_checkSaveDocument()) { return false;}

            bool isSave;
            // A file-backed document is written back to its current path. A cancelled or
            // failed write leaves isSave false.
            if (ApplicationHelper.OpenedByRecording)
            {
                isSave = _saveDocument(ApplicationHelper.GetCurrentRecordingFilePath());
            }
            else
            {
                isSave = SaveDocument();
            }
            // When the save returns false, the method returns false and skips the
            // patient-folder step.
            if (!isSave) { return false; }
            // The patient-folder offer depends on a user setting and uses the path just saved.
            if (_settingsService.PatientAskSaving)
            {
                var recordingFilePath = ApplicationHelper.GetCurrentRecordingFilePath();
                // The async check is waited on synchronously; a non-empty result is shown as the
                // question text and means a move is offered.
                var newFilePath = ViewManager.RecordingIsInPatientFolder(recordingFilePath).Result;
                if (!string.IsNullOrEmpty(newFilePath))
                {
                    var answer = MessageBoxService.ShowYesNo(newFilePath, "Moving File to Patient's Folder", Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Question);
                    if (answer == CustomDialogResults.Yes)
                    {
                        // A non-empty returned path means the move worked, so the current path and
                        // window title follow the file.
                        var movedFilePath = ViewManager.MoveRecordingFileToPatientFolder(recordingFilePath).Result;
                        if (!string.IsNullOrEmpty(movedFilePath))
                        {
                            MessageBoxService.ShowInformation("Moved to related patient's folder.");
                            ApplicationHelper.SetCurrentRecordingFilePath(movedFilePath);
                            ApplicationHelper.SetTitle(movedFilePath);
                        }
                        else
                        {
                            MessageBoxService.ShowError("Cannot move recording to patient's folder");
                        }
                    }
                }
            }

            // After any successful save the document counts as file-backed, so the next Save
            // writes in place.
            ApplicationHelper.OpenedByRecording = true;

            return true;
        }

        /// <summary>
        /// Save the current document as a file.
        /// </summary>
        private bool SaveDocument(string fileName=null)
        {
            // Shows a save dialog and writes the document to the chosen path. Returns false on a
            // failed check, a dialog error, cancel or a failed write, and true once path, event
            // and recent files are updated.
            if (!_checkSaveDocument()) { return false; }

            // The patient's database folder, waited on synchronously, becomes the dialog's start
            // folder when non-empty.
            var patientFolder = ViewManager.GetDBPatientDirectoryInformation().Result;
            var saveFileDialog = new SaveFileDialog
            {
                Title = "Save Session As",
                DefaultExt = "nfx",
                Filter = "MelroTor files (*.nfx)|*.nfx;",
                FileName = fileName ?? $"Rec{DateTime.Now:yyyMMdd_HHmm}",
            };

            if (!string.IsNullOrEmpty(patientFolder))
            { saveFileDialog.InitialDirectory = patientFolder; }

            bool result;

            try
            {
                // ShowDialog returns a nullable bool, read with Value here.
                result = saveFileDialog.ShowDialog().Value;
            }
            catch (ArgumentException)
            {
                MessageBoxService.ShowInformation("Save As Dialog Window failed. Check your selected save path and try again. If the error persists, exit NF-EEG, re-launch NF-EEG and use the temporary recordings folder (Home->Options->Open Temporary Record) to recover the file.");
                return false;
            }
            catch (InvalidOperationException)
            {
                MessageBoxService.ShowInformation("Unable to Show Dialog for saving the file. Check your selected save path and try again. If the error persists, exit NF-EEG, re-launch NF-EEG and use the temporary recordings folder (Home->Options->Open Temporary Record) to recover the file.");
                return false;
            }

            if (!result)
            {
                MessageBoxService.ShowInformation("Saving current session is cancelled.");
                return false;
            }

            // Read before the write because _saveDocument replaces the current recording path with
            // the new one.
            string prevFilePath = ApplicationHelper.GetCurrentRecordingFilePath();

            if (!_saveDocument(saveFileDialog.FileName)) { return false; }


            string prevFolder = Directory.GetParent(prevFilePath).FullName;
            string newFolder = Directory.GetParent(saveFileDialog.FileName).FullName;

            // Media counts only when the view manager returns a MediaDefinitionList that has at
            // least one entry.
            bool hasMediaFile =
                ViewManager.GetMediaDefinitions() is MediaDefinitionList mediaDefinitionList
                && mediaDefinitionList.Any();

            // For asking to move videos when saving the current recording 
            // as new file (Home/File/Save As menu option). We dont ask for
            // LSL videos that record from NF-EEG because these files are
            // hard to move.
            bool isLSLMode = _deviceService.SelectedEEGSource == EEGDeviceSelectionType.LSLSource;

            // The move question appears only outside LSL mode, with media present, and when the
            // new folder differs from the previous one.
            if (!isLSLMode &&
                hasMediaFile &&
                !newFolder.Equals(prevFolder))
            {
                var userInput = MessageBoxService.ShowYesNo("Would you like to move the video file to the patient folder?", Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Question);
                if(userInput == CustomDialogResults.Yes)
                { 
                    ViewManager.MoveMediaDefinitionsToFolder(Directory.GetParent(saveFileDialog.FileName).FullName); 
                }
            }

            // Set again here after _saveDocument, which may have set it already, and then
            // FileSaved goes out to other components.
            ApplicationHelper.SetCurrentRecordingFilePath(saveFileDialog.FileName);
            EEGPrismHelper.PublishInterComponentEvent(this.EventAggregator, InterComponentEventType.FileSaved, null);
            _addRecentFiles(saveFileDialog.FileName);
            return true;
        }

        /// <summary>
        /// saves the current document
        /// </summary>
        private bool _saveDocument(string fileName)
        {
            // Differs from fileName only on the EDF/XDF branch, where it becomes the .nfx path
            // actually written, so path and title point at that file.
            string newFileName = fileName;
            string ext = Path.GetExtension(fileName);
            // Legacy .nfb and .nfe files are written through export after a warning that marking
            // information is lost.
            if (ext == ".nfb" || ext == ".nfe")   // Save .nfe or .nfb as legacy
            {
                var totalUserInput = MessageBoxService.ShowOkCancel("Saving in the old format may result in information loss (the marking information will not be saved). Are you sure?", Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Question);
                if (totalUserInput == CustomDialogResults.Cancel) 
                { 
                    MessageBoxService.ShowInformation("Saving is cancelled."); 
                    return false; 
                }            

                // The save check runs again inside the legacy branch. If it fails, or the
                // export fails, nothing is exported and the method returns false.
                if (_checkSaveDocument())
                {
                    // The legacy export covers the whole recording, marked by -1 bounds, with the
                    // current filter options.
                    var exportResult = ViewManager.ExportAsNfeNfb(new NFXExportSettings
                        {
                            FilePath = fileName,
                            IndexMin = -1, IndexMax = -1,
                            FilteringSettings = ViewManager.FilteringOptions
                        }
                    );
                    if (exportResult.IsSuccessful) { MessageBoxService.ShowInformation("Export completed."); }
                    else
                    {
                        if (!string.IsNullOrEmpty(exportResult.Information))
                        {
                            MessageBoxService.ShowError(exportResult.Information, "Export Error");
                        }
                        else
                        {
                            MessageBoxService.ShowError(exportResult.Exception.Message, "Export Error");
                        }
                        return false;
                    }
                }
                else { return false; }
            }
            else if (ext == ".edf" || ext == ".xdf")/*When user tries to save an edf file, we automatically create an nfx file and save it in nfx format, creating a new file in the same url*/
            {
                // EDF and XDF are not overwritten; the document is saved beside them with the same
                // name and an .nfx extension.
                var userInput = MessageBoxService.ShowOkCancel("I will save this edf/xdf file as a new file, with the same name, but with nfx extension in nfx format. Do you want to continue?", Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Question);
                if (userInput != CustomDialogResults.Cancel)
                {
                    try
                    {
                        // For example, Session1.edf becomes Session1.nfx in the same folder.
                        newFileName = Path.ChangeExtension(fileName, "nfx");
                        ViewManager.SaveDocument(newFileName);
                    }
                    catch (Exception ex)
                    {
                        MessageBoxService.ShowError("Error in Saving: "+ex.Message);
                        return false;
                    }
                }
                else
                {
                    MessageBoxService.ShowInformation("Saving is cancelled.");
                    return false;
                }

            }
            else
            {
                // When patient and recording details are required, hard errors send the user to
                // the dashboard, and a warning message lets the user continue with a default date
                // of birth or go to the dashboard.
                if (ViewManager.RequirePatientAndRecordingInformation)
                {
                    var result = ViewManager.CheckPatientInfoAndRecordingInfo();
                    if (!result.IsSuccessful)
                    {
                        MessageBoxService.ShowError(result.Information);
                        _dockingLayout.Navigate(NavigationController.NavigateToDocumentDashboard);
                        return false;
                    }
                    if (!result.Information.IsNullOrEmpty())
                    {
                        var willSkip = MessageBoxService.ShowOkCancel(result.Information, string.Empty,
                            Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Warning, ["Continue with default Date of Birth", "Go to Dashboard"]);
                        if (willSkip == CustomDialogResults.Cancel)
                        {
                            _dockingLayout.Navigate(NavigationController.NavigateToDocumentDashboard);
                            return false;
                        }
                    }
                }

                // The native save reports failure through CanSave and Message instead of throwing;
                // failures are logged for diagnostics.
                var saveStatus = ViewManager.SaveDocument(fileName);

                if (!saveStatus.CanSave)
                {
                    MessageBoxService.ShowError("I can not save this document: " + saveStatus.Message, "Saving Error");
                    NordenixLogHelper.LogForDiagnosticsAsync(new Exception("Log For Diagnosis"),
                        "Document save error:" + saveStatus.Message);
                    return false;
                }
            }

            ApplicationHelper.SetCurrentRecordingFilePath(newFileName);
            ApplicationHelper.SetTitle(newFileName);
            MessageBoxService.ShowInformation("Successfully saved.");
            return true;
        }

        /// <summary>
        /// Refreshes views as for a finished recording or opened document, not a new session.
        /// </summary>
        private void InvalidateViews()
        {
            InvalidateViews(false);
        }
        /// <summary>
        /// Raises the computed mode properties, refreshes docking pages and toolbars, and tells
        /// other components the mode changed.
        /// </summary>
        private void InvalidateViews(bool isNewSession)
        {
            RaisePropertyChanged(nameof(IsRecordingMode));
            RaisePropertyChanged(nameof(IsPlaying));
            _dockingLayout.InvalidateDocumentPages();
            _toolbarsManager.InvalidateToolbars();

            EventAggregator.GetEvent<InterComponentEvent>().Publish(
                new InterComponentEventArgs
                {
                    EventType = InterComponentEventType.RecordingModeChanged,
                    Data = isNewSession
                });

            // In recording mode no file is shown, so the default title is restored.
            if (IsRecordingMode) { ApplicationHelper.SetDefaultTitle(); }
        }

        /// <summary>
        /// Handles events from other components. Handlers that touch the UI run on the UI thread
        /// through the dispatcher; selection and marker events only store state for later exports.
        /// </summary>
        protected override void OnInterComponentEvent(InterComponentEventArgs eventArgs)
        {
            if (eventArgs.EventType == InterComponentEventType.OpenRecordingCommand)
            {
                var model = eventArgs.Data as OpenRecordingModel;
                // The returned task from OpenDocument is not awaited inside the dispatcher call.
                Application.Current.Dispatcher.Invoke(() => OpenDocument(model));
            }

            if (eventArgs.EventType == InterComponentEventType.RecordingEnded)
            {
                // A finished recording changes the mode, so views and bindings are refreshed.
                Application.Current.Dispatcher.Invoke(() => InvalidateViews());
            }

            if (eventArgs.EventType == InterComponentEventType.RecordingStarted)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    RaisePropertyChanged(nameof(IsPlaying));              
                });
            }

            if(eventArgs.EventType == InterComponentEventType.WindowSelection)
            {
                // Data is cast directly, so this event must carry a WindowedSelection.
                var rangeSelection = ((Presenter.Models.WindowedSelection)eventArgs.Data);
                _isRangeSelected = rangeSelection.To == rangeSelection.From ? false : true;
                _windowedSelection = rangeSelection;
            }

            if (eventArgs.EventType == InterComponentEventType.ShowMarkers)
            {
                // Stores the marker set used by the Selected Markers export and the boundary
                // marker lookup.
                _selectedMarkersModel = (ShowOnlySelectedMarkersModel)eventArgs.Data;
            }

            if (eventArgs.EventType == InterComponentEventType.ShowOnlySelectedMarkers)
            {
                var showForSelectedMarker = (ShowOnlySelectedMarkersModel)eventArgs.Data;
                _isShowOnlySelectedMarkers = showForSelectedMarker.ShowOnlySelected;
                // Toggling the option resets the stored window to an empty 0 to 0 range.
                _windowedSelection = new Presenter.Models.WindowedSelection(0, 0);
            }

            // The base class still receives every event after the handling here.
            base.OnInterComponentEvent(eventArgs);
        }

        private void Navigate(string navigatePath)
        {
            // A null path from a binding is ignored instead of being passed to the layout.
            if (navigatePath == null) { return; }
            
            _dockingLayout.Navigate(navigatePath);
        }      

        /// <summary>
        /// Returns the view manager's recent file list, which _addRecentFiles keeps at five entries
        /// at most.
        /// </summary>
        public List<string> GetRecentFiles()
        {
            return ViewManager.RecentFiles;
        }  
        #endregion
    }
}
