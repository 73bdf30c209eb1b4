/*
 * Gathers EEG recording files picked by the user, checks that each one can be reported on, and
 * turns them into a single .docx report. Picking files or changing IsCleanDataOnly starts a
 * background check. The check sets each record's validity, tooltip, colour and available channel
 * views. The views shared by every record then decide ReportChannelViewTypes, ChannelViewType and
 * whether the report button is enabled. Creating a report sends each record through the headless
 * pipeline in turn: open and apply filtering and montage, run power analysis, save the EEG plot,
 * the combined and stacked spectra and the head maps into that recording's report folder, and
 * return ReportSettings. The collected settings are passed to the report generator, and the
 * folders are deleted afterwards. GenerateReportAsync runs the same pipeline on the document the
 * view manager already holds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using Nordenix.Arction.Control.Helpers;
using Nordenix.Arction.Control.Markers;
using Nordenix.Arction.Control.Models.ChartStyles;
using Nordenix.Arction.Control.Models.Dtos;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Arction.Control.Models.Dtos.Markers;
using Nordenix.Arction.Control.Models.Enums;
using Nordenix.Arction.Control.RealtimeSpectrum;
using Nordenix.Arction.WPF.Helpers;
using Nordenix.Common.WPF.Consts;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.NFFile;
using MelroTor.Scenarios.Document.Calculators;
using MelroTor.Scenarios.Document;
using Nordenix.Report;
using Nordenix.Arction.Control.Models.HeadMaps;
using MelroTor.Presenter.Models;
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.Common.CascadeProcessing;
using Zalbezo.Common.WPF.Controls;
using Nordenix.Common.CascadeProcessing.Settings;
using Prism.Commands;
using System.IO;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.CoreUtils.PowerProcessing;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.PowerReportSfNet5;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.Services.DSP;
using Zalbezo.Common.DataTypes;
using Zalbezo.Common.WPF.Controls.Popups;
using MelroTor.Scenarios.Helpers;

namespace Nordenix.Common.WPF.ViewModels.Reports
{
    /// <summary>
    /// View model for the multi-recording report window. Its base component supplies ViewManager,
    /// MessageBoxService and CheckFileInUseProcess, which this class uses to reach the open
    /// document, show dialogs and test the target file.
    /// </summary>
    public class MultipleReportViewModel : NordenixCommonDocumentComponent<NFViewManagerBase>
    {
        /// <summary>
        /// Passed as adjustMarkerDataRequired when GenerateReportAsync builds a report for the open
        /// document; it is set once in the constructor.
        /// </summary>
        private bool _isShowOnlySelectedMarkers;

        /// <summary>
        /// Backing field for IsCleanDataOnly; the property setter, not this field, triggers
        /// revalidation.
        /// </summary>
        private bool _isCleanDataOnly;

        private bool _channelViewTypeVisibility;

        /// <summary>
        /// Output view used by the montage output setting and the head map availability check;
        /// _adjustReportChannelViewTypes resets it to the first view shared by all selected
        /// records.
        /// </summary>
        private ChannelViewType _channelViewType;

        /// <summary>
        /// All of these events start unsignalled. In the code shown, _montageOptionsApplied is set
        /// when filtering and montage options change, and _headMapReportCompleted is reset after
        /// the head maps are saved.
        /// </summary>
        private readonly AutoResetEvent _documentOpened;
        private readonly AutoResetEvent _montageOptionsApplied;
        private readonly AutoResetEvent _eegPlotReportCompleted;
        private readonly AutoResetEvent _combinedSpectrumReportCompleted;
        private readonly AutoResetEvent _combinedSpectrumRedrawCompleted;
        private readonly AutoResetEvent _headMapRedrawCompleted;
        private readonly AutoResetEvent _stackedSpectrumRedrawCompleted;
        private readonly AutoResetEvent _powerAnalysisCompleted;
        private readonly AutoResetEvent _stackedSpectrumReportCompleted;
        private readonly AutoResetEvent _headMapReportCompleted;
        private readonly AutoResetEvent _navigationCompleted;
        private readonly AutoResetEvent _renderingCompleted;
        /// <summary>
        /// Rebuilt by every validation run with one entry per selected record, in record order; its
        /// first entry supplies the default report file name.
        /// </summary>
        private List<PatientInformation> _patientInformations;

        private readonly ICommonSettingsService _settingsService;

        private readonly IBusyIndicatorService _busyIndicatorService;

        /// <summary>
        /// Set after a multi-recording report is written, which disables the report button until
        /// _reset clears it.
        /// </summary>
        public bool ReportGenerated { get; set; }

        /// <summary>
        /// Bound state of the report button; _updateReportButtonStatus is the only method in this
        /// class that assigns it.
        /// </summary>
        public bool IsEnableReportButton { get; set; }

        public string ReportButtonTooltip { get; set; }

        /// <summary>
        /// Bound busy flag; set by validation and report generation, cleared by their completion
        /// and error paths.
        /// </summary>
        public bool InProgress { get; set; }

        public DelegateCommand SelectRecordsCommand { get; }
        public DelegateCommand CreateReportCommand { get; }
        public DelegateCommand ResetCommand { get; }
        /// <summary>
        /// Takes the file name of the record to remove, which is matched against
        /// RecordingStateModel.FileName.
        /// </summary>
        public DelegateCommand<string> RemoveRecordCommand { get; set; }
        public DelegateCommand<Window> OnLoadedCommand { get; }
        /// <summary>
        /// Several methods replace this collection with a new one instead of editing it, and then
        /// raise the change, so the bound list redraws changed item colours and tooltips.
        /// </summary>
        public ObservableCollection<RecordingStateModel> SelectedRecords { get; set; }
        public MontageType SelectedMontage { get; set; }
        /// <summary>
        /// Channels left out of the average reference; GenerateReportAsync refills this list in
        /// place from the view manager's montage options.
        /// </summary>
        public List<int> AverageReferenceExcludedChannels { get; set; }
        public string ProgressMessage { get; set; }

        /// <summary>
        /// Marker selection used for .nfx files. If it is null when marker data is needed, the
        /// report pipeline replaces it with a model holding only a Clean marker, and that model is
        /// then reused for later records.
        /// </summary>
        private ShowOnlySelectedMarkersModel _selectedMarkersModel { get; set; }

        /// <summary>
        /// Requires every selected recording to contain a Clean marker interval, and is passed as
        /// adjustMarkerDataRequired for each record in the multi-recording report.
        /// </summary>
        public bool IsCleanDataOnly
        {
            get => _isCleanDataOnly;
            set
            {
                _isCleanDataOnly = value;
                RaisePropertyChanged(nameof(IsCleanDataOnly));
                // Rerunning validation makes the clean-marker rule take effect at once; it returns
                // early while there are no records.
                _validateSelectedRecordings();
            }
        }

        /// <summary>
        /// Raised for the bound view picker; it is also assigned from the shared views after each
        /// validation.
        /// </summary>
        public ChannelViewType ChannelViewType
        {
            get => _channelViewType;
            set
            {
                _channelViewType = value;
                RaisePropertyChanged(nameof(ChannelViewType));
            }
        }

        /// <summary>
        /// True only when at least one view is shared by all selected records; the view uses it to
        /// show or hide the view picker.
        /// </summary>
        public bool ChannelViewTypeVisibility
        {
            get => _channelViewTypeVisibility;
            set
            {
                _channelViewTypeVisibility = value;
                RaisePropertyChanged(nameof(ChannelViewTypeVisibility));
            }
        }

        /// <summary>
        /// Views that every selected record offers; an empty collection disables the report button.
        /// </summary>
        public ObservableCollection<ChannelViewType> ReportChannelViewTypes { get; set; }

        #region Constructor
        /// <summary>
        /// Same as the three-argument constructor, but starts with a given marker selection instead
        /// of building a default one at report time.
        /// </summary>
        public MultipleReportViewModel(bool isShowOnlySelectedMarkers, ShowOnlySelectedMarkersModel showOnlySelectedMarkersModel, ICommonSettingsService commonSettingsService, IBusyIndicatorService busyIndicator)
            : this(isShowOnlySelectedMarkers, commonSettingsService, busyIndicator)
        {
            _selectedMarkersModel = showOnlySelectedMarkersModel;
        }

        /// <summary>
        /// Sets up the events, commands and defaults: clean data required, LinkedEars montage, no
        /// excluded channels and an empty record list.
        /// </summary>
        public MultipleReportViewModel(bool isShowOnlySelectedMarkers, ICommonSettingsService commonSettingsService, IBusyIndicatorService busyIndicator)
        {
            _documentOpened = new AutoResetEvent(false);
            _montageOptionsApplied = new AutoResetEvent(false);
            _eegPlotReportCompleted = new AutoResetEvent(false);
            _combinedSpectrumRedrawCompleted = new AutoResetEvent(false);
            _stackedSpectrumRedrawCompleted = new AutoResetEvent(false);
            _headMapRedrawCompleted = new AutoResetEvent(false);
            _powerAnalysisCompleted = new AutoResetEvent(false);
            _combinedSpectrumReportCompleted = new AutoResetEvent(false);
            _stackedSpectrumReportCompleted = new AutoResetEvent(false);
            _headMapReportCompleted = new AutoResetEvent(false);
            _navigationCompleted = new AutoResetEvent(false);
            _renderingCompleted = new AutoResetEvent(false);
            _isShowOnlySelectedMarkers = isShowOnlySelectedMarkers;
            // SelectedRecords is still null here, so the validation triggered by this setter
            // returns without doing anything.
            IsCleanDataOnly = true;
            SelectedMontage = MontageType.LinkedEars;
            AverageReferenceExcludedChannels = new List<int> { };
            SelectedRecords = new ObservableCollection<RecordingStateModel>();

            SelectRecordsCommand = new DelegateCommand(_selectRecords);
            RemoveRecordCommand = new DelegateCommand<string>(_deleteSelectedRecord);
            CreateReportCommand = new DelegateCommand(_createMultipleReport);
            OnLoadedCommand = new DelegateCommand<Window>(_onLoadedCommandHandler);
            ResetCommand = new DelegateCommand(_reset);
            // This collection must exist before _updateReportButtonStatus and validation read it.
            ReportChannelViewTypes = new ObservableCollection<ChannelViewType>();
            _settingsService = commonSettingsService;
            _busyIndicatorService = busyIndicator;
            // With no records yet, the button starts disabled with the "Select a record" tooltip.
            _updateReportButtonStatus();
        }

        /// <summary>
        /// Runs when the window loads. If the report template is not compatible with the current
        /// settings, the window is closed; a null window is ignored.
        /// </summary>
        private void _onLoadedCommandHandler(Window window)
        {
            if (!NFReportHelper.CheckTemplateCompatibility(_settingsService, MessageBoxService).IsSuccessful)
            {
                window?.Close();
            }
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Clears the record list and the generated flag, so the user can pick new files and the
        /// button can be enabled again.
        /// </summary>
        private void _reset()
        {
            _updateProgress(false);
            SelectedRecords = new ObservableCollection<RecordingStateModel>();
            RaisePropertyChanged(nameof(SelectedRecords));
            ReportGenerated = false;
            RaisePropertyChanged(nameof(ReportGenerated));
            _updateReportButtonStatus();
        }

        /// <summary>
        /// Checks run in order and the first match wins. For example, a finished report disables
        /// the button with an empty tooltip even if some records are invalid. The button is enabled
        /// only when no report has been generated, at least one record is selected, every record is
        /// valid and at least one common view exists.
        /// </summary>
        private void _updateReportButtonStatus()
        {
            bool isEnableReportButton = true;
            string reportButtonTooltip = string.Empty;

            if (ReportGenerated)
            {
                isEnableReportButton = false;
            }
            else if (!SelectedRecords.Any())
            {
                isEnableReportButton = false;
                reportButtonTooltip = "Select a record to generate a report.";
            }
            else if (SelectedRecords.Any(x => !x.IsValid))
            {
                isEnableReportButton = false;
                reportButtonTooltip = "One or more files has issues. Please correct/remove them.";
            }
            else if (ReportChannelViewTypes.Count <= 0)
            {
                isEnableReportButton = false;
                reportButtonTooltip = "There is no common compatible view in selected records. Please correct/remove them.";
            }

            IsEnableReportButton = isEnableReportButton;
            ReportButtonTooltip = reportButtonTooltip;
            RaisePropertyChanged(nameof(ReportButtonTooltip));
            RaisePropertyChanged(nameof(IsEnableReportButton));
        }

        /// <summary>
        /// Builds one document from every settings entry, in list order, on the UI dispatcher. The
        /// caller blocks until the file is written and any follow-up prompt has been answered.
        /// </summary>
        private void _generateReportFile(List<ReportSettings> settingsList, string fileName, bool askToShowReportFile)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                NordenixPowerReportBase pr = new PowerReportSf(_settingsService);

                pr.GenerateMultiRecordingReport(fileName, settingsList);
                if (askToShowReportFile)
                {
                    _askShowReportFile(fileName);
                }
            });
        }

        /// <summary>
        /// Sets the bound busy flag and raises its change.
        /// </summary>
        private void _updateProgress(bool inProgress)
        {
            InProgress = inProgress;
            RaisePropertyChanged(nameof(InProgress));
        }

        /// <summary>
        /// Sets the bound status text; an empty string clears it.
        /// </summary>
        private void _updateProgress(string message)
        {
            ProgressMessage = message;
            RaisePropertyChanged(nameof(ProgressMessage));
        }

        /// <summary>
        /// Finds the record by file name and sets its colour. It then rebuilds the collection so
        /// the list shows the new colour.
        /// </summary>
        private void _updateRecordingProgress(string recordingFileName, string color)
        {
            var index = SelectedRecords.ToList().FindIndex(x => x.FileName == recordingFileName);
            SelectedRecords[index].BackgroundColor = color;
            SelectedRecords = new ObservableCollection<RecordingStateModel>(SelectedRecords.ToList());
            RaisePropertyChanged(nameof(SelectedRecords));
        }

        /// <summary>
        /// Prepares one recording's report content and returns its ReportSettings, or null when the
        /// power analysis gives no power data. The recording's report folder is emptied first.
        /// Then, on a worker thread, the method optionally opens the file, applies filtering and
        /// montage, runs power analysis and saves the EEG plot, combined spectrum, stacked spectrum
        /// and head map images, reporting progress at 0, 20, 40, 60, 80 and 100. Any failure frees
        /// the busy indicator, clears the busy flag and rethrows.
        /// </summary>
        private async Task<ReportSettings> _generateAllReportImagesAndSettingsHeadless(BusyIndicatorPopup busyIndicator, bool adjustMarkerDataRequired, NFXDocumentAdapter adapter, string filePath, bool openFileFromFilePath)
        {
            _busyIndicatorService.SetBusy(busyIndicator, "Generating Report...");

            string reportDirPath = CommonPathConst.ReportDirPath(filePath);
            var settings = new ReportSettings();

            try
            {
                // Deletes images left by an earlier run for this recording before any new ones are
                // written.
                if (Directory.Exists(reportDirPath))
                {
                    DirectoryInfo di = new DirectoryInfo(reportDirPath);
                    di.Delete(true);
                }
                Directory.CreateDirectory(reportDirPath);
            }
            catch (Exception e)
            {
                _busyIndicatorService.SetFree(busyIndicator);
                _updateProgress(false);
                throw;
            }

            try
            {
                // The pipeline runs inside this awaited task, and settings is assigned inside it
                // before being returned below.
                await Task.Run(async () =>
                {
                    _busyIndicatorService.SetBusyProgress(busyIndicator, 0, "Report started...");

                    // When false, the adapter is assumed to already hold the document, as in
                    // GenerateReportAsync, which passes the view manager's adapter.
                    if (openFileFromFilePath)
                    {
                        adapter.FromNFXDocumentFilePath(filePath);
                    }

                    // HR channel index; a negative value means the recording has no HR channel, so
                    // HR is included only when the setting is on and the channel exists.
                    var c = adapter.HRChannelIndex;

                    var montageOptions = new MontageOptions()
                    {
                        MontageType = SelectedMontage,
                        AverageReferenceExcludedChannels = AverageReferenceExcludedChannels,
                        OutputSetting = new MontageOutputSetting()
                        {
                            IncludeHR = _settingsService.IsIncludeHR && (c >= 0),
                            OutputView = ChannelViewType
                        }
                    };

                    int samplingRate = adapter.SamplingRate;
                    // Only the extension is needed here. Marker indices are built only for .nfx
                    // files; other types report without marker filtering.
                    FileInfo fi = new FileInfo(Path.GetFileName(filePath));
                    var isNFX = fi.Extension == ".nfx";

                    EquatableList<int> markerLabelIndices = null;

                    if (isNFX)
                    {
                        // Each selected marker's Id is looked up by name among the recording's
                        // markers, giving one index per selected marker. A marker with no match
                        // adds -1.
                        if (adjustMarkerDataRequired)
                        {
                            var mlList = adapter.GetMarkers();
                            if (_selectedMarkersModel == null)
                            {
                                _selectedMarkersModel = new ShowOnlySelectedMarkersModel
                                {
                                    SelectedMarkers = new List<MarkerModel>
                                    {
                                        new MarkerModel(samplingRate)
                                        {
                                            Id = "Clean",
                                            Name = "Clean",
                                            IsViewSelected = true
                                        }
                                    }
                                };
                            }
                            markerLabelIndices = new EquatableList<int>();
                            foreach (var item in _selectedMarkersModel.SelectedMarkers)
                            {
                                markerLabelIndices.Add(mlList.FindIndex(m => m.Name.Equals(item.Id)));
                            }
                        }
                    }

                    // Filtering, montage and marker options are applied only to a file opened
                    // here; a document that is already loaded keeps its current processed data.
                    if (openFileFromFilePath)
                    {
                        adapter.SetSeazonedData(new SeazonedDataOptions()
                        {
                            FilteringOptions = _settingsService.Filtering,
                            MontageSettings = montageOptions,
                            MarkerLabelIndices = markerLabelIndices
                        });
                    }

                    // Decides whether head maps are produced for this view and montage pair.
                    var isAvailableForMontageTypeSelection = MontageHelper.IsAvailableHeadMap(ChannelViewType, SelectedMontage);

                    var calculator = new PowerAnalysisCalculator(adapter);
                    // Power analysis must finish before the spectrum and the head maps are read
                    // from the calculator.
                    calculator.Calculate(null, new ADSPService(), new CancellationTokenSource());

                    // Null or empty processed data stops this recording with an exception, which
                    // the outer handler turns into freeing the busy indicator and rethrowing.
                    var allChannelData = adapter.GetSeazonedData(_settingsService.IsIncludeHR && (c >= 0));
                    if (allChannelData == null)
                    {
                        throw new Exception("Data is null.");
                    }

                    if (!allChannelData.Any())
                    {
                        throw new Exception("Data is empty.");
                    }

                    var eegStartupScreenLength = _settingsService.EEGStartupScreenLength;
                    var eegTempDivision = _settingsService.EEGTempDivision;

                    // If the adapter gives no names for the montage, the 19 default channel names
                    // are used, keyed 0 to 18 in list order.
                    var channelNames = adapter.GetChannelNames(SelectedMontage, montageOptions.OutputSetting);
                    if (channelNames == null)
                    {
                        channelNames = new Dictionary<int, string>();
                        var defaultChannelNames = EEG1020Helper.NordenixChannelNames19;
                        for (int k = 0; k < defaultChannelNames.Count; k++)
                        {
                            channelNames.Add(k, defaultChannelNames[k]);
                        }
                    }

                    // Colours come from the selected chart schema and are matched to the channel
                    // names.
                    var channelsWithColors = ColorHelper.GetChannelWithColors(GetChartStyle().GetSelectedSchema().ChartProperty, channelNames);
                    var channels = SeriesChartHelper.SetChannels(channelsWithColors, eegTempDivision, 0);

                    // Each headless chart save is awaited before its progress step is reported, so
                    // the percentages follow finished files.
                    await WpfExecution.RunAsync(() => ReportHelper.SaveHeadlessEEGPlot(allChannelData, samplingRate, eegStartupScreenLength, eegTempDivision, channels,
                        CommonPathConst.ReportEEGPlot(filePath)));
                    _busyIndicatorService.SetBusyProgress(busyIndicator, 20, "Saving eeg plot charts completed");

                    var spectrum = calculator.GetSpectrum();
                    // Without power data every remaining chart is skipped, the busy indicator is
                    // freed and the method returns null.
                    if (spectrum.Powers == null)
                    {
                        settings = null;
                        Application.Current.Dispatcher.Invoke(() => _busyIndicatorService.SetFree(busyIndicator));
                        return;
                    }

                    // Metadata, style and thickness are computed once and shared by both spectrum
                    // charts.
                    var metaData = SpectrumHelper.GetDefaultMetadata(spectrum);
                    var style = GetChartStyle();
                    var isFillArea = _settingsService.FillStackedSpectrums;

                    var traceThickness = _settingsService.CombinedSpectrumTraceThickness;

                    var chartStyle = style.GetSelectedSchema().ChartProperty;
                    // The combined spectrum prefers the Default schema and falls back to the
                    // selected schema when that schema is not present.
                    var combinedChartStyle = style.Schemas.Where(s => s.SchemaName == ThemeType.Default.ToString()).FirstOrDefault()?.ChartProperty;

                    var bandDefinitionModel = new BandDefinitionModel()
                    {
                        BandDefinitionInfos = BandDefinitions.List()
                    };

                    // HR is removed before the spectra, so both spectrum charts are drawn without
                    // an HR trace.
                    channels.RemoveAll(ch => ch.Name.ToUpper() == "HR");

                    var powerData = spectrum.Powers;
                    var length = spectrum.Powers.Count;

                    // Copies the array references of each channel's powers into a list; the arrays
                    // themselves are shared, not duplicated.
                    List<double[]> allDataArray = new List<double[]>();
                    for (int i = 0; i < length; i++)
                    {
                        double[] arr = powerData[i];
                        allDataArray.Add(arr); ;
                    }

                    // The combined chart overlays every channel on one full-size plot with a
                    // legend, no fill and no band shading.
                    var combinedChartOptions = new SpectrumChartOptions()
                    {
                        MetaData = metaData,
                        ChartStyle = combinedChartStyle ?? chartStyle,
                        BandDefinitionModel = bandDefinitionModel,
                        IsFillArea = false,
                        TraceThickness = traceThickness,
                        FolderPath = CommonPathConst.ReportAbsolutePowerCombinedSpectrum(filePath),
                        FitPlotRange = true,
                        IsEnabledBandDefinition = false,
                        ShouldBeFullScreenChartSize = true,
                        ShowLegendBox = true,
                        UseAreaSeries = true
                    };
                    await WpfExecution.RunAsync(() => ReportHelper.SaveHeadlessCombinedSpectrum(allDataArray, channels, combinedChartOptions));
                    _busyIndicatorService.SetBusyProgress(busyIndicator, 40, "Saving combined spectrum chart completed.");

                    // The stacked charts use the selected schema, fill from settings and band
                    // definitions, and show no legend at a smaller size.
                    var stackedChartOptions = new SpectrumChartOptions()
                    {
                        MetaData = metaData,
                        ChartStyle = chartStyle,
                        BandDefinitionModel = bandDefinitionModel,
                        IsFillArea = isFillArea,
                        TraceThickness = traceThickness,
                        FolderPath = CommonPathConst.ReportAbsolutePowerStackedSpectrum(filePath),
                        FitPlotRange = true,
                        IsEnabledBandDefinition = true,
                        ShouldBeFullScreenChartSize = false,
                        ShowLegendBox = false,
                        UseAreaSeries = true
                    };
                    await WpfExecution.RunAsync(() => ReportHelper.SaveHeadlessStackedSpectrum(allDataArray, channels, stackedChartOptions));
                    _busyIndicatorService.SetBusyProgress(busyIndicator, 60, "Saving stacked spectrum charts completed.");

                    if (isAvailableForMontageTypeSelection)
                    {
                        // Z-score maps are added only when the setting is on and the recording's
                        // device, condition, age and gender qualify. The check gets a deep copy of
                        // the montage options together with default filtering.
                        PatientInformation pi = adapter.GetPatientInformation();
                        var includeZScore = _settingsService.IsIncludeZScoreReport && ZScoreHelper.GetZScoreAvailabilityForSelectedParameters(out var err, adapter.IsQ21Recording, adapter.DeviceType, adapter.Condition, adapter.PatientAgeAtRecording, pi.Gender, new PolyGraphFilteringAndMontageOptions { FilteringSettings = BasicFilteringOptions.DefaultOptions(), MontageSettings = montageOptions.DeepCopy() });
                        var customSubTypes = new List<CustomHeadMapSubType> { CustomHeadMapSubType.Absolute };
                        if (includeZScore)
                        {
                            customSubTypes.Add(CustomHeadMapSubType.ZScore);
                        }

                        var headMapDataList = new List<HeadMapDataDto>();

                        // One map is built for each head map type and subtype pair. For example,
                        // with Absolute and ZScore both selected, each type gives two entries.
                        foreach (var customHeadMapType in Enum.GetValues(typeof(CustomHeadMapType)).Cast<CustomHeadMapType>())
                        {
                            foreach (var customHeadMapSubType in customSubTypes)
                            {
                                var isZScore = (customHeadMapSubType == CustomHeadMapSubType.ZScore);
                                var headMapType = customHeadMapType.GetHeadMapType();
                                // The last argument is true only when the patient's gender text
                                // equals GenderType.Male.
                                headMapDataList.Add(new HeadMapDataDto { CustomSubType = customHeadMapSubType, HeadMapType = headMapType, Data = HeadMapHelper.GetHeadMaps(headMapType, isZScore, true, calculator, adapter.GetZScoreCondition(), SelectedMontage, adapter.PatientAgeAtRecording, _settingsService.ZScoreRange, _settingsService.UseGenderAwareZScores, pi.Gender == GenderType.Male.ToString()) });
                            }
                        }

                        await WpfExecution.RunAsync(() => ReportHelper.SaveHeadlessHeadMaps(includeZScore, ChannelViewType, headMapDataList, CommonPathConst.ReportDirPath(filePath),
                            CommonPathConst.ReportZScoreLegendBoxFolderPath(filePath), CommonPathConst.ReportZScoreLegendBoxPath(filePath), _settingsService.ZScoreRange, _settingsService.ZScoreNormalRange, _settingsService.ZScoreNormalRangeColor));
                        _busyIndicatorService.SetBusyProgress(busyIndicator, 80, "Saving head map charts completed");
                        // Cleared after the head map images are saved.
                        _headMapReportCompleted.Reset();
                    }

                    try
                    {
                        // Non-.nfx recordings get an empty marker model with ShowOnlySelected off;
                        // .nfx recordings use the current selection.
                        var markerModel = !isNFX
                           ? new ShowOnlySelectedMarkersModel()
                           {
                               SelectedMarkers = new List<MarkerModel> { },
                               ShowOnlySelected = false
                           }
                           : _selectedMarkersModel;

                        // The settings describe this recording's report section.
                        settings = MultipleReportHelper.GenerateReportSettings(_settingsService, filePath, adapter, calculator, montageOptions, markerModel, adjustMarkerDataRequired);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            _busyIndicatorService.SetBusyProgress(busyIndicator, 100, "Report file generated");
                            _busyIndicatorService.SetFree(busyIndicator);
                        });
                    }
                    catch (Exception e)
                    {
                        _updateProgress(false);
                        Console.WriteLine(e);
                        throw;
                    }
                });
                // Null here means the recording had no power data; callers either skip it or
                // replace it with empty settings.
                return settings;
            }
            catch (Exception e)
            {
                _busyIndicatorService.SetFree(busyIndicator);
                _updateProgress(false);
                throw;
            }
        }

        /// <summary>
        /// Rechecks every selected recording on a background task. For each one it rereads the
        /// file, records the patient information, lists the channel views the file offers and
        /// applies the clean-marker, condition and date-of-birth rules. Afterwards it recomputes
        /// the shared views and the button state. An empty or null selection does nothing.
        /// </summary>
        private void _validateSelectedRecordings()
        {
            if (SelectedRecords == null || SelectedRecords.Count == 0)
            {
                return;
            }

            // Starts a fresh list so entries stay one per record, in record order.
            _patientInformations = new List<PatientInformation> { };
            _updateProgress(true);
            _updateProgress("Verifying Recording files");
            // Errors thrown inside this task are handled by the continuation below, not by the
            // caller.
            Task.Factory.StartNew(() =>
                {
                    foreach (var recording in SelectedRecords)
                    {
                        // Validity and tooltip are reset on each run, so fixed problems no longer
                        // count against the record.
                        recording.IsValid = true;
                        recording.Tooltip = string.Empty;
                        var nfXDocument = NordenixDocumentReader.GetRecordingFromFilePath(recording.FileName);

                        _patientInformations.Add(nfXDocument.DocumentSummary.PatientInfo);

                        // One view is added per channel map present. For example, a file with only
                        // Map19A and Map37 offers ViewA and ViewAAndB.
                        recording.ChannelViewTypes = new List<ChannelViewType>();
                        if (nfXDocument.ChannelMapInfo.Map19A != null)
                        {
                            recording.ChannelViewTypes.Add(ChannelViewType.ViewA);
                        }
                        
                        if (nfXDocument.ChannelMapInfo.Map18B != null)
                        {
                            recording.ChannelViewTypes.Add(ChannelViewType.ViewB);
                        }
                        
                        if (nfXDocument.ChannelMapInfo.Map37 != null)
                        {
                            recording.ChannelViewTypes.Add(ChannelViewType.ViewAAndB);
                        }

                        // When clean data is required and not yet known to exist, .nfe and .nfb
                        // files skip the clean marker check, and other files must have a "Clean"
                        // marker. Every file then goes on to the condition and date-of-birth
                        // checks below. Files already marked as having clean data, or any file
                        // when clean data is not required, take the else branch.
                        if ( IsCleanDataOnly && !recording.IsExistCleanData)
                        {
                            // The check reads only the file extension.
                            FileInfo fi = new FileInfo(recording.FileName);

                            if (fi.Extension != ".nfe" && fi.Extension != ".nfb")
                            {
                                bool isExistCleanData = DocumentHelper.GetAnnotationDtos(nfXDocument.DocumentAnnotations, nfXDocument.DocumentSummary.MarkerLabels).Any(x => x.Name == "Clean");
                                recording.IsExistCleanData = isExistCleanData;
                                recording.Tooltip = string.Empty;
                                if (!isExistCleanData)
                                {
                                    recording.BackgroundColor = Colors.DarkRed.ToString();
                                    recording.Tooltip += "No Clean Marker Interval in the recording. ";
                                    recording.IsValid = false;
                                }
                            }
                        }
                        else
                        {
                            recording.BackgroundColor = Colors.DimGray.ToString();
                        }

                        // Any of the following failures marks the record dark red, appends its
                        // message to the tooltip and makes it invalid. One record can collect
                        // several messages.
                        if (nfXDocument.DocumentSummary.RecordingInfo.ConditionType == EvaluatedCondition.Unknown)
                        {
                            recording.BackgroundColor = Colors.DarkRed.ToString();
                            recording.Tooltip += "Condition is Unknown in the recording. ";
                            recording.IsValid = false;
                        }

                        // A birth date before 1900-01-01 or in the future is rejected.
                        var limit = new DateTime(1900, 1, 1);
                        if (nfXDocument.DocumentSummary.PatientInfo.DateOfBirth < limit || nfXDocument.DocumentSummary.PatientInfo.DateOfBirth > DateTime.Now)
                        {
                            recording.BackgroundColor = Colors.DarkRed.ToString();
                            recording.Tooltip += "Date of Birth is not valid. ";
                            recording.IsValid = false;
                        }
                    }

                    // Runs after every record has been checked, so the shared views and the button
                    // state reflect the whole selection.
                    _adjustReportChannelViewTypes();
                    _updateReportButtonStatus();
                    SelectedRecords = new ObservableCollection<RecordingStateModel>(SelectedRecords.ToList());
                    RaisePropertyChanged(nameof(SelectedRecords));
                    _updateProgress(string.Empty);
                    _updateProgress(false);
                }).ContinueWith(async c =>
                {
                    if (c.Exception != null)
                    {
                        _updateProgress(string.Empty);
                        _updateProgress(false);
                        _updateReportButtonStatus();
                        await NordenixLogHelper.LogForDiagnosticsAsync(c.Exception,
                            "Error occurred while validating selected recordings.");
                    }
                });
        }

        /// <summary>
        /// Builds the chart style for every trace name a report can draw: the 19 standard channels,
        /// HR, the group B channels, Other and Clean.
        /// </summary>
        public ChartStyleModel GetChartStyle()
        {
            var chartNames = new List<string> { };
            chartNames.AddRange(EEG1020Helper.NordenixChannelNames19);
            chartNames.Add("HR");
            chartNames.AddRange(EEG1020Helper.NordenixChannelNamesGroupB);
            chartNames.Add("Other");
            chartNames.Add("Clean");
            return _settingsService.GetChartStyle(chartNames);
        }

        /// <summary>
        /// Keeps ReportChannelViewTypes equal to the views every selected record offers. For
        /// example, records offering ViewA and ViewB and a record offering only ViewA leave only
        /// ViewA. An empty selection removes every view. The selected view is then reset to the
        /// first remaining one.
        /// </summary>
        private void _adjustReportChannelViewTypes()
        {
            void AddOrRemoveReportChannelViewTypes(ChannelViewType viewType)
            {
                var allRecordsContain = SelectedRecords.Count != 0 && SelectedRecords.All(sr =>
                    sr.ChannelViewTypes.Contains(viewType));

                var reportChannelViewTypesContain = ReportChannelViewTypes.Contains(viewType);

                // The collection is changed on the UI dispatcher, because this method is also
                // called from the background validation task.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (allRecordsContain && !reportChannelViewTypesContain)
                    {
                        ReportChannelViewTypes.Add(viewType);
                    }
                    else if (!allRecordsContain && reportChannelViewTypesContain)
                    {
                        ReportChannelViewTypes.Remove(viewType);
                    }
                });
            }

            AddOrRemoveReportChannelViewTypes(ChannelViewType.ViewA);
            AddOrRemoveReportChannelViewTypes(ChannelViewType.ViewB);
            AddOrRemoveReportChannelViewTypes(ChannelViewType.ViewAAndB);

            // When no view is shared, ChannelViewType keeps its last value and the picker is
            // hidden.
            ChannelViewTypeVisibility = ReportChannelViewTypes.Count > 0;
            if (ChannelViewTypeVisibility)
            {
                ChannelViewType = ReportChannelViewTypes.FirstOrDefault();
            }
        }

        /// <summary>
        /// Asks on the UI dispatcher whether to open the report's folder. A Yes answer opens
        /// Explorer with the report file selected.
        /// </summary>
        private void _askShowReportFile(string fileName)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (MessageBoxService.ShowYesNo(
                        $"The report was created successfully. \n\n\n Do you want to open the file location?",
                        CustomDialogIcons.Warning) ==
                    CustomDialogResults.Yes)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", "/select,\"" + fileName + "\"");
                }
            });
        }

        /// <summary>
        /// Removes the record with this file name and recomputes the shared views and the button
        /// state without revalidating the other records.
        /// </summary>
        private void _deleteSelectedRecord(string fileName)
        {
            var index = SelectedRecords.ToList().FindIndex(x => x.FileName == fileName);
            SelectedRecords.RemoveAt(index);
            _adjustReportChannelViewTypes();
            RaisePropertyChanged(nameof(SelectedRecords));
            _updateReportButtonStatus();
        }

        /// <summary>
        /// Lets the user pick several .nfx, .nfe or .nfb files and appends them to the current
        /// selection. Cancelling leaves the selection unchanged.
        /// </summary>
        private void _selectRecords()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog() { Multiselect = true };
            openFileDialog.Title = "Open an Existing Recording";
            openFileDialog.DefaultExt = "Recording Files";
            openFileDialog.Filter = "Nordenix EEG files (*.nfx; *.nfe; *.nfb)|*.nfx; *.nfe; *.nfb";
            var value = openFileDialog.ShowDialog();

            if (value != true)
            {
                return;
            }

            var newList = openFileDialog.FileNames.Select(x =>
                new RecordingStateModel()
                {
                    FileName = x,
                    BackgroundColor = Colors.DimGray.ToString()
                }).ToList();

            // Distinct drops entries that are equal under RecordingStateModel's own equality, and
            // the merged list is then revalidated as a whole.
            var mergedList = SelectedRecords.ToList().Concat(newList).Distinct();
            SelectedRecords = new ObservableCollection<RecordingStateModel>(mergedList.ToList());
            RaisePropertyChanged(nameof(SelectedRecords));
            _validateSelectedRecordings();
        }

        /// <summary>
        /// Asks for the target .docx path, checks that it is not in use, and then builds every
        /// selected record's section on a background task. Records turn orange while being
        /// processed and dark green when done. Records with no power data are skipped, and if none
        /// remain the user is told that no report was written.
        /// </summary>
        private void _createMultipleReport()
        {
            if (SelectedRecords.Count <= 0)
            {
                MessageBoxService.ShowError("You must select more than one record file");
                return;
            }

            // The default file name is the first patient's first and last name joined together,
            // taken from the latest validation run.
            var pi = _patientInformations.FirstOrDefault();
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                FileName = pi.FirstName + pi.LastName,
                Filter = "Word Documents (.docx)|*.docx",
            };

            // Show save file dialog box
            var result = saveFileDialog.ShowDialog();

            // Process save file dialog box results
            if (result != true)
            {
                return;
            }

            string dialogFileName = saveFileDialog.FileName;

            /* Check if there is any resources in use with this path or file. */
            var fileCheck = CheckFileInUseProcess(dialogFileName);
            if (!fileCheck)
            {
                return;
            }

            _updateProgress(true);
            _updateProgress("Report generation started...");

            NordenixLogHelper.AddUserAction("Multiple Report generation started.");
            Task.Run(async () =>
            {
                try
                {
                    var settingsList = new List<ReportSettings>(SelectedRecords.Count);
                    // One adapter is reused for every record; each pass opens the next file into
                    // it.
                    var adapter = new NFXDocumentAdapter(new ADSPService());
                    for (int i = 0; i < SelectedRecords.Count; i++)
                    {
                        var record = SelectedRecords[i];
                        _updateRecordingProgress(record.FileName, Colors.Orange.ToString());
                        _updateProgress($"Reporting File: {Path.GetFileName(record.FileName)}");

                        // Each record gets its own busy indicator. IsCleanDataOnly decides whether
                        // the marker indices are built for .nfx files.
                        ReportSettings settings = await _generateAllReportImagesAndSettingsHeadless(_busyIndicatorService.InitBusyIndicator(), IsCleanDataOnly, adapter, record.FileName, true);
                        if (settings != null)
                        {
                            settingsList.Add(settings);
                        }
                        _updateRecordingProgress(record.FileName, Colors.DarkGreen.ToString());
                    }

                    if (!settingsList.Any())
                    {
                        Application.Current.Dispatcher.Invoke(() => { MessageBoxService.ShowInformation("No valid recordings found to generate report"); });
                        _updateProgress(false);
                    }
                    else
                    {
                        _generateReportFile(settingsList, dialogFileName, true);
                        _updateProgress(false);
                        ReportGenerated = true;
                        RaisePropertyChanged(nameof(ReportGenerated));
                        _updateReportButtonStatus();
                    }

                    settingsList = null;
                    adapter = null;
                }
                catch (Exception e)
                {
                    _updateProgress(false);
                    await NordenixLogHelper.LogForDiagnosticsAsync(e, "Create Multiple Report task failed.");
                    MessageBoxService.ShowError(e.Message, "Multiple Report Error");
                }
                finally
                {
                    _updateProgress(false);
                    _updateReportButtonStatus();

                    foreach (var record in SelectedRecords)
                    {
                        try
                        {
                            string sessionPath = CommonPathConst.ReportDirPath(record.FileName);
                            if (Directory.Exists(sessionPath))
                            {
                                DirectoryInfo di = new DirectoryInfo(sessionPath);
                                di.Delete(true);
                            }
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
            });
        }
        #endregion

        #region Public Async
        /// <summary>
        /// Builds a single-recording report for the document already open in the view manager,
        /// using its montage and the given view. Images go to the report folder of filePath, the
        /// report is written to reportFileName, and the folder is deleted afterwards.
        /// </summary>
        public async Task GenerateReportAsync(
            string reportFileName,
            BusyIndicatorPopup busyIndicator,
            ChannelViewType channelViewType,
            bool askToShowReportFile,
            string filePath)
        {
            /* Check if there is any resources in use with this path or file. */
            var fileCheck = CheckFileInUseProcess(reportFileName);
            if (!fileCheck)
            {
                return;
            }

            _updateProgress(true);
            ChannelViewType = channelViewType;
            // The montage type and the excluded channels are copied from the view manager so the
            // report matches what is on screen.
            SelectedMontage = ViewManager.MontageOptions.MontageType;
            AverageReferenceExcludedChannels.Clear();
            AverageReferenceExcludedChannels.AddRange(ViewManager.MontageOptions.AverageReferenceExcludedChannels);
            var docAdapter = ViewManager.Services.DocumentService.GetDocumentAdapter();
            // The file is not reopened; the adapter's current document and processed data are
            // used.
            var settings = await _generateAllReportImagesAndSettingsHeadless(busyIndicator, _isShowOnlySelectedMarkers, docAdapter, filePath, false);
            await Task.Run(() =>
            {
                // When no power data was found, empty settings are passed so a report file is
                // still written.
                _generateReportFile(new List<ReportSettings> { settings ?? new ReportSettings() }, reportFileName, askToShowReportFile);
                _updateProgress(false);

                try
                {
                    string sessionPath = CommonPathConst.ReportDirPath(filePath);
                    if (Directory.Exists(sessionPath))
                    {
                        DirectoryInfo di = new DirectoryInfo(sessionPath);
                        di.Delete(true);
                    }
                }
                catch (Exception e)
                {
                }
            });
        }
        #endregion

        /// <summary>
        /// Signals _montageOptionsApplied each time filtering and montage options change, and
        /// ignores every other event type.
        /// </summary>
        protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            if (eventArgs.EventType == CommonInterComponentEventType.FilteringAndMontageOptionsChanged)
            {
                _montageOptionsApplied.Set();
            }
        }

        /// <summary>
        /// Only the base component's cleanup runs here; this class adds none.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
