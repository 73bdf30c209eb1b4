/*
 * Runs a three-step live neurofeedback dashboard (protocol, then baseline, then session). The user
 * loads or designs a protocol, records or recalculates a baseline, then starts, pauses and stops a
 * feedback session, and can launch external feedback programs after updating them. Almost all
 * session state lives in the view manager. This view model reads that state through pass-through
 * properties and listens to its new-state, new-data and protocol-loaded events, raising
 * property-change notifications so bindings refresh. Runtime parameters are seeded from the
 * settings service in the constructor and written back through UpdateSessionSettings. A dispatcher
 * timer ends the session if too little data has arrived after 45 seconds of recording.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Accord.Math;
using Microsoft.Win32;
using Nordenix.CoreUtils;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Feedback.Controllers;
using Nordenix.Feedback.Helpers;
using Nordenix.Feedback.Models.Enums;
using Nordenix.Feedback.Models.ViewManagers;
using Nordenix.Feedback.Views;
using Nordenix.CoreUtils.Devices;
using Zalbezo.Common.DataTypes.Results;
using Zalbezo.CoreUtils.Helpers;
using Prism.Commands;
using Prism.Ioc;
using Syncfusion.SfSkinManager;

namespace Nordenix.Feedback.ViewModels.Dashboard
{
    /// <summary>
    /// ViewManager comes from the base class and is typed by the generic argument. Every state
    /// query, recording start and stop, and protocol change in this class goes through it.
    /// </summary>
    public class LiveDashboardViewModel : NordenixCommonDocumentComponent<FeedbackLiveDashboardViewManager>
    {
        #region Fields

        private readonly IAppService _appService;
        private readonly ICommonSettingsService _settingsService;
        private readonly INFBProtocolService _nfbProtocolService;
        /// <summary>
        /// Created anew each time a session starts. It is stopped on pause, on stop, on its own
        /// tick and on dispose, and restarted when a pause resumes into FeedbackRecording.
        /// </summary>
        private DispatcherTimer _feedbackCheckTimer;
        private BaselineType _selectedBaselineType;
        private bool _isSingleBandInfoVisible;

        private string _tempRecordingPath;
        private double _feedbackTime;
        private double _baselineTime;
        private double _baselineRangeMin;
        private double _baselineRangeMax;
        public int _sessionRecordingLength;
        public int _sessionProgressBarValue;
        public int _baselineProgressBarValue;

        private bool _isBaselinePlaying;
        private bool _isFeedbackPlaying;
        private string _selectedBaselineFile;
        /// <summary>
        /// Set only for a recalculation from an existing baseline. It blocks new baseline starts
        /// through CanRecordBaseline and CanStopBaseline until the state reaches ReadyForFeedback.
        /// </summary>
        private bool _isRecalculating;
        private double _smoothing;
        private bool _isProtocolRuntimeParametersVisible;
        private int _marginUpdateInterval;
        private string _protocolSummary;
        private double _absoluteRangeValue;
        private double _normalizedRangeMin;
        private double _normalizedRangeMax;
        private NormalizedRangeMode _normalizedRangeMode;
        private double _slowActivityBandRangeMin;
        private double _slowActivityBandRangeMax;
        private double _feedbackTrimRangeMin;
        private double _feedbackTrimRangeMax;
        /// <summary>
        /// Selects which of the three group boxes is enabled. Only the step commands and the
        /// stream-protocol skip change it, and each change must be followed by
        /// _updateGroupBoxStates for the view to notice.
        /// </summary>
        private FeedbackDashboardStep _feedbackDashboardStep;
        /// <summary>
        /// Gate read by UpdateSessionSettings. It stays false through the constructor's seeding, so
        /// setters that call UpdateSessionSettings don't write back the values just read. The
        /// preset commands also clear it while they set both bounds, so exactly one update follows.
        /// </summary>
        private bool _updateFeedbackSettings;
        /// <summary>
        /// Key of the protocol and channel set for which the "not available" error was last shown.
        /// The availability check runs from property getters that bindings may read many times, and
        /// this key stops the same message box from reappearing on each read.
        /// </summary>
        private string _protocolNotAvailableShownFor;

        /// <summary>
        /// The lag check fires once this long after the session starts, or after the last resume.
        /// </summary>
        private static readonly TimeSpan FeedbackCheckDelay = TimeSpan.FromSeconds(45);
        /// <summary>
        /// Recorded session time must reach at least this much by the time the check fires. For
        /// example, 38 seconds of data after the 45-second check makes the check stop the session.
        /// </summary>
        private static readonly TimeSpan MinimumExpectedFeedbackDuration = TimeSpan.FromSeconds(40);

        #endregion

        #region Properties

        public override double MinRequiredTemplateWidth => 1000;
        public override double MinRequiredTemplateHeight => 500;

        #region Commands

        public ICommand OnAbsoluteRangeSliderDragCompletedCommand { get; }
        public ICommand OnMarginUpdateIntervalRangeSliderDragCompletedCommand { get; }
        public ICommand OnFeedbackTrimRangeSliderDragCompletedCommand { get; }
        public ICommand OnSlowActivityBandRangeSliderDragCompletedCommand { get; }
        public ICommand LaunchProtocolDesignerCommand { get; }
        public ICommand LoadProtocolCommand { get; }
        public ICommand LoadPreconfiguredProtocolCommand { get; }
        public ICommand StartBaselineCommand { get; }
        public ICommand StopBaselineCommand { get; }
        public ICommand StartFeedbackCommand { get; }
        public ICommand PauseResumeFeedbackCommand { get; }
        public ICommand StopFeedbackCommand { get; }
        public ICommand LaunchGamesCommand { get; }
        public ICommand LaunchNFLFCommand { get; }
        public ICommand ProceedToBaselineStepCommand { get; }
        public ICommand ProceedToSessionStepCommand { get; }
        public ICommand ReturnToProtocolStepCommand { get; }
        public ICommand ReturnToBaselineStepCommand { get; }
        public ICommand ReCalculateCommand { get; }
        public ICommand ChooseFileCommand { get; }
        public ICommand ToggleSingleBandInfoCommand { get; }
        public ICommand NormalizedRangeEightyPercentCommand { get; }
        public ICommand NormalizedRangeNinetyPercentCommand { get; }
        public ICommand NormalizedRangeFullCommand { get; }
        public ICommand FeedbackTrimLimitMinTo01Command { get; }
        public ICommand FeedbackTrimEightyPercentCommand { get; }
        public ICommand FeedbackTrimNinetyPercentCommand { get; }
        public ICommand FeedbackTrimFullCommand { get; }
        public ICommand AbsoluteRangeInfoCommand { get; }
        public ICommand NormalizedRangeInfoCommand { get; }
        public ICommand SmoothingInfoCommand { get; }

        #endregion

        #region Individual Properties with Implementation

        public BaselineType SelectedBaselineType
        {
            get => _selectedBaselineType;
            set
            {
                _selectedBaselineType = value;
                RaisePropertyChanged(nameof(SelectedBaselineType));
            }
        }

        public string TempBaselineFile { get; private set; }

        public bool IsSingleBandInfoVisible
        {
            get => _isSingleBandInfoVisible;
            set
            {
                _isSingleBandInfoVisible = value;
                RaisePropertyChanged(nameof(IsSingleBandInfoVisible));
                RaisePropertyChanged(nameof(IsSingleBandGridVisible));
            }
        }

        public bool IsSingleBandGridVisible => !IsSingleBandInfoVisible;

        public string TempRecordingPath
        {
            get => _tempRecordingPath;
            set
            {
                _tempRecordingPath = value;
                RaisePropertyChanged(nameof(TempRecordingPath));
            }
        }

        public double FeedbackTime
        {
            get => _feedbackTime;
            set
            {
                _feedbackTime = value;
                RaisePropertyChanged(nameof(FeedbackTime));
                RaisePropertyChanged(nameof(FormattedFeedbackTime));
            }
        }

        /// <summary>
        /// The hh\:mm\:ss format shows the hours component only, so 3725 seconds formats as
        /// 01:02:05. Days are not shown, which is not an issue within the 240-minute session cap.
        /// </summary>
        public string FormattedFeedbackTime => TimeSpan.FromSeconds(FeedbackTime).ToString(@"hh\:mm\:ss");

        public double BaselineTime
        {
            get => _baselineTime;
            set
            {
                _baselineTime = value;
                RaisePropertyChanged(nameof(BaselineTime));
                RaisePropertyChanged(nameof(FormattedBaselineTime));
            }
        }

        public string FormattedBaselineTime => TimeSpan.FromSeconds(BaselineTime).ToString(@"hh\:mm\:ss");

        public double BaselineRangeMin
        {
            get => _baselineRangeMin;
            set
            {
                _baselineRangeMin = value;
                RaisePropertyChanged(nameof(BaselineRangeMin));
            }
        }

        public double BaselineRangeMax
        {
            get => _baselineRangeMax;
            set
            {
                _baselineRangeMax = value;
                RaisePropertyChanged(nameof(BaselineRangeMax));
            }
        }

        /// <summary>
        /// Session length is in minutes. The bounds are used for clamping here and are multiplied
        /// by 60 wherever seconds are needed.
        /// </summary>
        public int SessionRecordingLengthMin => 2;
        public int SessionRecordingLengthMax => 240;

        /// <summary>
        /// Values are clamped into 2–240 minutes, so 300 becomes 240 and 1 becomes 2. The clamped
        /// value is then sent to the view manager as the allocation time. An unchanged value
        /// returns early, with no notification and no allocation call.
        /// </summary>
        public int SessionRecordingLength
        {
            get => _sessionRecordingLength;
            set
            {
                if (_sessionRecordingLength == value)
                {
                    return;
                }
                if (value > SessionRecordingLengthMax)
                {
                    _sessionRecordingLength = SessionRecordingLengthMax;
                }
                else if (value < SessionRecordingLengthMin)
                {
                    _sessionRecordingLength = SessionRecordingLengthMin;
                }
                else
                {
                    _sessionRecordingLength = value;
                }

                if (_settingsService.FeedbackSessionRecordingLength != value)
                {
                    _settingsService.FeedbackSessionRecordingLength = value;
                }
                RaisePropertyChanged(nameof(SessionRecordingLength));
                // Receives the clamped minutes, not the raw input.
                ViewManager.SetAllocationTime(_sessionRecordingLength);
            }
        }

        public int SessionProgressBarValue
        {
            get => _sessionProgressBarValue;
            set
            {
                if (_sessionProgressBarValue == value)
                {
                    return;
                }
                _sessionProgressBarValue = value;
                RaisePropertyChanged(nameof(SessionProgressBarValue));
            }
        }


        public int BaselineProgressBarValue
        {
            get => _baselineProgressBarValue;
            set
            {
                if (_baselineProgressBarValue == value)
                {
                    return;
                }
                _baselineProgressBarValue = value;
                RaisePropertyChanged(nameof(BaselineProgressBarValue));
            }
        }

        public bool IsBaselinePlaying
        {
            get => _isBaselinePlaying;
            set
            {
                _isBaselinePlaying = value;
                RaisePropertyChanged(nameof(IsBaselinePlaying));
                RaisePropertyChanged(nameof(CanRecordBaseline));
                RaisePropertyChanged(nameof(CanStopBaseline));
                RaisePropertyChanged(nameof(IsLoadProtocolEnabled));
            }
        }

        public bool IsFeedbackPlaying
        {
            get => _isFeedbackPlaying;
            set
            {
                _isFeedbackPlaying = value;
                RaisePropertyChanged(nameof(IsFeedbackPlaying));
                RaisePropertyChanged(nameof(CanRecordFeedback));
                RaisePropertyChanged(nameof(IsLoadProtocolEnabled));
            }
        }

        /// <summary>
        /// Read live from the view manager and not cached. Bindings only see a change when
        /// _raiseCurrentStateChanges raises it.
        /// </summary>
        public bool IsFeedbackPaused => CurrentState == NFBState.Paused;

        public string SelectedBaselineFile
        {
            get => _selectedBaselineFile;
            set
            {
                _selectedBaselineFile = value;
                RaisePropertyChanged(nameof(SelectedBaselineFile));
            }
        }

        private bool IsRecalculating
        {
            get => _isRecalculating;
            set
            {
                _isRecalculating = value;
                RaisePropertyChanged(nameof(IsRecalculating));
                RaisePropertyChanged(nameof(CanRecordBaseline));
                RaisePropertyChanged(nameof(CanStopBaseline));
            }
        }

        /// <summary>
        /// Clamped into SmoothingMin–SmoothingMax (1–1000), then pushed through
        /// UpdateSessionSettings. During construction that push is skipped because
        /// _updateFeedbackSettings is still false.
        /// </summary>
        public double Smoothing
        {
            get => _smoothing;
            set
            {
                // Exact double comparison. Setting the same value that is already stored causes no
                // notification and no settings push.
                if (_smoothing == value)
                {
                    return;
                }
                if (value > SmoothingMax)
                {
                    _smoothing = SmoothingMax;
                }
                else if (value < SmoothingMin)
                {
                    _smoothing = SmoothingMin;
                }
                else
                {
                    _smoothing = value;
                }
                RaisePropertyChanged(nameof(Smoothing));
                UpdateSessionSettings();
            }
        }

        public bool IsProtocolRuntimeParametersVisible
        {
            get => _isProtocolRuntimeParametersVisible;
            set
            {
                _isProtocolRuntimeParametersVisible = value;
                RaisePropertyChanged(nameof(IsProtocolRuntimeParametersVisible));
            }
        }

        /// <summary>
        /// The default comes from the settings service on every read. It is not stored here.
        /// </summary>
        public int MarginUpdateIntervalDefault => _settingsService.FeedbackMarginUpdateIntervalDefault;
        /// <summary>
        /// Field initializers run before the constructor body, so these bounds are already in place
        /// when the constructor assigns MarginUpdateInterval.
        /// </summary>
        public int MarginUpdateIntervalMin = 6;
        public int MarginUpdateIntervalMax = 180;
        /// <summary>
        /// Clamped into 6–180 but not pushed to the session here. The margin slider's
        /// drag-completed command calls UpdateSessionSettings, so pushes happen once per drag and
        /// not on every intermediate value.
        /// </summary>
        public int MarginUpdateInterval
        {
            get => _marginUpdateInterval;
            set
            {
                if (_marginUpdateInterval == value)
                {
                    return;
                }
                if (value > MarginUpdateIntervalMax)
                {
                    _marginUpdateInterval = MarginUpdateIntervalMax;
                }
                else if (value < MarginUpdateIntervalMin)
                {
                    _marginUpdateInterval = MarginUpdateIntervalMin;
                }
                else
                {
                    _marginUpdateInterval = value;
                }
                RaisePropertyChanged(nameof(MarginUpdateInterval));
            }
        }

        public string ProtocolSummary
        {
            get => _protocolSummary;
            set
            {
                _protocolSummary = value;
                RaisePropertyChanged(nameof(ProtocolSummary));
            }
        }

        /// <summary>
        /// No clamping, and no push from the setter. The absolute-range slider's drag-completed
        /// command does the push.
        /// </summary>
        public double AbsoluteRangeValue
        {
            get => _absoluteRangeValue;
            set
            {
                if (_absoluteRangeValue == value)
                {
                    return;
                }
                _absoluteRangeValue = value;
                RaisePropertyChanged(nameof(AbsoluteRangeValue));
            }
        }

        /// <summary>
        /// The setter only stores and notifies. Slider drags and the preset commands call
        /// UpdateSessionSettings afterwards.
        /// </summary>
        public double NormalizedRangeMin
        {
            get => _normalizedRangeMin;
            set
            {
                if (_normalizedRangeMin == value)
                {
                    return;
                }
                _normalizedRangeMin = value;
                RaisePropertyChanged(nameof(NormalizedRangeMin));
            }
        }

        public double NormalizedRangeMax
        {
            get => _normalizedRangeMax;
            set
            {
                if (_normalizedRangeMax == value)
                {
                    return;
                }
                _normalizedRangeMax = value;
                RaisePropertyChanged(nameof(NormalizedRangeMax));
            }
        }

        /// <summary>
        /// Unlike the range values, a mode change is pushed to the session immediately.
        /// </summary>
        public NormalizedRangeMode NormalizedRangeMode
        {
            get => _normalizedRangeMode;
            set
            {
                if (_normalizedRangeMode == value)
                {
                    return;
                }
                _normalizedRangeMode = value;
                RaisePropertyChanged(nameof(NormalizedRangeMode));
                UpdateSessionSettings();
            }
        }

        /// <summary>
        /// Seeded from the protocol's runtime parameters in _updateProtocolProperties. It is pushed
        /// only through the slow-band slider command or another UpdateSessionSettings call.
        /// </summary>
        public double SlowActivityBandRangeMin
        {
            get => _slowActivityBandRangeMin;
            set
            {
                if (_slowActivityBandRangeMin == value)
                {
                    return;
                }
                _slowActivityBandRangeMin = value;
                RaisePropertyChanged(nameof(SlowActivityBandRangeMin));
            }
        }

        public double SlowActivityBandRangeMax
        {
            get => _slowActivityBandRangeMax;
            set
            {
                if (_slowActivityBandRangeMax == value)
                {
                    return;
                }
                _slowActivityBandRangeMax = value;
                RaisePropertyChanged(nameof(SlowActivityBandRangeMax));
            }
        }

        /// <summary>
        /// Trim bounds are fractions between 0 and 1, as set by the preset commands.
        /// </summary>
        public double FeedbackTrimRangeMin
        {
            get => _feedbackTrimRangeMin;
            set
            {
                if (_feedbackTrimRangeMin == value)
                {
                    return;
                }
                _feedbackTrimRangeMin = value;
                RaisePropertyChanged(nameof(FeedbackTrimRangeMin));
            }
        }

        public double FeedbackTrimRangeMax
        {
            get => _feedbackTrimRangeMax;
            set
            {
                if (_feedbackTrimRangeMax == value)
                {
                    return;
                }
                _feedbackTrimRangeMax = value;
                RaisePropertyChanged(nameof(FeedbackTrimRangeMax));
            }
        }

        /// <summary>
        /// Builds a fresh settings object on every read, so each caller gets a snapshot of the
        /// current property values. The recording length is converted to seconds: 30 minutes gives
        /// 1800.
        /// </summary>
        private FeedbackSessionSettings _feedbackSessionSettings => new FeedbackSessionSettings
        {
            AbsoluteRangeStdFactor = AbsoluteRangeValue,
            Smoothing = Smoothing,
            NormalizedRangeMode = NormalizedRangeMode,
            NormalizedRangeManual = new Tuple<double, double>(NormalizedRangeMin, NormalizedRangeMax),
            MarginUpdateInterval = MarginUpdateInterval,
            SlowActivityBand = new ProtocolBand(SlowActivityBandRangeMin, SlowActivityBandRangeMax),
            SessionRecordingLengthSec = SessionRecordingLength * 60,
            FinalFeedbackTrimRange = new Tuple<double, double>(FeedbackTrimRangeMin, FeedbackTrimRangeMax)
        };

        public string LoadedProtocolFile => ViewManager.GetLoadedProtocolFile();
        /// <summary>
        /// File name only, taken from the full path the view manager keeps.
        /// </summary>
        public string LoadedProtocolFileName => Path.GetFileName(ViewManager.GetLoadedProtocolFile());

        public List<string> Channels { get; }
        public bool ShowWarningMessage { get; set; }

        public NFBProtocol LoadedProtocol => ViewManager.GetNFBProtocol();

        /// <summary>
        /// Each state-derived property below reads this live. Their relational checks rely on
        /// NFBState values being ordered so that later states compare greater.
        /// </summary>
        public NFBState CurrentState => ViewManager.GetCurrentNFBState();

        public bool IsReadyForFeedback => CurrentState == NFBState.ReadyForFeedback;

        public bool IsBaselineAnalysis => CurrentState == NFBState.BaselineAnalysis;

        public bool IsFeedbackDone => CurrentState == NFBState.Done;

        public bool IsFeedbackSettingsEnable => CurrentState == NFBState.ReadyForFeedback || CurrentState == NFBState.FeedbackRecording;

        /// <summary>
        /// A baseline can start from ReadyForBaseline onward, unless the session is done, a
        /// baseline or feedback run is active, or a recalculation is pending.
        /// </summary>
        public bool CanRecordBaseline => CurrentState >= NFBState.ReadyForBaseline && !IsFeedbackDone && !IsBaselinePlaying && !IsFeedbackPlaying && !IsRecalculating;

        public bool CanStopBaseline => IsBaselinePlaying && !IsRecalculating;

        /// <summary>
        /// Feedback can start from ReadyForFeedback onward, only when it is not already running and
        /// the session is not done.
        /// </summary>
        public bool CanRecordFeedback => CurrentState >= NFBState.ReadyForFeedback && !IsFeedbackPlaying && !IsFeedbackDone;

        /// <summary>
        /// Protocol loading is off whenever a stream protocol holds the lock or any recording is
        /// active or finished.
        /// </summary>
        public bool IsLoadProtocolEnabled => !IsProtocolLocked
            && !IsFeedbackDone
            && !IsBaselinePlaying
            && !IsFeedbackPlaying;

        /// <summary>
        /// Protocol received from an LSL stream. Locks the protocol step and the
        /// protocol selection controls while it is set.
        /// </summary>
        public LslStreamProtocol StreamProtocol => ViewManager.GetStreamProtocol();

        /// <summary>
        /// The lock is on exactly while the view manager holds a stream protocol.
        /// _releaseStreamProtocol clears it.
        /// </summary>
        public bool IsProtocolLocked => StreamProtocol != null;
        public bool IsProtocolSelectionVisible => !IsProtocolLocked;

        /// <summary>
        /// Example: stream "EEG1" with channels Fz and Cz gives "Protocol received from the LSL
        /// stream 'EEG1' for channels Fz, Cz. Protocol selection is not needed." With no channels,
        /// the "for channels" part is omitted.
        /// </summary>
        public string StreamProtocolText
        {
            get
            {
                LslStreamProtocol protocol = StreamProtocol;
                if (protocol == null)
                {
                    return string.Empty;
                }

                string text = $"Protocol received from the LSL stream '{protocol.StreamName}'";
                List<string> channels = protocol.GetChannelList();
                if (channels.Count > 0)
                {
                    text += $" for channels {string.Join(", ", channels)}";
                }
                return text + ". Protocol selection is not needed.";
            }
        }

        public bool EnableBaselineGroupBox { get; set; }
        public bool EnableSessionGroupBox { get; set; }

        public bool IsGroupBoxProtocolEnabled => _feedbackDashboardStep == FeedbackDashboardStep.Protocol;
        public bool IsGroupBoxBaselineEnabled => _feedbackDashboardStep == FeedbackDashboardStep.Baseline;
        public bool IsGroupBoxSessionEnabled => _feedbackDashboardStep == FeedbackDashboardStep.Session;

        /// <summary>
        /// Requires a loaded protocol and at least one channel before asking whether the protocol
        /// is available. That order keeps _isProtocolAvailable from ever seeing a null protocol.
        /// Evaluating this getter may show the "not available" message box, and it refreshes the
        /// two availability properties as a side effect.
        /// </summary>
        public bool IsProceedToBaselineEnabled
        {
            get
            {
                bool isProceedToBaselineEnabled = LoadedProtocol != null && Channels != null && Channels.Any();

                if (isProceedToBaselineEnabled)
                {
                    isProceedToBaselineEnabled &= IsProtocolAvailable;
                    RaisePropertyChanged(nameof(IsProtocolAvailable));
                    RaisePropertyChanged(nameof(ShowProtocolIsNotAvailableText));
                }
                return isProceedToBaselineEnabled;
            }
        }

        public bool IsProceedToSessionEnabled
        {
            get
            {
                // Same protocol, channel and availability check as the baseline step, plus the
                // requirement that the state has reached ReadyForFeedback.
                bool isProceedToSessionEnabled = LoadedProtocol != null && Channels != null && Channels.Any();

                if (isProceedToSessionEnabled)
                {
                    isProceedToSessionEnabled &= IsProtocolAvailable;
                    RaisePropertyChanged(nameof(IsProtocolAvailable));
                    RaisePropertyChanged(nameof(ShowProtocolIsNotAvailableText));
                }

                // Session step also requires the state to have reached ReadyForFeedback, which relies on
                // NFBState values being ordered so that later states compare greater.
                isProceedToSessionEnabled &= !(CurrentState < NFBState.ReadyForFeedback);
                return isProceedToSessionEnabled;
            }
        }

        /// <summary>
        /// Each read runs a fresh availability check against the current sampling rate and
        /// channels. The result is not cached.
        /// </summary>
        public bool IsProtocolAvailable => _isProtocolAvailable();

        /// <summary>
        /// When Channels is null, the lifted comparison Channels?.Count &gt; 0 is false, so the
        /// text stays hidden.
        /// </summary>
        public bool ShowProtocolIsNotAvailableText => LoadedProtocol != null
            && Channels?.Count > 0
            && !IsProtocolAvailable;

        public string PatientInformation { get; set; }
        public string PatientDOB { get; set; }
        public string DataSourceText { get; set; }

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// The order here matters. Services are resolved first, because the SessionRecordingLength
        /// setter uses both the settings service and ViewManager. Values are seeded while
        /// _updateFeedbackSettings is still false. Channels is created before the state handler
        /// runs, because that handler reads Channels.Count.
        /// </summary>
        public LiveDashboardViewModel()
        {
            TempBaselineFile = FeedbackAppResourcesController.LatestBaseline;
            _appService = ContainerLocator.Current.Resolve<IAppService>();
            _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
            _nfbProtocolService = ContainerLocator.Current.Resolve<INFBProtocolService>();
            // Used only at the end of the constructor to build DataSourceText, so it is not kept
            // in a field.
            var deviceService = ContainerLocator.Current.Resolve<IDeviceService>();

            OnAbsoluteRangeSliderDragCompletedCommand = new DelegateCommand(UpdateSessionSettings);
            OnMarginUpdateIntervalRangeSliderDragCompletedCommand = new DelegateCommand(UpdateSessionSettings);
            OnFeedbackTrimRangeSliderDragCompletedCommand = new DelegateCommand(UpdateSessionSettings);
            OnSlowActivityBandRangeSliderDragCompletedCommand = new DelegateCommand(UpdateSessionSettings);
            // The async handlers run behind a void delegate, so their exceptions must be handled
            // inside each handler. Every handler awaited here catches its own errors.
            StartBaselineCommand = new DelegateCommand(async () => await _startBaselineCommandHandler());
            StopBaselineCommand = new DelegateCommand(_stopBaselineCommandHandler);
            StartFeedbackCommand = new DelegateCommand(_startFeedbackCommandHandler);
            PauseResumeFeedbackCommand = new DelegateCommand(async () => await _pauseResumeFeedbackCommandHandler());
            StopFeedbackCommand = new DelegateCommand(_stopFeedbackCommandHandler);
            LaunchGamesCommand = new DelegateCommand(async () => await _launchGamesCommandHandler());
            LaunchNFLFCommand = new DelegateCommand(async () => await _launchNFLFCommandHandler());
            ProceedToBaselineStepCommand = new DelegateCommand(_proceedToBaselineStepCommandHandler);
            ProceedToSessionStepCommand = new DelegateCommand(_proceedToSessionStepCommandHandler);
            ReturnToProtocolStepCommand = new DelegateCommand(_returnToProtocolStepCommandHandler);
            ReturnToBaselineStepCommand = new DelegateCommand(_returnToBaselineStepCommandHandler);
            ReCalculateCommand = new DelegateCommand<string>(async filepath => await _reCalculateCommandHandler(filepath));
            ChooseFileCommand = new DelegateCommand(_chooseFileCommandHandler);
            ToggleSingleBandInfoCommand = new DelegateCommand(_toggleSingleBandInfoCommandHandler);
            LaunchProtocolDesignerCommand = new DelegateCommand(_launchProtocolDesignerCommandHandler);
            LoadProtocolCommand = new DelegateCommand(_loadProtocolCommandHandler);
            LoadPreconfiguredProtocolCommand = new DelegateCommand(_loadPreconfiguredProtocolCommandHandler);
            // Normalized presets: 10–90 spans 80 points and 5–95 spans 90. Full is 0–100.
            NormalizedRangeEightyPercentCommand = new DelegateCommand(() => _setNormalizedRange(10, 90));
            NormalizedRangeNinetyPercentCommand = new DelegateCommand(() => _setNormalizedRange(5, 95));
            NormalizedRangeFullCommand = new DelegateCommand(() => _setNormalizedRange(0, 100));
            // Trim presets use fractions of the full 0–1 range, for example 0.05–0.95 for ninety
            // percent.
            FeedbackTrimLimitMinTo01Command = new DelegateCommand(() => _setFeedbackTrimRange(0.1, 1.0));
            FeedbackTrimEightyPercentCommand = new DelegateCommand(() => _setFeedbackTrimRange(0.1, 0.9));
            FeedbackTrimNinetyPercentCommand = new DelegateCommand(() => _setFeedbackTrimRange(0.05, 0.95));
            FeedbackTrimFullCommand = new DelegateCommand(() => _setFeedbackTrimRange(0, 1));
            AbsoluteRangeInfoCommand = new DelegateCommand(_absoluteRangeInfoCommandHandler);
            NormalizedRangeInfoCommand = new DelegateCommand(_normalizedRangeInfoCommandHandler);
            SmoothingInfoCommand = new DelegateCommand(_smoothingInfoCommandHandler);

            // Because _updateFeedbackSettings is still false, the Smoothing and
            // NormalizedRangeMode setters skip their push, and these loaded values are not written
            // back through UpdateSessionSettings.
            NormalizedRangeMax = _settingsService.FeedbackNormalizedRangeManualMax;
            NormalizedRangeMin = _settingsService.FeedbackNormalizedRangeManualMin;
            FeedbackTrimRangeMax = _settingsService.FeedbackTrimRangeMax;
            FeedbackTrimRangeMin = _settingsService.FeedbackTrimRangeMin;
            MarginUpdateInterval = _settingsService.FeedbackMarginUpdateInterval;
            AbsoluteRangeValue = _settingsService.FeedbackAbsoluteRangeStdFactor;
            Smoothing = _settingsService.FeedbackSmoothing;
            NormalizedRangeMode = _settingsService.FeedbackNormalizedRangeMode;
            // This runs the clamping setter, which also sends the allocation time to the view
            // manager. That is why ViewManager must already be available at this point.
            SessionRecordingLength = _settingsService.FeedbackSessionRecordingLength;

            // Fills the runtime-parameter and summary fields when the view manager already holds a
            // protocol, for example when this view is recreated.
            _updateProtocolProperties();

            // From here on, parameter changes reach the settings service and the running session.
            _updateFeedbackSettings = true;

            Channels = new List<string>();

            // These three subscriptions are removed in Dispose. Without that, the view manager
            // would keep this instance alive and keep calling into it.
            ViewManager.NewStateArrivedEvent += _feedbackRecordingService_NewState;
            ViewManager.NFBProtocolLoadedEvent += _nfbProtocolLoadedEventHandler;
            ViewManager.NewFeedbackDataArrivedEvent += _feedbackRecordingService_NewFeedbackDataArrivedEventHandler;

            // Restores the playing flags when the view is created while a recording is already
            // running.
            IsBaselinePlaying = (CurrentState == NFBState.BaselineRecording);
            IsFeedbackPlaying = (CurrentState == NFBState.FeedbackRecording);

            // Replays the current state as though an event had just arrived, with the old and new
            // state equal. This loads channels, may skip the protocol step for a stream protocol,
            // and raises every state-derived property. Because the old state is never
            // FeedbackRecording, the feedback flag set above is left as it is.
            _feedbackRecordingService_NewState(null, new NewStateArgs { NewState = CurrentState, OldState = CurrentState });

            _updateGroupBoxStates();

            // Display text reads "Id, First Last". The date of birth uses the current culture's
            // short date format.
            var patientInformation = ViewManager.GetPatientInformation();
            PatientInformation = patientInformation.PatientId + ", " + patientInformation.FirstName + " " +
                                 patientInformation.LastName;
            PatientDOB = patientInformation.DateOfBirth.ToShortDateString();

            string eegSource = deviceService.SelectedEEGSource.ToString();
            string deviceInfo = deviceService.GetSelectedDeviceInfo();
            DataSourceText = eegSource + ", " + deviceInfo;
        }

        /// <summary>
        /// Bounds for the Smoothing setter. As field initializers, they are set before the
        /// constructor body assigns Smoothing.
        /// </summary>
        public double SmoothingMin = 1;
        public double SmoothingMax = 1000;

        private string _feedbackHelpFileFolder => "NFNeurofeedbackHelpFiles";
        private string _feedbackHelpFilePath => "NFNeurofeedback.html";

        private void _absoluteRangeInfoCommandHandler() => _openHtmlSection("#absolute-range");
        private void _normalizedRangeInfoCommandHandler() => _openHtmlSection("#normalized-range");
        private void _smoothingInfoCommandHandler() => _openHtmlSection("#smoothing");

        /// <summary>
        /// Opens the help page under the application's base directory at the given anchor. A failed
        /// result that carries an exception is rethrown so the catch below shows it. A failed
        /// result without an exception is not reported.
        /// </summary>
        private void _openHtmlSection(string anchor)
        {
            try
            {
                var result = HtmlHelper.OpenHtmlSection(
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _feedbackHelpFileFolder, _feedbackHelpFilePath),
                    anchor
                );
                if (!result.IsSuccessful && result.Exception != null)
                {
                    throw result.Exception;
                }
            }
            catch (Exception ex)
            {
                MessageBoxService.ShowError($"Failed to open help file: {ex.Message}");
            }
        }

        /// <summary>
        /// Both bounds are set while updates are suspended, then a single UpdateSessionSettings
        /// call persists and pushes the pair together.
        /// </summary>
        private void _setNormalizedRange(int min, int max)
        {
            _updateFeedbackSettings = false;
            NormalizedRangeMin = min;
            NormalizedRangeMax = max;
            _updateFeedbackSettings = true;
            UpdateSessionSettings();
        }

        /// <summary>
        /// Sets both trim bounds under the same suspended gate, followed by one push.
        /// </summary>
        private void _setFeedbackTrimRange(double min, double max)
        {
            _updateFeedbackSettings = false;
            FeedbackTrimRangeMax = max;
            FeedbackTrimRangeMin = min;
            _updateFeedbackSettings = true;
            UpdateSessionSettings();
        }

        /// <summary>
        /// The designer dialog is modal, so this waits until it closes. Its last saved protocol
        /// file, if any, is then loaded through the normal load path. Nothing happens while a
        /// stream protocol holds the lock.
        /// </summary>
        private void _launchProtocolDesignerCommandHandler()
        {
            if (IsProtocolLocked)
            {
                return;
            }

            var designerVM = new ProtocolDesignerWindowViewModel(_appService, _nfbProtocolService, LoadedProtocolFile);
            var progressBar = new ProtocolDesignerWindow
            {
                DataContext = designerVM
            };
            progressBar.ShowDialog();

            if (!string.IsNullOrEmpty(designerVM.LastProtocolFile))
            {
                _loadProtocol(designerVM.LastProtocolFile);
            }
        }

        /// <summary>
        /// A cancelled or closed dialog returns null or false, and both end the handler without
        /// loading.
        /// </summary>
        private void _loadProtocolCommandHandler()
        {
            if (IsProtocolLocked)
            {
                return;
            }

            var fileDialog = new OpenFileDialog
            {
                Title = "Select a Protocol File",
                Filter = "Nordenix Protocol File Format (*.prt)|*.prt"
            };
            var dlgResult = fileDialog.ShowDialog();

            if (!(dlgResult ?? false))
            {
                return;
            }
            NordenixLogHelper.AddUserAction("LoadProtocol: " + fileDialog.FileName);
            _loadProtocol(fileDialog.FileName);
        }

        /// <summary>
        /// Same as a manual load, except that the dialog opens in the ready-made protocols folder.
        /// </summary>
        private void _loadPreconfiguredProtocolCommandHandler()
        {
            if (IsProtocolLocked)
            {
                return;
            }

            var fileDialog = new OpenFileDialog
            {
                InitialDirectory = FeedbackAppResourcesController.ReadyProtocolsFolder,
                Title = "Select a Protocol File",
                Filter = "Nordenix Protocol File Format (*.prt)|*.prt"
            };
            var dlgResult = fileDialog.ShowDialog();

            if (!(dlgResult ?? false))
            {
                return;
            }
            NordenixLogHelper.AddUserAction("ProtocolDesigner LoadProtocol: " + fileDialog.FileName);
            _loadProtocol(fileDialog.FileName);
        }

        /// <summary>
        /// Loads the file through the protocol service, then stores the protocol and its path in
        /// the view manager. Any failure, including a failed result without an exception, ends in
        /// the error box.
        /// </summary>
        private void _loadProtocol(string filePath)
        {
            try
            {
                NordenixLogHelper.AddUserAction("Load Protocol");
                // Captured before loading. Only a replacement of an existing protocol
                // re-initializes the control, not the first load.
                bool isLoadedProtocolFileChange = !string.IsNullOrEmpty(LoadedProtocolFile);

                DataResult<NFBProtocol> loadResult = _nfbProtocolService.Load(filePath);

                if (!loadResult.IsSuccessful)
                {
                    throw loadResult.Exception ?? new Exception("Unknown error occurred during protocol loading.");
                }

                NFBProtocol loadResultData = loadResult.Data;
                ViewManager.SetNFBProtocol(loadResultData);
                RaisePropertyChanged(nameof(LoadedProtocol));
                // The Proceed button's binding re-reads its getter, which runs the availability
                // check and may show the "not available" box for the new protocol.
                RaisePropertyChanged(nameof(IsProceedToBaselineEnabled));
                ViewManager.SetLoadedProtocolFile(filePath);
                RaisePropertyChanged(nameof(LoadedProtocolFile));
                RaisePropertyChanged(nameof(LoadedProtocolFileName));

                _updateProtocolProperties();

                NordenixLogHelper.AddUserAction("Load Protocol Successful");

                if (isLoadedProtocolFileChange)
                {
                    ViewManager.InitializeControl();
                }
            }
            catch (Exception ex)
            {
                MessageBoxService.ShowError(ex.Message, "Load Protocol Error");
            }
        }

        /// <summary>
        /// The slow-band values and the runtime-parameter section are filled only when the protocol
        /// has runtime parameters. Otherwise the section is hidden and the slow-band values keep
        /// whatever they held before. With no protocol, nothing changes.
        /// </summary>
        private void _updateProtocolProperties()
        {
            NFBProtocol loadedProtocol = ViewManager.GetNFBProtocol();
            if (loadedProtocol == null)
            {
                return;
            }
            ProtocolBand runtimeParameters = loadedProtocol.GetRuntimeParameters();
            bool isProtocolRuntimeParametersVisible = false;
            if (runtimeParameters != null)
            {
                isProtocolRuntimeParametersVisible = true;
                SlowActivityBandRangeMin = runtimeParameters.FMin;
                SlowActivityBandRangeMax = runtimeParameters.FMax;
            }
            IsProtocolRuntimeParametersVisible = isProtocolRuntimeParametersVisible;
            ProtocolSummary = loadedProtocol.GetSummary();
        }

        /// <summary>
        /// Requires a non-null protocol, which both callers check first. The error key combines the
        /// protocol's identity hash from RuntimeHelpers.GetHashCode, not its overridable
        /// GetHashCode, with the joined channel names. Re-checking the same object with the same
        /// channels stays silent, while a newly loaded protocol or a different channel set shows
        /// the error again.
        /// </summary>
        private bool _isProtocolAvailable()
        {
            var protocol = ViewManager.GetNFBProtocol();
            Result availability = protocol.IsAvailable(ViewManager.SamplingRate, Channels);

            if (!availability.IsSuccessful)
            {
                string protocolWarningKey =
                    $"{RuntimeHelpers.GetHashCode(protocol)}|{string.Join(",", Channels)}";

                if (protocolWarningKey != _protocolNotAvailableShownFor)
                {
                    _protocolNotAvailableShownFor = protocolWarningKey;
                    MessageBoxService.ShowError(availability.Information, "Protocol NOT Available");
                }
            }

            return availability.IsSuccessful;
        }

        private void _toggleSingleBandInfoCommandHandler()
        {
            IsSingleBandInfoVisible = !IsSingleBandInfoVisible;
        }

        /// <summary>
        /// Refills the existing list rather than replacing it, because Channels is get-only.
        /// ShowWarningMessage is set when fewer than 14 channels arrive and is never cleared here.
        /// </summary>
        private void _loadChannels(List<string> channels)
        {
            Channels.Clear();
            foreach (var channel in channels)
            {
                Channels.Add(channel);
            }

            if (Channels.Count < 14)
            {
                ShowWarningMessage = true;
            }

            RaisePropertyChanged(nameof(IsProceedToBaselineEnabled));
        }

        /// <summary>
        /// An .xdf file is copied to the baseline path only when no baseline file exists there yet.
        /// A copy error is shown, but recalculation is still attempted. Any other extension goes
        /// straight to recalculation with the existing baseline.
        /// </summary>
        private async Task _reCalculateCommandHandler(string filepath)
        {
            if (string.IsNullOrEmpty(filepath))
            {
                return;
            }
            if (Path.GetExtension(filepath).IsEqual(".xdf"))
            {
                try
                {
                    if (!File.Exists(FeedbackAppResourcesController.BaselineFilePath))
                    {
                        File.Copy(filepath, FeedbackAppResourcesController.BaselineFilePath);
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxService.ShowError(ex.Message, "Xdf File Error");
                }
            }
            await _startBaseline(true);
        }

        /// <summary>
        /// Only records the chosen path. Recalculation happens later, through ReCalculateCommand.
        /// </summary>
        private void _chooseFileCommandHandler()
        {
            var fileDialog = new OpenFileDialog
            {
                Title = "Select a File",
                Filter = "NFX Files (*.nfx)|*.nfx|XDF Files (*.xdf)|*.xdf|All Files (*.*)|*.*",
                CheckFileExists = true
            };

            if (fileDialog.ShowDialog() != true)
            {
                return;
            }

            SelectedBaselineFile = fileDialog.FileName;
        }

        /// <summary>
        /// args.Time is recorded seconds. Progress is a whole-number percent, truncated by the int
        /// cast. Example: 60 s of a 120 s baseline gives 50. In a 30-minute session, 900 s gives
        /// 900 / 1800 × 100 = 50.
        /// </summary>
        private void _feedbackRecordingService_NewFeedbackDataArrivedEventHandler(object sender, NFBUpdateArgs args)
        {
            if (ViewManager == null)
            {
                return;
            }

            double time = args.Time;
            // The baseline length comes from _getNFBSettings, which keeps the progress bar in step
            // with the 120 seconds requested in _startBaseline.
            if (CurrentState == NFBState.BaselineRecording)
            {
                NFBSettings nfbSettings = _getNFBSettings();
                BaselineTime = time;
                BaselineProgressBarValue = (int)((time / nfbSettings.BaselineRecordingLengthSec) * 100);
            }

            if (CurrentState == NFBState.FeedbackRecording)
            {
                // Also the value the lag check reads when its timer fires.
                FeedbackTime = time;
                SessionProgressBarValue = (int)((time / (SessionRecordingLength * 60)) * 100);
            }
        }

        /// <summary>
        /// Handles every state change in a fixed order: load channels once, try to skip the
        /// protocol step, reset the playing flags, pause or resume the lag timer, then raise all
        /// state-derived properties.
        /// </summary>
        private void _feedbackRecordingService_NewState(object sender, NewStateArgs newStateArgs)
        {
            if (ViewManager == null)
            {
                return;
            }

            // Channels are loaded only once, the first time the state reaches ReadyForBaseline
            // or later.
            if (Channels.Count == 0 && CurrentState >= NFBState.ReadyForBaseline)
            {
                // A null channel list leaves Channels empty, so loading is retried on the next
                // state event.
                var eegChannels = ViewManager.GetEEGChannels();
                if (eegChannels != null)
                {
                    _loadChannels(eegChannels);
                }
            }

            if (CurrentState >= NFBState.ReadyForBaseline)
            {
                // Runs for every later state as well, but returns at once unless a stream protocol
                // is locked and the dashboard is still at the protocol step.
                _skipProtocolStepForStreamProtocol();
            }

            if (CurrentState == NFBState.ReadyForFeedback)
            {
                IsBaselinePlaying = false;
                IsRecalculating = false;
                // Feedback stays marked as playing on ReadyForFeedback unless the previous state was
                // FeedbackRecording, so a baseline finishing does not clear it.
                if (newStateArgs.OldState == NFBState.FeedbackRecording)
                {
                    IsFeedbackPlaying = false;
                }
            }

            if (CurrentState == NFBState.Done)
            {
                IsFeedbackPlaying = false;
            }

            // The lag check counts recording time only: a pause stops it, and the resume starts
            // its 45 seconds again.
            if (newStateArgs.NewState == NFBState.Paused)
            {
                _feedbackCheckTimer?.Stop();
            }
            else if (newStateArgs.OldState == NFBState.Paused && newStateArgs.NewState == NFBState.FeedbackRecording)
            {
                _feedbackCheckTimer?.Start();
            }

            _raiseCurrentStateChanges();
        }

        /// <summary>
        /// Every property computed from CurrentState has to be listed here, because none of them
        /// notify on their own.
        /// </summary>
        private void _raiseCurrentStateChanges()
        {
            RaisePropertyChanged(nameof(CurrentState));
            RaisePropertyChanged(nameof(IsBaselineAnalysis));
            RaisePropertyChanged(nameof(IsReadyForFeedback));
            RaisePropertyChanged(nameof(IsFeedbackDone));
            RaisePropertyChanged(nameof(IsFeedbackPaused));
            RaisePropertyChanged(nameof(IsFeedbackSettingsEnable));
            RaisePropertyChanged(nameof(CanRecordBaseline));
            RaisePropertyChanged(nameof(CanRecordFeedback));
            RaisePropertyChanged(nameof(IsProceedToSessionEnabled));
            RaisePropertyChanged(nameof(IsLoadProtocolEnabled));
        }

        private void _updateGroupBoxStates()
        {
            RaisePropertyChanged(nameof(IsGroupBoxProtocolEnabled));
            RaisePropertyChanged(nameof(IsGroupBoxBaselineEnabled));
            RaisePropertyChanged(nameof(IsGroupBoxSessionEnabled));
        }

        /// <summary>
        /// Entering the baseline step from the protocol step and returning to it from the session
        /// step do the same thing.
        /// </summary>
        private void _proceedToBaselineStepCommandHandler()
        {
            _feedbackDashboardStep = FeedbackDashboardStep.Baseline;
            _updateGroupBoxStates();
        }

        private void _proceedToSessionStepCommandHandler()
        {
            _feedbackDashboardStep = FeedbackDashboardStep.Session;
            _updateGroupBoxStates();
        }

        private void _returnToBaselineStepCommandHandler()
        {
            _feedbackDashboardStep = FeedbackDashboardStep.Baseline;
            _updateGroupBoxStates();
        }

        /// <summary>
        /// Blocked while a stream protocol holds the lock, so the user cannot go back and change
        /// it.
        /// </summary>
        private void _returnToProtocolStepCommandHandler()
        {
            if (IsProtocolLocked)
            {
                return;
            }
            _feedbackDashboardStep = FeedbackDashboardStep.Protocol;
            _updateGroupBoxStates();
        }

        /// <summary>
        /// If an LSL stream provided a usable protocol while the dashboard is at the
        /// protocol step, moves on to the baseline step; otherwise releases the stream protocol.
        /// </summary>
        private void _skipProtocolStepForStreamProtocol()
        {
            // State events may arrive off the UI thread. The call is queued onto the dispatcher
            // and returns at once, so the checks below always run on the UI thread, possibly after
            // this event's handler has finished.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(new Action(_skipProtocolStepForStreamProtocol));
                return;
            }

            if (!IsProtocolLocked || _feedbackDashboardStep != FeedbackDashboardStep.Protocol)
            {
                return;
            }

            NFBProtocol protocol = LoadedProtocol;
            // An unusable stream protocol is released rather than kept. This unlocks manual
            // protocol selection so the user can pick one.
            if (protocol == null || Channels.Count == 0)
            {
                _releaseStreamProtocol("no protocol or no channels");
                return;
            }

            // Checked directly instead of through IsProtocolAvailable, so a failing stream
            // protocol is released quietly with a log entry and no message box.
            Result availability = protocol.IsAvailable(ViewManager.SamplingRate, Channels);

            if (!availability.IsSuccessful)
            {
                _releaseStreamProtocol(availability.Information);
                return;
            }

            NordenixLogHelper.AddUserAction("Protocol from LSL stream, protocol step skipped");
            _feedbackDashboardStep = FeedbackDashboardStep.Baseline;
            _updateGroupBoxStates();
            _raiseProtocolLockChanges();
        }

        /// <summary>
        /// After release, the lock-related properties and the Proceed button are refreshed, so the
        /// manual controls become usable.
        /// </summary>
        private void _releaseStreamProtocol(string reason)
        {
            NordenixLogHelper.AddUserAction($"LSL stream protocol released: {reason}");
            ViewManager.ReleaseStreamProtocol();
            _raiseProtocolLockChanges();
            RaisePropertyChanged(nameof(IsProceedToBaselineEnabled));
        }

        /// <summary>
        /// Marshals to the UI thread the same way as the skip method. Only stream-delivered
        /// protocols are handled here, because manual loads refresh their own properties in
        /// _loadProtocol.
        /// </summary>
        private void _nfbProtocolLoadedEventHandler(object sender, EventArgs e)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(new Action(() => _nfbProtocolLoadedEventHandler(sender, e)));
                return;
            }

            if (!IsProtocolLocked)
            {
                return;
            }

            _updateProtocolProperties();
            RaisePropertyChanged(nameof(LoadedProtocol));
            RaisePropertyChanged(nameof(LoadedProtocolFile));
            RaisePropertyChanged(nameof(LoadedProtocolFileName));
            RaisePropertyChanged(nameof(ShowProtocolIsNotAvailableText));
            _raiseProtocolLockChanges();
        }

        private void _raiseProtocolLockChanges()
        {
            RaisePropertyChanged(nameof(StreamProtocol));
            RaisePropertyChanged(nameof(IsProtocolLocked));
            RaisePropertyChanged(nameof(IsProtocolSelectionVisible));
            RaisePropertyChanged(nameof(StreamProtocolText));
            RaisePropertyChanged(nameof(IsLoadProtocolEnabled));
        }

        /// <summary>
        /// The baseline length is fixed at 120 seconds. Without a loaded protocol, the default
        /// protocol is used.
        /// </summary>
        private NFBSettings _getNFBSettings()
        {
            var nfbProtocol = LoadedProtocol;
            return new NFBSettings
            {
                BaselineRecordingLengthSec = 120,
                NFBProtocol = nfbProtocol ?? NFBProtocol.GetDefault()
            };
        }

        /// <summary>
        /// When the view manager refuses to start, no flag is changed. Exceptions are shown first
        /// and then logged for diagnostics.
        /// </summary>
        private async Task _startBaseline(bool useExistingBaseline)
        {
            try
            {
                var nfbSettings = _getNFBSettings();
                nfbSettings.UseExistingBaseline = useExistingBaseline;
                if (!ViewManager.StartBaseline(nfbSettings))
                {
                    return;
                }
                // Recalculation sets IsRecalculating instead of IsBaselinePlaying; both are
                // cleared when the state returns to ReadyForFeedback.
                if (useExistingBaseline)
                {
                    IsRecalculating = true;
                    NordenixLogHelper.AddUserAction("Recalculate Baseline");
                }
                else
                {
                    IsBaselinePlaying = true;
                }
            }
            catch (Exception ex)
            {
                MessageBoxService.ShowError(ex.Message, "Baseline Error");
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "StartBaselineError", true);
            }
        }

        private async Task _startBaselineCommandHandler()
        {
            await _startBaseline(false);
        }

        /// <summary>
        /// The flag is cleared right away rather than waiting for a state event. IsRecalculating is
        /// left unchanged.
        /// </summary>
        private void _stopBaselineCommandHandler()
        {
            ViewManager.CancelBaseline();
            IsBaselinePlaying = false;
        }

        /// <summary>
        /// The flag and the lag timer are set before the session starts, so the 45-second window is
        /// counted from this command.
        /// </summary>
        private void _startFeedbackCommandHandler()
        {
            IsFeedbackPlaying = true;
            _startFeedbackDurationCheck();
            ViewManager.StartFeedback(_feedbackSessionSettings);
        }

        /// <summary>
        /// Only the request is made here. The resulting state event pauses or restarts the lag
        /// timer, and a returned exception is rethrown to be logged and shown.
        /// </summary>
        private async Task _pauseResumeFeedbackCommandHandler()
        {
            try
            {
                var result = ViewManager.PauseResumeFeedback();
                if (result.Exception != null)
                {
                    throw result.Exception;
                }
            }
            catch (Exception ex)
            {
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Pause/Resume Error");
                MessageBoxService.ShowError(ex.Message, "Pause/Resume Error");
            }
        }

        /// <summary>
        /// Any running check is stopped first and a fresh timer replaces it, so a restarted session
        /// gets its full 45 seconds.
        /// </summary>
        private void _startFeedbackDurationCheck()
        {
            _feedbackCheckTimer?.Stop();
            _feedbackCheckTimer = new DispatcherTimer
            {
                Interval = FeedbackCheckDelay
            };
            _feedbackCheckTimer.Tick += _feedbackCheckTimer_Tick;
            _feedbackCheckTimer.Start();
        }

        /// <summary>
        /// One-shot check: the timer stops on its first tick. If fewer than 40 seconds of data
        /// arrived, the session is stopped before the error is shown. For example, 30 seconds
        /// received makes the message read "Only 30 seconds ... in the first 45 seconds."
        /// </summary>
        private void _feedbackCheckTimer_Tick(object sender, EventArgs e)
        {
            _feedbackCheckTimer.Stop();
            TimeSpan feedbackTime = TimeSpan.FromSeconds(FeedbackTime);
            if (feedbackTime < MinimumExpectedFeedbackDuration)
            {
                _stopFeedbackCommandHandler();
                MessageBoxService.ShowError($"Session data appears to be lagging. Only {feedbackTime.TotalSeconds:F0} seconds of sesssion data were received in the first {FeedbackCheckDelay.TotalSeconds:F0} seconds.");
            }
        }

        /// <summary>
        /// Persists the current parameters to the settings service, pushes a fresh snapshot to the
        /// view manager, and publishes SessionSettingsUpdated for other components. It does nothing
        /// while _updateFeedbackSettings is false.
        /// </summary>
        public void UpdateSessionSettings()
        {
            if (!_updateFeedbackSettings)
            {
                return;
            }
            NordenixLogHelper.AddUserAction("Session Parameters Changed");
            _settingsService.SetFeedbackSessionSettings(
                NormalizedRangeMax,
                NormalizedRangeMin,
                MarginUpdateInterval,
                AbsoluteRangeValue,
                Smoothing,
                NormalizedRangeMode,
                FeedbackTrimRangeMin,
                FeedbackTrimRangeMax
            );
            ViewManager.UpdateSessionSettings(_feedbackSessionSettings);
            FeedbackPrismHelper.PublishFeedbackInterComponentEvent(
                EventAggregator,
                FeedbackInterComponentEventType.SessionSettingsUpdated
            );
        }

        /// <summary>
        /// Errors are logged and shown but not rethrown, so the launch handlers still go on to
        /// check whether the executable exists. An access-denied error, directly or as the inner
        /// exception, gets a message asking the user to close the programs involved.
        /// </summary>
        private async Task _downloadAndExtractFeedbackScreen(string fileName, string versionUrl, string zipUrl, string downloadFolder, string versionPath, int currentVersion)
        {
            try
            {
                await DownloadHelper.DownloadAndExtractZipWithProgressAsync(fileName, versionUrl, zipUrl, downloadFolder, versionPath, currentVersion, false);
            }
            catch (Exception ex)
            {
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Update Feedback Screens Error");
                string message = $"An error occurred during update. Please restart {FeedbackAppResourcesController.AppTitle} and try again.";
                if (ex is UnauthorizedAccessException || ex.InnerException is UnauthorizedAccessException)
                {
                    message = "Update failed because some files were in use or access was denied." +
                              $"{Environment.NewLine}Please close {FeedbackAppResourcesController.AppTitle} or {fileName} related programs and try again.";
                }
                MessageBoxService.ShowError(message, "Update Error");
            }
        }

        /// <summary>
        /// An installed version that is missing or unreadable counts as 0, because int.TryParse
        /// sets 0 on failure. The program is launched only when both its executable and its version
        /// file exist after the update attempt.
        /// </summary>
        private async Task _launchNFLFCommandHandler()
        {
            var fileName = "Live Feedbacks";
            var versionUrl = ConfigurationManager.AppSettings["NFLFVersionUrl"];
            var zipUrl = ConfigurationManager.AppSettings["NFLFZipUrl"];
            var currentVersion = 0;
            if (File.Exists(FeedbackAppResourcesController.NFLFVersionPath))
            {
                // Whitespace is trimmed before parsing, so a trailing newline in the version file
                // does not stop parsing.
                int.TryParse(File.ReadAllText(FeedbackAppResourcesController.NFLFVersionPath).Trim(), out currentVersion);
            }

            await _downloadAndExtractFeedbackScreen(fileName, versionUrl, zipUrl, FeedbackAppResourcesController.NFLFFolder, FeedbackAppResourcesController.NFLFVersionPath, currentVersion);

            if (!File.Exists(FeedbackAppResourcesController.NFLFExePath))
            {
                MessageBoxService.ShowError($"{fileName} not Found. Please download it.", "NFLF Error");
                return;
            }
            if (!File.Exists(FeedbackAppResourcesController.NFLFVersionPath))
            {
                MessageBoxService.ShowWarning("Some components could not be updated. Please restart the application and try opening Live Feedback again.");
                return;
            }
            var processStartInfo = new ProcessStartInfo
            {
                FileName = FeedbackAppResourcesController.NFLFExePath,
                UseShellExecute = true
            };
            // Shell execution starts the program as a separate process, and this handler does not
            // wait for it.
            Process.Start(processStartInfo);
        }

        /// <summary>
        /// Same update-then-launch flow as the NFLF handler, using the games folder, paths and
        /// configuration keys.
        /// </summary>
        private async Task _launchGamesCommandHandler()
        {
            var fileName = "Zalbezo Games";
            var versionUrl = ConfigurationManager.AppSettings["ZalbezoGamesVersionUrl"];
            var zipUrl = ConfigurationManager.AppSettings["ZalbezoGamesZipUrl"];
            var currentVersion = 0;
            if (File.Exists(FeedbackAppResourcesController.ZalbezoGamesVersionPath))
            {
                int.TryParse(File.ReadAllText(FeedbackAppResourcesController.ZalbezoGamesVersionPath).Trim(), out currentVersion);
            }

            await _downloadAndExtractFeedbackScreen(fileName, versionUrl, zipUrl, FeedbackAppResourcesController.ZalbezoGamesFolder, FeedbackAppResourcesController.ZalbezoGamesVersionPath, currentVersion);

            if (!File.Exists(FeedbackAppResourcesController.ZalbezoGamesExePath))
            {
                MessageBoxService.ShowError($"{fileName} not Found. Please download it.", "Zalbezo Games Error");
                return;
            }
            if (!File.Exists(FeedbackAppResourcesController.ZalbezoGamesVersionPath))
            {
                MessageBoxService.ShowWarning("Some components could not be updated. Please restart the application and try opening Zalbezo Games again.");
                return;
            }
            var processStartInfo = new ProcessStartInfo
            {
                FileName = FeedbackAppResourcesController.ZalbezoGamesExePath,
                UseShellExecute = true
            };
            Process.Start(processStartInfo);
        }

        /// <summary>
        /// Also used by the lag check to stop a session.
        /// </summary>
        private void _stopFeedbackCommandHandler()
        {
            ViewManager.CancelFeedback();
            IsFeedbackPlaying = false;
            _feedbackCheckTimer?.Stop();
        }

        /// <summary>
        /// The timer is stopped before the ViewManager null check, so it stops even when no event
        /// handlers can be removed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _feedbackCheckTimer?.Stop();
            if (ViewManager == null)
            {
                return;
            }
            ViewManager.NewStateArrivedEvent -= _feedbackRecordingService_NewState;
            ViewManager.NFBProtocolLoadedEvent -= _nfbProtocolLoadedEventHandler;
            ViewManager.NewFeedbackDataArrivedEvent -= _feedbackRecordingService_NewFeedbackDataArrivedEventHandler;
        }
        #endregion
    }
}
