/*
 * Keeps the program's shared settings in one XML file in a folder under the local application data
 * directory, and exposes most values as properties whose setters rewrite that whole file. The
 * constructor creates the folders and loads the file, or builds defaults when there is none. It
 * then pushes every value through its property setter with _isLoadingSettings raised, so nothing
 * is saved mid-load, writes the result back and only then starts a FileSystemWatcher. When the
 * file changes on disk, the watcher reloads it, applies it the same way and raises
 * CommonSettingsChangedEvent. Reads and writes go through SynchronizationHelper under one mutex
 * name, and the Reset and Set batch methods raise the same flag so many property changes end in a
 * single save. Chart styles are stored as JSON strings inside the XML and are repaired when read,
 * by adding missing Default and Rainbow schemas.
 */
using Nordenix.Arction.Control.Models;
using Nordenix.Arction.Control.Models.ChartStyles;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Arction.Control.Models.Enums;
using Nordenix.Arction.WPF.Helpers;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.Common.Scenarios;
using System.Windows;
using Nordenix.Common.Scenarios.DataProcessing;
using Nordenix.Common.Scenarios.Models.Enums;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.WPF.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using Zalbezo.CoreUtils.Enums;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.Report;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Models.Settings;
using Newtonsoft.Json;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.CoreUtils.Controllers;
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Results;
using System.Security;
using System;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.Scenarios.Models;
using System.Reflection;
using Nordenix.Common.WPF.Models.Dtos;
using Nordenix.Common.WPF.Consts;

namespace Nordenix.Common.WPF.Services;

/// <summary>
/// Each setting lives in its private field while the program runs, and in a CommonSettings object
/// only while the file is read or written. _saveSettings builds that object from the properties and
/// _applySettings copies one back. A new setting must be added to both lists, and to
/// _initializeDefaultSettings if it needs a first-run value, or it will not survive a restart.
/// </summary>
public class CommonSettingsService : ICommonSettingsService, IBaseSettingsService
{
    private readonly IMessageBoxService _messageBoxService;
    /// <summary>
    /// Expression-bodied, so the path is rebuilt from LocalApplicationData on every access. The
    /// settings file and the Resources folder both sit directly inside this folder, and the watcher
    /// observes it.
    /// </summary>
    private static string _nordenixCommonFolderPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NordenixCommon");

    /// <summary>
    /// The watcher's Filter uses this bare file name, so changes to other files in the same folder
    /// never trigger a reload.
    /// </summary>
    private static string _commonSettingsFileName => "CommonSettings.xml";
    private static string _commonSettingsFilePath => Path.Combine(_nordenixCommonFolderPath, _commonSettingsFileName);

    private static string _resourcesFolderPath => Path.Combine(_nordenixCommonFolderPath, "Resources");

    /// <summary>
    /// While true, every property setter stores its value without writing the file. _applySettings
    /// and the batch methods raise it, assign many properties, lower it and then save once, so N
    /// assignments cost one write instead of N.
    /// </summary>
    private bool _isLoadingSettings = false;
    /// <summary>
    /// Taken only by the ReportTitle setter; the other setters and the save path do not use it.
    /// </summary>
    private readonly object _lock = new object();
    /// <summary>
    /// Null until the last step of the constructor. The watcher is created after the first save, so
    /// that write is not picked up and reloaded by this instance.
    /// </summary>
    private FileSystemWatcher? _watcher;

    #region **#** ICommonSettings Implementation

    /// <summary>
    /// Raised only by OnChanged, after a reload from disk has succeeded and been applied; setters
    /// in this instance never raise it directly. It fires with null event arguments on the
    /// watcher's thread-pool thread, so subscribers that touch WPF objects must marshal to the
    /// dispatcher first.
    /// </summary>
    public event EventHandler? CommonSettingsChangedEvent;

    #region **#** Wizard

    private bool _doNotShowSplashScreen;
    /// <summary>
    /// This is the setter pattern used throughout the class: store the value, then serialize all
    /// settings and rewrite the file unless a load or batch is in progress. Assigning the same
    /// value again still causes a full write.
    /// </summary>
    public bool DoNotShowSplashScreen
    {
        get => _doNotShowSplashScreen;
        set
        {
            _doNotShowSplashScreen = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private bool _doNotShowLicenseExpiredMessage;
    public bool DoNotShowLicenseExpiredMessage
    {
        get => _doNotShowLicenseExpiredMessage;
        set
        {
            // Unlike most setters here, an unchanged value returns early, so assigning the current
            // flag again writes nothing.
            if (_doNotShowLicenseExpiredMessage == value) { return; }

            _doNotShowLicenseExpiredMessage = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    #endregion

    #region **#** Report

    private bool _useReportTemplate;
    public bool UseReportTemplate
    {
        get => _useReportTemplate;
        set
        {
            _useReportTemplate = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private bool _useFontsFromTemplate;
    public bool UseFontsFromTemplate
    {
        get => _useFontsFromTemplate;
        set
        {
            _useFontsFromTemplate = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// May name a file that has since been deleted. GetReportSettings checks File.Exists before
    /// using it, so a stale path only means the report has no cover page.
    /// </summary>
    private string _reportTemplatePath;
    public string ReportTemplatePath
    {
        get => _reportTemplatePath;
        set
        {
            _reportTemplatePath = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// Filled with the Resources copy of the embedded logo when the loaded value is empty.
    /// _loadSettingsFromFile also swaps in that copy when the stored file cannot be opened.
    /// </summary>
    private string _reportLogoPath;
    public string ReportLogoPath
    {
        get => _reportLogoPath;
        set
        {
            _reportLogoPath = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private string _reportTitle;
    /// <summary>
    /// Used on load when the stored title is null or empty, and by ResetReportSettings.
    /// </summary>
    private string _reportTitleDefault => "Quantitative EEG Report";
    public string ReportTitle
    {
        get => _reportTitle;
        set
        {
            lock (_lock)
            {
                _reportTitle = value;
                if (!_isLoadingSettings)
                    _saveSettings();
            }
        }
    }

    /// <summary>
    /// The setter accepts null, but _applySettings replaces a null from the file with a new
    /// SubLoretaOptions, so loaded settings always carry an instance.
    /// </summary>
    private SubLoretaOptions _subLoretaOptions;
    public SubLoretaOptions SubLoretaOptions
    {
        get => _subLoretaOptions;
        set
        {
            _subLoretaOptions = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private bool _isIncludeHR;
    public bool IsIncludeHR
    {
        get => _isIncludeHR;
        set
        {
            _isIncludeHR = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// Inclusive bounds checked by the EEGStartupScreenLength setter: 3 and 60 are accepted, while
    /// 2.9 and 60.5 are rejected.
    /// </summary>
    public double MinEEGStartupScreenLength { get => 3; }
    public double MaxEEGStartupScreenLength { get => 60; }
    private double _eegStartupScreenLength;
    /// <summary>
    /// A plain field holding 8, which lies inside the 3 to 60 window. Loading a missing value or
    /// calling ResetEEGSettings therefore always passes the setter's range check.
    /// </summary>
    private double _eegStartupScreenLengthDefault = 8; // Seconds

    public double EEGStartupScreenLength
    {
        get => _eegStartupScreenLength;
        set
        {
            // Out-of-range values are dropped without an error: the field keeps what it held
            // before, and no save happens. A file value of 90 therefore leaves the earlier length
            // in place when the file is applied.
            if (value < MinEEGStartupScreenLength || value > MaxEEGStartupScreenLength)
            {
                return;
            }

            _eegStartupScreenLength = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// EEGDivision's setter also writes this property, so after a load or ResetEEGSettings it ends
    /// up equal to EEGDivision.
    /// </summary>
    private double _eegTempDivisionDefault => 50.0;
    private double _eegTempDivision;
    public double EEGTempDivision
    {
        get => _eegTempDivision;
        set
        {
            _eegTempDivision = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private bool _fillStackedSpectrumsDefault => true;
    private bool _fillStackedSpectrums;
    public bool FillStackedSpectrums
    {
        get => _fillStackedSpectrums;
        set
        {
            _fillStackedSpectrums = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _combinedSpectrumTraceThicknessDefault => 1;
    private double _combinedSpectrumTraceThickness;
    public double CombinedSpectrumTraceThickness
    {
        get => _combinedSpectrumTraceThickness;
        set
        {
            _combinedSpectrumTraceThickness = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private bool _isIncludeZScoreReportDefault => true;
    private bool _isIncludeZScoreReport;
    public bool IsIncludeZScoreReport
    {
        get => _isIncludeZScoreReport;
        set
        {
            _isIncludeZScoreReport = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private bool _isIncludeTabularReport;
    public bool IsIncludeTabularReport
    {
        get => _isIncludeTabularReport;
        set
        {
            _isIncludeTabularReport = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }
    #endregion

    #region **#** Filing

    /// <summary>
    /// Fixed absolute Windows path used when the file has no workspace. SQLLiteFilePath,
    /// ACCDBFilePath and PatientRecordingFolderFullName all start from the workspace path.
    /// </summary>
    private string _workspacePathDefault => @"C:\MelroTor\NordeNixData\PatientData";
    private string _workspacePath;
    public string WorkspacePath
    {
        get => _workspacePath;
        set
        {
            _workspacePath = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// A composite format string whose {0} receives the five-digit padded patient id in
    /// PatientRecordingFolderFullName, so for id 7 the default gives PID00007Data.
    /// </summary>
    private string _patientFolderNameDefault => "PID{0}Data";
    private string _patientFolderName;

    public string PatientFolderName
    {
        get => _patientFolderName;
        set
        {
            _patientFolderName = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// Joined by plain concatenation with a backslash rather than Path.Combine. It reads the fields
    /// on every call, so it follows later changes to WorkspacePath and DBFileName without a reload.
    /// </summary>
    public string SQLLiteFilePath => _workspacePath + "\\" + DBFileName;

    private string _dbFileNameDefault = "MelroTor.db";

    private string _dbFileName;

    public string DBFileName
    {
        get => _dbFileName;
        set
        {
            _dbFileName = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    #endregion
    #region **#** EEG Acquisition

    /// <summary>
    /// Off unless the file says otherwise; ResetEEGSettings turns it off again.
    /// </summary>
    private bool _isEnableAutoDetectionOfHardware;
    public bool IsEnableAutoDetectionOfHardware
    {
        get => _isEnableAutoDetectionOfHardware;
        set
        {
            _isEnableAutoDetectionOfHardware = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private string _chartStyle;
    public string ChartStyle
    {
        get => _chartStyle;
        set
        {
            _chartStyle = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// Applied by _applySettings whenever the file holds no value, including on first run, because
    /// _initializeDefaultSettings does not set it.
    /// </summary>
    private int _aiReportMinCleanDataSecDefault => 60; // 60 seconds
    private int _aiReportMinCleanDataSec;
    public int AIReportMinCleanDataSec
    {
        get => _aiReportMinCleanDataSec;
        set
        {
            _aiReportMinCleanDataSec = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// An empty or missing value loads as the default video folder, which _createDefaultFolders
    /// creates at startup.
    /// </summary>
    private string _saveVideoPath;

    public string SaveVideoPath
    {
        get => _saveVideoPath;
        set
        {
            _saveVideoPath = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private bool _saveVideo;
    public bool SaveVideo
    {
        get => _saveVideo;
        set
        {
            _saveVideo = value;
        }
    }

    private bool _saveAudio;
    public bool SaveAudio
    {
        get => _saveAudio;
        set
        {
            _saveAudio = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// A field initializer, so it is computed once per instance, before the constructor body runs.
    /// _createDefaultFolders depends on it already being set when the constructor calls it.
    /// </summary>
    private string _saveVideoPathDefault =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), "NordenixVideos");


    /// <summary>
    /// Stored as given, including null. _applySettings copies the file's value without a fallback,
    /// and the same holds for LastSelectedMic.
    /// </summary>
    private string _lastSelectedCamera;

    public string LastSelectedCamera
    {
        get => _lastSelectedCamera;
        set
        {
            _lastSelectedCamera = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private string _lastSelectedMic;

    public string LastSelectedMic
    {
        get => _lastSelectedMic;
        set
        {
            _lastSelectedMic = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private EEGDeviceSelectionType _lastSelectedEEGDeviceSelectionType;
    private EEGDeviceSelectionType _lastSelectedEEGDeviceSelectionTypeDefault => EEGDeviceSelectionType.Nordenix;
    public EEGDeviceSelectionType LastSelectedEEGDeviceSelectionType
    {
        get => _lastSelectedEEGDeviceSelectionType;
        set
        {
            // Only Nordenix and NewNIDevice are accepted. Any other value, including unknown numeric
            // values read from the file, is stored as Nordenix.
            if (value != EEGDeviceSelectionType.Nordenix &&
                value != EEGDeviceSelectionType.NewNIDevice)
                value = _lastSelectedEEGDeviceSelectionTypeDefault;

            _lastSelectedEEGDeviceSelectionType = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private bool _useSyncCable;

    public bool UseSyncCable
    {
        get => _useSyncCable;
        set
        {
            _useSyncCable = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    #endregion
    #region **#** Data Processing

    private List<string> _recentFiles;

    public List<string> RecentFiles
    {
        get => _recentFiles;
        set
        {
            // Null is replaced by an empty list, so readers never see null after an assignment. A
            // non-null list is kept as the same instance, so items later changed through the
            // getter reach the file only with the next save.
            if (value != null)
            {
                _recentFiles = value;
            }
            else
            {
                _recentFiles = new();
            }

            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private BasicFilteringOptions _filtering;
    /// <summary>
    /// A getter, so each read builds a new options object. Filtering and ERPFiltering defaults
    /// therefore never share an instance, and forcing DCPriming on one cannot change the other.
    /// </summary>
    private BasicFilteringOptions _filteringDefault
    {
        get
        {
            return new BasicFilteringOptions(NotchType.Notch60Hz, true, 0.5, 64, true, 3, false);
        }
    }

    public BasicFilteringOptions Filtering
    {
        get => _filtering;
        set
        {
            // Any non-null value has DCPriming switched on before it is stored, even when the file
            // held it off. A null value falls back to a newly built default.
            if (value != null)
            {
                _filtering = value;
                _filtering.DCPriming = true;
            }
            else
            {
                _filtering = _filteringDefault;
            }
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// Held as an int and cast back on every read. The cast does not validate, so any integer that
    /// reaches the field comes back as a MontageType even if no named member matches it.
    /// </summary>
    private int _montageType;
    private MontageType _montageTypeDefault => MontageType.LinkedEars;
    public MontageType MontageType
    {
        get => (MontageType)_montageType;
        set
        {
            _montageType = (int)value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    #endregion
    #region **#** Review

    private string _accdbFileName;
    private string _accdbFileNameDefault => "Patients.accdb";
    public string ACCDBFileName
    {
        get => _accdbFileName;
        set
        {
            _accdbFileName = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// Built the same way as SQLLiteFilePath: the workspace path, a backslash, then the file name.
    /// </summary>
    public string ACCDBFilePath => _workspacePath + "\\" + ACCDBFileName;

    private double _heartRateCenter;
    private double _heartRateCenterDefault => 60.0;
    public double HeartRateCenter
    {
        get => _heartRateCenter;
        set
        {
            _heartRateCenter = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _heartRateDivision;
    private double _heartRateDivisionDefault => 5.0;
    public double HeartRateDivision
    {
        get => _heartRateDivision;
        set
        {
            _heartRateDivision = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _eegMaxDivision;
    private double _eegMaxDivisionDefault => 500.0;
    public double EEGMaxDivision
    {
        get => _eegMaxDivision;
        set
        {
            _eegMaxDivision = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _eegMinDivision;
    private double _eegMinDivisionDefault => 10.0;
    public double EEGMinDivision
    {
        get => _eegMinDivision;
        set
        {
            _eegMinDivision = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _eegDivision;
    private double _eegDivisionDefault => 50.0;
    public double EEGDivision
    {
        get => _eegDivision;
        set
        {
            // Writes EEGTempDivision through its property first, so outside a batch one assignment
            // here saves the file twice. Inside _applySettings this overwrites the temp division
            // that was loaded a few lines earlier.
            EEGTempDivision = value;
            _eegDivision = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private bool _patientAskSaving;
    public bool PatientAskSaving
    {
        get => _patientAskSaving;
        set
        {
            _patientAskSaving = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// Center, MinCenter and MaxCenter are stored independently; no setter checks that Center lies
    /// between the other two.
    /// </summary>
    private double _center;
    private double _centerDefault => 0.0;
    public double Center
    {
        get => _center;
        set
        {
            _center = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _minCenter;
    private double _minCenterDefault => -100.0;
    public double MinCenter
    {
        get => _minCenter;
        set
        {
            _minCenter = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _maxCenter;
    private double _maxCenterDefault => 100.0;
    public double MaxCenter
    {
        get => _maxCenter;
        set
        {
            _maxCenter = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _eegTraceThickness;
    private double _eegTraceThicknessDefault => 1;

    public double EEGTraceThickness
    {
        get => _eegTraceThickness;
        set
        {
            _eegTraceThickness = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _heartRateTraceThickness;
    private double _heartRateTraceThicknessDefault => 1;

    public double HeartRateTraceThickness
    {
        get => _heartRateTraceThickness;
        set
        {
            _heartRateTraceThickness = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _hrChannelScale;
    private double _hrChannelScaleDefault => 0.05;
    public double HRChannelScale
    {
        get => _hrChannelScale;
        set
        {
            _hrChannelScale = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _hrbChannelScale;
    private double _hrbChannelScaleDefault => 0.05;
    public double HRBChannelScale
    {
        get => _hrbChannelScale;
        set
        {
            _hrbChannelScale = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private bool _requirePatientAndRecordingInformation;
    private bool _requirePatientAndRecordingInformationDefault => true;

    public bool RequirePatientAndRecordingInformation
    {
        get => _requirePatientAndRecordingInformation;
        set
        {
            _requirePatientAndRecordingInformation = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private string _cleanMarkerColor;
    private string _cleanMarkerColorDefault => "#32CD32";
    public string CleanMarkerColor
    {
        get => _cleanMarkerColor;
        set
        {
            // The MarkerDefaults call below runs even while _isLoadingSettings is true. Loading
            // the file, Reset and ResetEEGSettings therefore all push the clean color into that
            // static class, and the other marker colors have no such side effect.
            _cleanMarkerColor = value;

            // Update the static class defaults
            MarkerDefaults.InitializeCleanColorString(value);

            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private string _artifactMarkerColor;
    private string _artifactMarkerColorDefault => "#E6194B";
    /// <summary>
    /// Marker colors are plain strings with no format check. Empty or null values are replaced with
    /// their defaults only when the file is applied, not in the setters.
    /// </summary>
    public string ArtifactMarkerColor
    {
        get => _artifactMarkerColor;
        set { _artifactMarkerColor = value; if (!_isLoadingSettings) _saveSettings(); }
    }

    private string _betaContentMarkerColor;
    private string _betaContentMarkerColorDefault => "#F58231";
    public string BetaContentMarkerColor
    {
        get => _betaContentMarkerColor;
        set { _betaContentMarkerColor = value; if (!_isLoadingSettings) _saveSettings(); }
    }

    private string _betaSpindleMarkerColor;
    private string _betaSpindleMarkerColorDefault => "#FFE119";
    public string BetaSpindleMarkerColor
    {
        get => _betaSpindleMarkerColor;
        set { _betaSpindleMarkerColor = value; if (!_isLoadingSettings) _saveSettings(); }
    }

    private string _slowTransientsMarkerColor;
    private string _slowTransientsMarkerColorDefault => "#469990";
    public string SlowTransientsMarkerColor
    {
        get => _slowTransientsMarkerColor;
        set { _slowTransientsMarkerColor = value; if (!_isLoadingSettings) _saveSettings(); }
    }

    private string _muRhythmMarkerColor;
    private string _muRhythmMarkerColorDefault => "#000075";
    public string MuRhythmMarkerColor
    {
        get => _muRhythmMarkerColor;
        set { _muRhythmMarkerColor = value; if (!_isLoadingSettings) _saveSettings(); }
    }

    private string _kindlingRhythmMarkerColor;
    private string _kindlingRhythmMarkerColorDefault => "#9A6324";
    public string KindlingRhythmMarkerColor
    {
        get => _kindlingRhythmMarkerColor;
        set { _kindlingRhythmMarkerColor = value; if (!_isLoadingSettings) _saveSettings(); }
    }

    private string _spikeMarkerColor;
    private string _spikeMarkerColorDefault => "#F032E6";
    public string SpikeMarkerColor
    {
        get => _spikeMarkerColor;
        set { _spikeMarkerColor = value; if (!_isLoadingSettings) _saveSettings(); }
    }

    private string _sharpMarkerColor;
    private string _sharpMarkerColorDefault => "#FABED4";
    public string SharpMarkerColor
    {
        get => _sharpMarkerColor;
        set { _sharpMarkerColor = value; if (!_isLoadingSettings) _saveSettings(); }
    }

    private string _spikeAndWaveMarkerColor;
    private string _spikeAndWaveMarkerColorDefault => "#DCBEFF";
    public string SpikeAndWaveMarkerColor
    {
        get => _spikeAndWaveMarkerColor;
        set { _spikeAndWaveMarkerColor = value; if (!_isLoadingSettings) _saveSettings(); }
    }

    private string _polyspikeMarkerColor;
    private string _polyspikeMarkerColorDefault => "#800000";
    public string PolyspikeMarkerColor
    {
        get => _polyspikeMarkerColor;
        set { _polyspikeMarkerColor = value; if (!_isLoadingSettings) _saveSettings(); }
    }

    private string _complexMarkerColor;
    private string _complexMarkerColorDefault => "#AAFFC3";
    public string ComplexMarkerColor
    {
        get => _complexMarkerColor;
        set { _complexMarkerColor = value; if (!_isLoadingSettings) _saveSettings(); }
    }

    private string _sleepSpindlesMarkerColor;
    private string _sleepSpindlesMarkerColorDefault => "#FFD8B1";
    public string SleepSpindlesMarkerColor
    {
        get => _sleepSpindlesMarkerColor;
        set { _sleepSpindlesMarkerColor = value; if (!_isLoadingSettings) _saveSettings(); }
    }

    private string _kComplexMarkerColor;
    private string _kComplexMarkerColorDefault => "#A9A9A9";
    public string KComplexMarkerColor
    {
        get => _kComplexMarkerColor;
        set { _kComplexMarkerColor = value; if (!_isLoadingSettings) _saveSettings(); }
    }

    /// <summary>
    /// Returns the configured color for a predefined technical marker by name, or the fallback color if not found.
    /// </summary>
    public string GetPredefinedMarkerColor(string markerName, string fallbackColor)
    {
        // The name is trimmed and lowercased before matching, so "  Mu Rhythm " selects
        // MuRhythmMarkerColor. A null name yields null through ?. and reaches the discard arm.
        var color = markerName?.Trim().ToLowerInvariant() switch
        {
            "artifact" => ArtifactMarkerColor,
            "beta content" => BetaContentMarkerColor,
            "beta spindle" => BetaSpindleMarkerColor,
            "slow transients" => SlowTransientsMarkerColor,
            "mu rhythm" => MuRhythmMarkerColor,
            "kindling rhythm" => KindlingRhythmMarkerColor,
            "spike (0-70 ms)" => SpikeMarkerColor,
            "sharp (70-200ms)" => SharpMarkerColor,
            "spike & wave" => SpikeAndWaveMarkerColor,
            "polyspike" => PolyspikeMarkerColor,
            "complex" => ComplexMarkerColor,
            "sleep spindles" => SleepSpindlesMarkerColor,
            "k-complex" => KComplexMarkerColor,
            _ => null
        };

        // An unknown name, or a known name whose configured color is empty, returns fallbackColor.
        // For example "Spike" without the "(0-70 ms)" suffix does not match and falls back.
        return !string.IsNullOrEmpty(color) ? color : fallbackColor;
    }

    /// <summary>
    /// Built anew on each read, so the object given to EEGPlotScrollTypeOptions during a reset is
    /// never shared with a later reset.
    /// </summary>
    private EEGScrollTypeOptions _eegScrollTypeOptionsDefault => new EEGScrollTypeOptions()
    {
        ScrollType = EEGScrollType.SetStep,
        StepLength = 3
    };
    private EEGScrollTypeOptions _eegScrollTypeOptions;
    public EEGScrollTypeOptions EEGPlotScrollTypeOptions
    {
        get => _eegScrollTypeOptions;
        set
        {
            _eegScrollTypeOptions = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// Fetched from EEGToolbarTrayNames on every read. It is used when the file has no menu
    /// configuration and when the defaults are built.
    /// </summary>
    private List<ToolbarContextMenuDto> _toolbarContextMenuConfigDefault
        => EEGToolbarTrayNames.GetAll();

    private List<ToolbarContextMenuDto> _toolbarContextMenuConfig;
    public List<ToolbarContextMenuDto> ToolbarContextMenuConfig
    {
        get => _toolbarContextMenuConfig;
        set
        {
            _toolbarContextMenuConfig = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    #endregion

    #region **#** ERP

    /// <summary>
    /// Represents the IIR filter settings used for ERP signal processing,
    /// including settings for High Pass, Low Pass, and Notch filters,
    /// as well as options for DC priming and custom settings.
    /// </summary>
    private FilterPackIIRSettings _erpFiltering;

    public FilterPackIIRSettings ERPFiltering
    {
        get => _erpFiltering;
        set
        {
            // Same rule as Filtering: a non-null value gets DCPriming turned on before it is
            // stored, and null falls back to the default builder.
            if (value != null)
            {
                _erpFiltering = value;
                _erpFiltering.DCPriming = true;
            }
            else
            {
                _erpFiltering = _filteringDefault;
            }

            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private bool _showWarningMessageForRequiredProgramsDefault => true;

    private bool _showWarningMessageForRequiredPrograms;

    public bool ShowWarningMessageForRequiredPrograms
    {
        get => _showWarningMessageForRequiredPrograms;
        set
        {
            _showWarningMessageForRequiredPrograms = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private ERPTaskScheme _erpTaskSchemeDefault => ERPTaskScheme.Oddball;
    private ERPTaskScheme _erpTaskScheme;

    public ERPTaskScheme ERPTaskScheme
    {
        get => _erpTaskScheme;
        set
        {
            _erpTaskScheme = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private bool _isTestSignal;

    public bool IsTestSignal
    {
        get => false;
        set
        {
            _isTestSignal = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private bool _isWarningStimEnabledDefault => true;

    private bool _isWarningStimEnabled;

    public bool IsWarningStimEnabled
    {
        get => _isWarningStimEnabled;
        set
        {
            _isWarningStimEnabled = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private bool _isRippleEffectEnabled;

    public bool IsRippleEffectEnabled
    {
        get => _isRippleEffectEnabled;
        set
        {
            _isRippleEffectEnabled = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private int _bucketCountForAudioAnalysisDefault => 8;
    private int _bucketCountForAudioAnalysis;

    public int BucketCountForAudioAnalysis
    {
        get => _bucketCountForAudioAnalysis;
        set
        {
            _bucketCountForAudioAnalysis = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private int _bucketCountForVisualAnalysisDefault => 8;
    private int _bucketCountForVisualAnalysis;

    public int BucketCountForVisualAnalysis
    {
        get => _bucketCountForVisualAnalysis;
        set
        {
            _bucketCountForVisualAnalysis = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private int _bucketCountForMixedAnalysisDefault => 8;
    private int _bucketCountForMixedAnalysis;

    public int BucketCountForMixedAnalysis
    {
        get => _bucketCountForMixedAnalysis;
        set
        {
            _bucketCountForMixedAnalysis = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// The three modality counts share the default of 800. ResetERPSettings restores them but
    /// leaves the bucket counts above untouched.
    /// </summary>
    private int _numberOfModalitiesForAudioDefault => 800;
    private int _numberOfModalitiesForAudio;

    public int NumberOfModalitiesForAudio
    {
        get => _numberOfModalitiesForAudio;
        set
        {
            _numberOfModalitiesForAudio = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private int _numberOfModalitiesForVisualDefault => 800;
    private int _numberOfModalitiesForVisual;

    public int NumberOfModalitiesForVisual
    {
        get => _numberOfModalitiesForVisual;
        set
        {
            _numberOfModalitiesForVisual = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private int _numberOfModalitiesForMixedDefault => 800;
    private int _numberOfModalitiesForMixed;

    public int NumberOfModalitiesForMixed
    {
        get => _numberOfModalitiesForMixed;
        set
        {
            _numberOfModalitiesForMixed = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// Whole-number percentages; no setter limits them to the range 0 to 100.
    /// </summary>
    private int _goPercentageForAudioTaskDefault => 25;
    private int _goPercentageForAudioTask;

    public int GoPercentageForAudioTask
    {
        get => _goPercentageForAudioTask;
        set
        {
            _goPercentageForAudioTask = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private int _goPercentageForVisualTaskDefault => 25;
    private int _goPercentageForVisualTask;

    public int GoPercentageForVisualTask
    {
        get => _goPercentageForVisualTask;
        set
        {
            _goPercentageForVisualTask = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private int _goPercentageForMixedTaskDefault => 25;
    private int _goPercentageForMixedTask;

    public int GoPercentageForMixedTask
    {
        get => _goPercentageForMixedTask;
        set
        {
            _goPercentageForMixedTask = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private int _percentageForVisualStimDefault => 25;
    private int _percentageForVisualStim;
    public int PercentageForVisualStim
    {
        get => _percentageForVisualStim;
        set
        {
            _percentageForVisualStim = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private int _stimDurationForVisualTaskDefault => 200;
    private int _stimDurationForVisualTask;

    public int StimDurationForVisualTask
    {
        get => _stimDurationForVisualTask;
        set
        {
            _stimDurationForVisualTask = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private int _stimDurationForMixedTaskDefault => 200;
    private int _stimDurationForMixedTask;

    public int StimDurationForMixedTask
    {
        get => _stimDurationForMixedTask;
        set
        {
            _stimDurationForMixedTask = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// Defaults to 15 in both the default file and the load fallback. No reset method restores it.
    /// </summary>
    private int _polyGraphScaleDefault => 15;
    private int _polyGraphScale;
    public int PolyGraphScale
    {
        get => _polyGraphScale;
        set
        {
            _polyGraphScale = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private Color _taskPageBackgroundColorDefault => Color.FromRgb(255, 255, 255);

    private Color _taskPageBackgroundColor;
    public Color TaskPageBackgroundColor
    {
        get => _taskPageBackgroundColor;
        set
        {
            _taskPageBackgroundColor = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// ShallExecuteLoreta defaults to true and ShallExecuteSIFT to false, and ResetERPSettings
    /// restores both to these values.
    /// </summary>
    private bool _shallExecuteLoretaDefault => true;
    private bool _shallExecuteLoreta;

    public bool ShallExecuteLoreta
    {
        get => _shallExecuteLoreta;
        set
        {
            _shallExecuteLoreta = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private bool _shallExecuteSIFT;

    public bool ShallExecuteSIFT
    {
        get => _shallExecuteSIFT;
        set
        {
            _shallExecuteSIFT = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// Divisor for NoMouseClickThreshold under the Oddball scheme, so a period of 0 makes that
    /// getter throw DivideByZeroException.
    /// </summary>
    private int _stimulusPeriodDefault => 1000;
    private int _stimulusPeriod;

    public int StimulusPeriod
    {
        get => _stimulusPeriod;
        set
        {
            _stimulusPeriod = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// A WPF Key that defaults to the space bar when the file holds none and after
    /// ResetERPSettings.
    /// </summary>
    private Key _taskPageClickShortcutDefault => Key.Space;
    private Key _taskPageClickShortcut;

    public Key TaskPageClickShortcut
    {
        get => _taskPageClickShortcut;
        set
        {
            _taskPageClickShortcut = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// Calculated this way for the Oddball task to collect 
    /// 60 seconds of stimulus to stimulus clean data for loreta. 
    /// </summary>
    public int NoMouseClickThreshold
    {
        get
        {
            if (ERPTaskScheme == ERPTaskScheme.Oddball)
            {
                // Integer division: the default period of 1000 gives 60, a period of 750 gives 80,
                // and 700 gives 85 because the remainder is dropped.
                return 60000 / StimulusPeriod;
            }
            // Every scheme other than Oddball uses a fixed threshold of 20.
            return 20;
        }
    }

    /// <summary>
    /// Kept as free text with no parsing here; _applySettings turns null or empty into
    /// string.Empty.
    /// </summary>
    private string _offlineDuration;
    public string OfflineDuration
    {
        get => _offlineDuration;
        set
        {
            _offlineDuration = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// Defaults to true both in a freshly built default file and when a loaded file lacks the
    /// value.
    /// </summary>
    private bool _backupEnabled;
    public bool BackupEnabled
    {
        get => _backupEnabled;
        set
        {
            _backupEnabled = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private string _backupFolderPath;
    /// <summary>
    /// A subfolder of Documents. Unlike the default video folder, _createDefaultFolders does not
    /// create it.
    /// </summary>
    private string _backupFolderPathDefault => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
        "NordenixBackups");
    public string BackupFolderPath
    {
        get => _backupFolderPath;
        set
        {
            _backupFolderPath = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// Null means no backup has been recorded. The value is copied from the file without a
    /// fallback.
    /// </summary>
    private DateTime? _lastBackupDate;
    public DateTime? LastBackupDate
    {
        get => _lastBackupDate;
        set
        {
            _lastBackupDate = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    #endregion

    #region **#** Feedback

    /// <summary>
    /// JSON text of a ChartStyleModel, written by SetFeedbackChartStyle and repaired by
    /// GetFeedbackChartStyle when schemas or margin keys are missing.
    /// </summary>
    private string _feedbackChartStyle;
    public string FeedbackChartStyle
    {
        get => _feedbackChartStyle;
        set
        {
            _feedbackChartStyle = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _feedbackAbsoluteRangeStdFactorDefault => 1.0;
    private double _feedbackAbsoluteRangeStdFactor;

    public double FeedbackAbsoluteRangeStdFactor
    {
        get => _feedbackAbsoluteRangeStdFactor;
        set
        {
            _feedbackAbsoluteRangeStdFactor = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _feedbackSmoothingDefault = 3; // in seconds
    private double _feedbackSmoothing;

    public double FeedbackSmoothing
    {
        get => _feedbackSmoothing;
        set
        {
            _feedbackSmoothing = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// Never assigned, so it holds the enum's zero value, which is also what a file without the
    /// setting loads as.
    /// </summary>
    private NormalizedRangeMode _feedbackNormalizedRangeModeDefault;
    private NormalizedRangeMode _feedbackNormalizedRangeMode;
    public NormalizedRangeMode FeedbackNormalizedRangeMode
    {
        get => _feedbackNormalizedRangeMode;
        set
        {
            _feedbackNormalizedRangeMode = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _feedbackNormalizedRangeManualMinDefault => 0;
    private double _feedbackNormalizedRangeManualMin;

    public double FeedbackNormalizedRangeManualMin
    {
        get => _feedbackNormalizedRangeManualMin;
        set
        {
            _feedbackNormalizedRangeManualMin = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _feedbackNormalizedRangeManualMaxDefault => 100;
    private double _feedbackNormalizedRangeManualMax;

    public double FeedbackNormalizedRangeManualMax
    {
        get => _feedbackNormalizedRangeManualMax;
        set
        {
            _feedbackNormalizedRangeManualMax = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    public int FeedbackMarginUpdateIntervalDefault => 15;
    private int _feedbackMarginUpdateInterval;

    public int FeedbackMarginUpdateInterval
    {
        get => _feedbackMarginUpdateInterval;
        set
        {
            _feedbackMarginUpdateInterval = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// The trim bounds default to 0 and 1 and are usually set together by
    /// SetFeedbackSessionSettings. No setter checks that the minimum stays below the maximum.
    /// </summary>
    private double _feedbackTrimRangeMinDefault = 0;
    private double _feedbackTrimRangeMin;
    public double FeedbackTrimRangeMin
    {
        get => _feedbackTrimRangeMin;
        set
        {
            _feedbackTrimRangeMin = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _feedbackTrimRangeMaxDefault = 1;
    private double _feedbackTrimRangeMax;
    public double FeedbackTrimRangeMax
    {
        get => _feedbackTrimRangeMax;
        set
        {
            _feedbackTrimRangeMax = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private int _feedbackSessionRecordingLengthDefault => 30;
    public int _feedbackSessionRecordingLength;

    public int FeedbackSessionRecordingLength
    {
        get => _feedbackSessionRecordingLength;
        set
        {
            _feedbackSessionRecordingLength = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    public void SetFeedbackSessionSettings(double normalizedRangeMax, double normalizedRangeMin, double marginUpdateInterval, double absoluteRangeValue, double smoothing, NormalizedRangeMode normalizedRangeMode, double feedbackTrimRangeMin, double feedbackTrimRangeMax)
    {
        // With the flag raised, the eight assignments below store without saving, and the single
        // _saveSettings at the end writes all of them together. The int cast truncates
        // marginUpdateInterval, so 15.9 becomes 15.
        _isLoadingSettings = true;
        FeedbackNormalizedRangeManualMax = normalizedRangeMax;
        FeedbackNormalizedRangeManualMin = normalizedRangeMin;
        FeedbackMarginUpdateInterval = (int)marginUpdateInterval;
        FeedbackAbsoluteRangeStdFactor = absoluteRangeValue;
        FeedbackSmoothing = smoothing;
        FeedbackNormalizedRangeMode = normalizedRangeMode;
        FeedbackTrimRangeMin = feedbackTrimRangeMin;
        FeedbackTrimRangeMax = feedbackTrimRangeMax;
        _isLoadingSettings = false;
        _saveSettings();
    }
    #endregion

    #region **#** Assessment 

    /// <summary>
    /// Not in the default file; it loads as 0 when missing, and AssessmentSoundDeviceId does the
    /// same.
    /// </summary>
    private int _assessmentMonitorIndex;

    public int AssessmentMonitorIndex
    {
        get => _assessmentMonitorIndex;
        set
        {
            _assessmentMonitorIndex = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private LengthUnit _assessmentMonitorSettingsLengthUnitDefault => LengthUnit.Millimeter;
    private LengthUnit _assessmentMonitorSettingsLengthUnit;

    public LengthUnit AssessmentMonitorSettingsLengthUnit
    {
        get => _assessmentMonitorSettingsLengthUnit;
        set
        {
            _assessmentMonitorSettingsLengthUnit = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _assessmentMonitorWidthDefault => 10;
    private double _assessmentMonitorWidth;

    public double AssessmentMonitorWidth
    {
        get => _assessmentMonitorWidth;
        set
        {
            _assessmentMonitorWidth = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _assessmentMonitorDistanceDefault => 10;
    private double _assessmentMonitorDistance;

    public double AssessmentMonitorDistance
    {
        get => _assessmentMonitorDistance;
        set
        {
            _assessmentMonitorDistance = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private int _assessmentSoundDeviceId;

    public int AssessmentSoundDeviceId
    {
        get => _assessmentSoundDeviceId;
        set
        {
            _assessmentSoundDeviceId = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    #endregion

    #region **#** Quantitative

    /// <summary>
    /// Represents the z-score range used in quantitative report.
    /// </summary>
    private double _zScoreRangeDefault => 3;
    private double _zScoreRange;

    /// <summary>
    /// Gets or sets the z-score range used in quantitative report.
    /// </summary>
    public double ZScoreRange
    {
        get => _zScoreRange;
        set
        {
            _zScoreRange = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private double _zScoreNormalRangeDefault => 1;
    private double _zScoreNormalRange;

    /// <summary>
    /// Gets or sets the normal range for z-score used in quantitative report.
    /// </summary>
    public double ZScoreNormalRange
    {
        get => _zScoreNormalRange;
        set
        {
            _zScoreNormalRange = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    /// <summary>
    /// An eight-digit ARGB hex string, unlike the six-digit marker colors. An empty value falls
    /// back to it on load.
    /// </summary>
    private string _zScoreNormalRangeColorDefault => "#FF90EE90";
    private string _zScoreNormalRangeColor;

    /// <summary>
    /// Gets or sets the color for the normal range of z-score used in quantitative report.
    /// </summary>
    public string ZScoreNormalRangeColor
    {
        get => _zScoreNormalRangeColor;
        set { _zScoreNormalRangeColor = value; if (!_isLoadingSettings) _saveSettings(); }
    }

    /// <summary>
    /// Sets the z-score ranges used in quantitative report.
    /// </summary>
    /// <param name="zScoreRange">z-score range.</param>
    /// <param name="zScoreNormalRange">Normal range for z-score.</param>
    public void SetZScoreRanges(double zScoreRange, double zScoreNormalRange)
    {
        // Assigns the two backing fields directly, bypassing their setters, and saves both values
        // in one write.
        _isLoadingSettings = true;
        _zScoreRange = zScoreRange;
        _zScoreNormalRange = zScoreNormalRange;
        _isLoadingSettings = false;
        _saveSettings();
    }

    /// <summary>
    /// Gated by CutOffDateHelper in _applySettings and ResetSuiteSettings. Direct assignment
    /// through this setter is not gated.
    /// </summary>
    private bool _useGenderAwareZScores;
    public bool UseGenderAwareZScores
    {
        get => _useGenderAwareZScores;
        set
        {
            _useGenderAwareZScores = value;
            if (!_isLoadingSettings) _saveSettings();
        }
    }

    #endregion

    #region **#** Media

    private ERPMediaFilePaths _erpMediaFilePaths;

    /// <summary>
    /// Returns a new instance filled by SetDefaultsIfEmptyOrNull, so each caller gets its own paths
    /// object.
    /// </summary>
    private ERPMediaFilePaths _getERPMediaFilePathsDefault()
    {
        var defaultValue = new ERPMediaFilePaths();
        defaultValue.SetDefaultsIfEmptyOrNull();
        return defaultValue;
    }

    public ERPMediaFilePaths ERPMediaFilePaths
    {
        get => _erpMediaFilePaths;
        set
        {
            _erpMediaFilePaths = value;
            if (!_isLoadingSettings)
                _saveSettings();
        }
    }

    private void _checkStimPaths()
    {
        // Runs at the end of _applySettings, after the loading flag has been lowered, so the
        // replacement below goes through the setter and saves at once. A list that is null or has
        // any count other than 24 is replaced wholesale. Otherwise CheckExistenceOfFilePaths deals
        // with missing files, and its true result triggers a save.
        if (ERPMediaFilePaths.MediaPaths == null || ERPMediaFilePaths.MediaPaths.Count != 24)
        {
            ERPMediaFilePaths = _getERPMediaFilePathsDefault();
        }
        else
        {
            if (ERPMediaFilePaths.CheckExistenceOfFilePaths())
            {
                // There was some file paths that were not present, so we are saving the settings. 
                _saveSettings();
            }
        }
    }

    public string GetPathForStim(bool isVisual, StimType stimType, int stimIndex)
    {
        // Forwards to the stored paths object. _applySettings guarantees that object is non-null
        // after any load or reset.
        return ERPMediaFilePaths.GetPathForStim(isVisual, stimType, stimIndex);
    }

    public void SetPathForStim(bool isVisual, StimType stimType, int stimIndex, string? filePath = null)
    {
        // The change happens inside the paths object, not through the ERPMediaFilePaths setter, so
        // an explicit save is needed to persist it. A null filePath is passed through as given.
        ERPMediaFilePaths.SetPathForStim(isVisual, stimType, stimIndex, filePath);
        _saveSettings();
    }

    public List<string> GetImagePaths(StimType stimType)
    {
        return ERPMediaFilePaths.GetImagePaths(stimType);
    }

    public List<string> GetSoundPaths(StimType stimType)
    {
        return ERPMediaFilePaths.GetSoundPaths(stimType);
    }

    public List<bool> GetEnabledStims(bool isVisual, StimType stimType)
    {
        return ERPMediaFilePaths.GetEnabledStims(isVisual, stimType);
    }

    public void SetEnableForStim(bool isVisual, StimType stimType, int stimIndex, bool isEnabled)
    {
        // Same pattern as SetPathForStim: the paths object is changed in place, then the file is
        // saved explicitly.
        ERPMediaFilePaths.SetEnableForStim(isVisual, stimType, stimIndex, isEnabled);
        _saveSettings();
    }
    #endregion 

    public T GetReportSettings<T>() where T : ReportSettingsBase, new()
    {
        // Returns a new T on each call, carrying the current logo path, whose existence is not
        // checked here.
        var reportSettings = new T { LogoImagePath = ReportLogoPath };

        // Use the cover page template only if it is enabled and available
        if (UseReportTemplate && File.Exists(ReportTemplatePath))
        {
            reportSettings.TemplateCoverPagePath = ReportTemplatePath;
        }
        else
        {
            reportSettings.TemplateCoverPagePath = null;
        }

        return reportSettings;
    }

    #endregion

    #region **#** Private Methods

    /// <summary>
    /// First copies the embedded logo into the Resources folder if it is absent, throwing
    /// FileNotFoundException when the resource is not in the assembly. The returned object sets
    /// only the listed properties; the rest keep the initial values of CommonSettings and get their
    /// fallbacks when _applySettings runs.
    /// </summary>
    private CommonSettings _initializeDefaultSettings()
    {
        // Define the full path for the logo image
        string defaultLogoPath = Path.Combine(_resourcesFolderPath, "NordeNixBrainColored.jpg");

        // Check if the logo already exists to avoid overwriting
        if (!File.Exists(defaultLogoPath))
        {
            _copyDefaultLogo(defaultLogoPath);
        }

        return new CommonSettings
        {
            // Report
            ReportLogoPath = defaultLogoPath,
            ReportTitle = _reportTitleDefault,

            // File
            WorkspacePath = _workspacePathDefault,
            PatientFolderName = _patientFolderNameDefault,
            DBFileName = _dbFileNameDefault,

            // EEG Acquisition
            EEGStartupScreenLength = _eegStartupScreenLengthDefault,
            EEGTempDivision = _eegTempDivisionDefault,
            FillStackedSpectrums = _fillStackedSpectrumsDefault,
            CombinedSpectrumTraceThickness = _combinedSpectrumTraceThicknessDefault,
            // Data Processing
            RecentFiles = new List<string>(),
            Filtering = _filteringDefault,
            MontageType = _montageTypeDefault,

            // Review
            ACCDBFileName = _accdbFileNameDefault,
            HeartRateCenter = _heartRateCenterDefault,
            HeartRateDivision = _heartRateDivisionDefault,
            EEGMaxDivision = _eegMaxDivisionDefault,
            EEGMinDivision = _eegMinDivisionDefault,
            EEGDivision = _eegDivisionDefault,
            Center = _centerDefault,
            MinCenter = _minCenterDefault,
            MaxCenter = _maxCenterDefault,
            EEGTraceThickness = _eegTraceThicknessDefault,
            HeartRateTraceThickness = _heartRateTraceThicknessDefault,
            HRChannelScale = _hrChannelScaleDefault,
            HRBChannelScale = _hrbChannelScaleDefault,
            IsIncludeZScoreReport = _isIncludeZScoreReportDefault,
            EEGPlotScrollTypeOptions = _eegScrollTypeOptionsDefault,
            CleanMarkerColor = _cleanMarkerColorDefault,
            ArtifactMarkerColor = _artifactMarkerColorDefault,
            BetaContentMarkerColor = _betaContentMarkerColorDefault,
            BetaSpindleMarkerColor = _betaSpindleMarkerColorDefault,
            SlowTransientsMarkerColor = _slowTransientsMarkerColorDefault,
            MuRhythmMarkerColor = _muRhythmMarkerColorDefault,
            KindlingRhythmMarkerColor = _kindlingRhythmMarkerColorDefault,
            SpikeMarkerColor = _spikeMarkerColorDefault,
            SharpMarkerColor = _sharpMarkerColorDefault,
            SpikeAndWaveMarkerColor = _spikeAndWaveMarkerColorDefault,
            PolyspikeMarkerColor = _polyspikeMarkerColorDefault,
            ComplexMarkerColor = _complexMarkerColorDefault,
            SleepSpindlesMarkerColor = _sleepSpindlesMarkerColorDefault,
            KComplexMarkerColor = _kComplexMarkerColorDefault,

            // ERP
            ShowWarningMessageForRequiredPrograms = _showWarningMessageForRequiredProgramsDefault,
            UseGenderAwareZScores = true,

            ERPTaskScheme = _erpTaskSchemeDefault,
            IsWarningStimEnabled = _isWarningStimEnabledDefault,
            BucketCountForAudioAnalysis = _bucketCountForAudioAnalysisDefault,
            BucketCountForVisualAnalysis = _bucketCountForVisualAnalysisDefault,
            BucketCountForMixedAnalysis = _bucketCountForMixedAnalysisDefault,

            NumberOfModalitiesForAudio = _numberOfModalitiesForAudioDefault,
            NumberOfModalitiesForVisual = _numberOfModalitiesForVisualDefault,
            NumberOfModalitiesForMixed = _numberOfModalitiesForMixedDefault,

            GoPercentageForAudioTask = _goPercentageForAudioTaskDefault,
            GoPercentageForVisualTask = _goPercentageForVisualTaskDefault,
            GoPercentageForMixedTask = _goPercentageForMixedTaskDefault,

            PercentageForVisualStim = _percentageForVisualStimDefault,

            StimDurationForVisualTask = _stimDurationForVisualTaskDefault,
            StimDurationForMixedTask = _stimDurationForMixedTaskDefault,
            PolyGraphScale = _polyGraphScaleDefault,

            TaskPageBackgroundColor = _taskPageBackgroundColorDefault,
            ShallExecuteLoreta = _shallExecuteLoretaDefault,

            ERPFiltering = _filteringDefault,
            StimulusPeriod = _stimulusPeriodDefault,
            TaskPageClickShortcut = _taskPageClickShortcutDefault,
            RequirePatientAndRecordingInformation = _requirePatientAndRecordingInformationDefault,
            ToolbarContextMenuConfig = _toolbarContextMenuConfigDefault,
            ERPMediaFilePaths = _getERPMediaFilePathsDefault(),
            SaveVideoPath = _saveVideoPathDefault,
            SaveAudio = false,

            // Backup
            BackupEnabled = true,
            BackupFolderPath = _backupFolderPathDefault,

            LastSelectedEEGDeviceSelectionType = _lastSelectedEEGDeviceSelectionTypeDefault,

            //** Feedback

            FeedbackAbsoluteRangeStdFactor = _feedbackAbsoluteRangeStdFactorDefault,
            FeedbackMarginUpdateInterval = FeedbackMarginUpdateIntervalDefault,
            FeedbackSessionRecordingLength = _feedbackSessionRecordingLengthDefault,
            FeedbackSmoothing = _feedbackSmoothingDefault,
            FeedbackNormalizedRangeManualMax = _feedbackNormalizedRangeManualMaxDefault,
            FeedbackNormalizedRangeManualMin = _feedbackNormalizedRangeManualMinDefault,
            FeedbackNormalizedRangeMode = _feedbackNormalizedRangeModeDefault,

            //** Assessment 
            AssessmentMonitorSettingsLengthUnit = _assessmentMonitorSettingsLengthUnitDefault,
            AssessmentMonitorWidth = _assessmentMonitorWidthDefault,
            AssessmentMonitorDistance = _assessmentMonitorDistanceDefault,                        
        };
    }

    /// <summary>
    /// Must run before any load or save, because the settings file, the logo copy and the default
    /// video folder all need their directories. Directory.CreateDirectory also creates missing
    /// parent folders, so the whole chain appears on first run.
    /// </summary>
    private void _createDefaultFolders()
    {
        // To be sure that the commonSettings folder exists. 
        var parentFolderPath= Path.GetDirectoryName(_commonSettingsFilePath);
        if (!Directory.Exists(parentFolderPath))
        {
            Directory.CreateDirectory(parentFolderPath);
        }

        if (!Directory.Exists(_resourcesFolderPath))
        {
            Directory.CreateDirectory(_resourcesFolderPath);
        }

        // The default video folder is created even when the user has chosen a different
        // SaveVideoPath.
        if (!Directory.Exists(_saveVideoPathDefault))
        {
            Directory.CreateDirectory(_saveVideoPathDefault);
        }
    }

    /// <summary>
    /// FileMode.Create overwrites an existing file at destinationPath. Each caller checks
    /// File.Exists first, so an existing logo is kept.
    /// </summary>
    private void _copyDefaultLogo(string destinationPath)
    {
        // Retrieve the embedded resource stream
        using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Nordenix.Common.WPF.Resources.NordeNixBrainColored.jpg"))
        {
            if (stream != null)
            {
                using (FileStream fileStream = new FileStream(destinationPath, FileMode.Create))
                {
                    stream.CopyTo(fileStream);
                }
            }
            else
            {
                throw new FileNotFoundException("Resource 'Nordenix.Common.WPF.Resources.NordeNixBrainColored.jpg' not found.");
            }
        }
    }

    private DataResult<CommonSettings> _loadSettingsFromFile(bool resetOnFail)
    {
        // Starts out successful; only the outer catch clears IsSuccessful.
        var result = new DataResult<CommonSettings>() { IsSuccessful = true, };

        try
        {
            CommonSettings? settings = null;
            // Reads with the same mutex name that _saveSettings passes, so reads and writes of
            // this file go through one named lock.
            SynchronizationHelper.AccessSharedResource(
                accessAction: () =>
                {
                    settings = _loadSettingsShared();
                },
                exceptionAction: ExceptionAction
                , mutexName: "CommonSettingsMutex");

            // settings stays null when the access action did not finish. The bare exception sends
            // control to the outer catch, which either retries or marks the result as failed.
            if (settings == null)
            {
                throw new Exception();
            }

            result.Data = settings;

            // Verify the existence of the report logo path in settings
            if (string.IsNullOrEmpty(settings.ReportLogoPath))
            {
                return result;
            }

            try
            {
                // Attempt to open the file to check existence
                using (var fs = File.Open(settings.ReportLogoPath, FileMode.Open, FileAccess.Read))
                {
                }
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException
            or DirectoryNotFoundException
            or FileNotFoundException)
            {
                // Only missing or inaccessible files are treated as a broken logo path. Other IO
                // errors, such as a sharing violation, go to the outer catch and fail the load.
                string defaultLogoPath = Path.Combine(_resourcesFolderPath, "NordeNixBrainColored.jpg");
                if (!File.Exists(defaultLogoPath))
                {
                    _copyDefaultLogo(defaultLogoPath);
                }

                // If the file is missing, change the value to the default
                settings.ReportLogoPath = defaultLogoPath;
            }
        }
        catch (Exception e)
        {
            // result.Data may already hold the loaded settings when a later step failed.
            // OnChanged, the caller that passes false, checks IsSuccessful before using Data.
            result.IsSuccessful = false;

            // Retry loading, falling back to the default settings if it fails again
            if (resetOnFail)
            {
                try
                {
                    // Waits 100 ms and reads once more, directly and without the logo check. If
                    // that read also throws, default settings are returned and IsSuccessful stays
                    // false, so the constructor still gets usable data.
                    Thread.Sleep(100);
                    result.Data = _loadSettingsShared();
                    result.IsSuccessful = true;
                }
                catch (Exception ex)
                {
                    result.Data = _initializeDefaultSettings();
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Throws when the file is missing or its XML does not match CommonSettings; the callers rely
    /// on those exceptions to detect a failed read.
    /// </summary>
    private static CommonSettings _loadSettingsShared()
    {
        var serializer = new XmlSerializer(typeof(CommonSettings));

        using (FileStream fs = File.OpenRead(_commonSettingsFilePath))
        {
            var settings = (CommonSettings)serializer.Deserialize(fs);
            return settings;
        }
    }

    /// <summary>
    /// async void, so the logging task is started and not awaited by the helper that calls it, and
    /// this method returns before logging finishes.
    /// </summary>
    private async void ExceptionAction(Exception ex, string s)
    {
        await NordenixLogHelper.LogForDiagnosticsAsync(ex, s);
    }

    private void _applySettings(CommonSettings settings)
    {
        // With the flag raised, every setter below stores without saving. The setters still apply
        // their own rules: the startup length range check, device type coercion, forced DCPriming,
        // EEGDivision copying into EEGTempDivision, and pushing the clean marker color into
        // MarkerDefaults.
        _isLoadingSettings = true;

        DoNotShowSplashScreen = settings.DoNotShowSplashScreen ?? false;
        DoNotShowLicenseExpiredMessage = settings.DoNotShowLicenseExpiredMessage ?? false;

        UseReportTemplate = settings.UseReportTemplate ?? false;
        UseFontsFromTemplate = settings.UseFontsFromTemplate ?? false;
        ReportTemplatePath = settings.ReportTemplatePath;
        // An empty path maps to the Resources logo without copying it. The file itself is created
        // only by _loadSettingsFromFile and _initializeDefaultSettings.
        ReportLogoPath = string.IsNullOrEmpty(settings.ReportLogoPath) ? Path.Combine(_resourcesFolderPath, "NordeNixBrainColored.jpg") : settings.ReportLogoPath;
        ReportTitle = string.IsNullOrEmpty(settings.ReportTitle) ? _reportTitleDefault : settings.ReportTitle;
        SubLoretaOptions = settings.SubLoretaOptions ?? new SubLoretaOptions();
        IsIncludeHR = settings.IsIncludeHR ?? false;

        EEGStartupScreenLength = settings.EEGStartupScreenLength ?? _eegStartupScreenLengthDefault;
        EEGTempDivision = settings.EEGTempDivision ?? _eegTempDivisionDefault;
        FillStackedSpectrums = settings.FillStackedSpectrums ?? _fillStackedSpectrumsDefault;
        CombinedSpectrumTraceThickness = settings.CombinedSpectrumTraceThickness ?? _combinedSpectrumTraceThicknessDefault;

        IsIncludeZScoreReport = settings.IsIncludeZScoreReport ?? _isIncludeZScoreReportDefault;
        IsIncludeTabularReport = settings.IsIncludeTabularReport ?? false;

        // File
        WorkspacePath = settings.WorkspacePath ?? _workspacePathDefault;
        PatientFolderName = settings.PatientFolderName ?? _patientFolderNameDefault;
        DBFileName = settings.DBFileName ?? _dbFileNameDefault;
        IsEnableAutoDetectionOfHardware = settings.IsEnableAutoDetectionOfHardware ?? false;
        ChartStyle = settings.ChartStyle;
        RecentFiles = settings.RecentFiles ?? new();
        Filtering = settings.Filtering ?? _filteringDefault;
        MontageType = settings.MontageType ?? _montageTypeDefault;

        ACCDBFileName = settings.ACCDBFileName ?? _accdbFileNameDefault;
        HeartRateCenter = settings.HeartRateCenter ?? _heartRateCenterDefault;
        HeartRateDivision = settings.HeartRateDivision ?? _heartRateDivisionDefault;
        EEGMaxDivision = settings.EEGMaxDivision ?? _eegMaxDivisionDefault;
        EEGMinDivision = settings.EEGMinDivision ?? _eegMinDivisionDefault;
        // Runs after EEGTempDivision above, so the temp division loaded from the file is replaced
        // by this value.
        EEGDivision = settings.EEGDivision ?? _eegDivisionDefault;

        PatientAskSaving = settings.PatientAskSaving ?? false;

        Center = settings.Center ?? _centerDefault;
        MinCenter = settings.MinCenter ?? _minCenterDefault;
        MaxCenter = settings.MaxCenter ?? _maxCenterDefault;

        EEGTraceThickness = settings.EEGTraceThickness ?? _eegTraceThicknessDefault;
        HeartRateTraceThickness = settings.HeartRateTraceThickness ?? _heartRateTraceThicknessDefault;
        RequirePatientAndRecordingInformation = settings.RequirePatientAndRecordingInformation ?? _requirePatientAndRecordingInformationDefault;
        HRChannelScale = settings.HRChannelScale ?? _hrChannelScaleDefault;
        HRBChannelScale = settings.HRBChannelScale ?? _hrbChannelScaleDefault;
        EEGPlotScrollTypeOptions = settings.EEGPlotScrollTypeOptions ?? _eegScrollTypeOptionsDefault;
        ToolbarContextMenuConfig = settings.ToolbarContextMenuConfig ?? _toolbarContextMenuConfigDefault;
        // For the colors, an empty string counts as missing. For the numeric and boolean settings,
        // only null falls back to the default.
        CleanMarkerColor = string.IsNullOrEmpty(settings.CleanMarkerColor) ? _cleanMarkerColorDefault : settings.CleanMarkerColor;
        ArtifactMarkerColor = string.IsNullOrEmpty(settings.ArtifactMarkerColor) ? _artifactMarkerColorDefault : settings.ArtifactMarkerColor;
        BetaContentMarkerColor = string.IsNullOrEmpty(settings.BetaContentMarkerColor) ? _betaContentMarkerColorDefault : settings.BetaContentMarkerColor;
        BetaSpindleMarkerColor = string.IsNullOrEmpty(settings.BetaSpindleMarkerColor) ? _betaSpindleMarkerColorDefault : settings.BetaSpindleMarkerColor;
        SlowTransientsMarkerColor = string.IsNullOrEmpty(settings.SlowTransientsMarkerColor) ? _slowTransientsMarkerColorDefault : settings.SlowTransientsMarkerColor;
        MuRhythmMarkerColor = string.IsNullOrEmpty(settings.MuRhythmMarkerColor) ? _muRhythmMarkerColorDefault : settings.MuRhythmMarkerColor;
        KindlingRhythmMarkerColor = string.IsNullOrEmpty(settings.KindlingRhythmMarkerColor) ? _kindlingRhythmMarkerColorDefault : settings.KindlingRhythmMarkerColor;
        SpikeMarkerColor = string.IsNullOrEmpty(settings.SpikeMarkerColor) ? _spikeMarkerColorDefault : settings.SpikeMarkerColor;
        SharpMarkerColor = string.IsNullOrEmpty(settings.SharpMarkerColor) ? _sharpMarkerColorDefault : settings.SharpMarkerColor;
        SpikeAndWaveMarkerColor = string.IsNullOrEmpty(settings.SpikeAndWaveMarkerColor) ? _spikeAndWaveMarkerColorDefault : settings.SpikeAndWaveMarkerColor;
        PolyspikeMarkerColor = string.IsNullOrEmpty(settings.PolyspikeMarkerColor) ? _polyspikeMarkerColorDefault : settings.PolyspikeMarkerColor;
        ComplexMarkerColor = string.IsNullOrEmpty(settings.ComplexMarkerColor) ? _complexMarkerColorDefault : settings.ComplexMarkerColor;
        SleepSpindlesMarkerColor = string.IsNullOrEmpty(settings.SleepSpindlesMarkerColor) ? _sleepSpindlesMarkerColorDefault : settings.SleepSpindlesMarkerColor;
        KComplexMarkerColor = string.IsNullOrEmpty(settings.KComplexMarkerColor) ? _kComplexMarkerColorDefault : settings.KComplexMarkerColor;

        // ERP
        ShowWarningMessageForRequiredPrograms = settings.ShowWarningMessageForRequiredPrograms ?? _showWarningMessageForRequiredProgramsDefault;
        ERPTaskScheme = settings.ERPTaskScheme ?? _erpTaskSchemeDefault;
        IsTestSignal = settings.IsTestSignal ?? false;
        IsWarningStimEnabled = settings.IsWarningStimEnabled ?? _isWarningStimEnabledDefault;
        IsRippleEffectEnabled = settings.IsRippleEffectEnabled ?? false;

        BucketCountForAudioAnalysis = settings.BucketCountForAudioAnalysis ?? _bucketCountForAudioAnalysisDefault;
        BucketCountForVisualAnalysis = settings.BucketCountForVisualAnalysis ?? _bucketCountForVisualAnalysisDefault;
        BucketCountForMixedAnalysis = settings.BucketCountForMixedAnalysis ?? _bucketCountForMixedAnalysisDefault;

        NumberOfModalitiesForAudio = settings.NumberOfModalitiesForAudio ?? _numberOfModalitiesForAudioDefault;
        NumberOfModalitiesForVisual = settings.NumberOfModalitiesForVisual ?? _numberOfModalitiesForVisualDefault;
        NumberOfModalitiesForMixed = settings.NumberOfModalitiesForMixed ?? _numberOfModalitiesForMixedDefault;

        GoPercentageForAudioTask = settings.GoPercentageForAudioTask ?? _goPercentageForAudioTaskDefault;
        GoPercentageForVisualTask = settings.GoPercentageForVisualTask ?? _goPercentageForVisualTaskDefault;
        GoPercentageForMixedTask = settings.GoPercentageForMixedTask ?? _goPercentageForMixedTaskDefault;

        PercentageForVisualStim = settings.PercentageForVisualStim ?? _percentageForVisualStimDefault;

        StimDurationForVisualTask = settings.StimDurationForVisualTask ?? _stimDurationForVisualTaskDefault;
        StimDurationForMixedTask = settings.StimDurationForMixedTask ?? _stimDurationForMixedTaskDefault;
        PolyGraphScale = settings.PolyGraphScale ?? _polyGraphScaleDefault;

        TaskPageBackgroundColor = settings.TaskPageBackgroundColor ?? _taskPageBackgroundColorDefault;
        ShallExecuteLoreta = settings.ShallExecuteLoreta ?? _shallExecuteLoretaDefault;
        ShallExecuteSIFT = settings.ShallExecuteSIFT ?? false;

        ERPFiltering = settings.ERPFiltering ?? _filteringDefault;
        StimulusPeriod = settings.StimulusPeriod ?? _stimulusPeriodDefault;
        TaskPageClickShortcut = settings.TaskPageClickShortcut ?? _taskPageClickShortcutDefault;
        AIReportMinCleanDataSec = settings.AIReportMinCleanDataSec ?? _aiReportMinCleanDataSecDefault;

        // Quantitative
        ZScoreRange = settings.ZScoreRange ?? _zScoreRangeDefault;
        ZScoreNormalRange = settings.ZScoreNormalRange ?? _zScoreNormalRangeDefault;
        ZScoreNormalRangeColor = string.IsNullOrEmpty(settings.ZScoreNormalRangeColor) ? _zScoreNormalRangeColorDefault : settings.ZScoreNormalRangeColor;
        //Should only take there settings if the new date have been passed otherwise the old behavior will be enforced
        UseGenderAwareZScores = CutOffDateHelper.CheckGenderAwareZScoresCutOffDate() ? (settings.UseGenderAwareZScores ?? true) : false;
        ERPMediaFilePaths = settings.ERPMediaFilePaths ?? _getERPMediaFilePathsDefault();

        OfflineDuration = string.IsNullOrEmpty(settings.OfflineDuration) ? string.Empty : settings.OfflineDuration;

        // Backup
        BackupEnabled = settings.BackupEnabled ?? true;
        BackupFolderPath = string.IsNullOrEmpty(settings.BackupFolderPath) ? _backupFolderPathDefault : settings.BackupFolderPath;
        LastBackupDate = settings.LastBackupDate;


        SaveVideoPath = string.IsNullOrEmpty(settings.SaveVideoPath) ?
            _saveVideoPathDefault : settings.SaveVideoPath;

        LastSelectedEEGDeviceSelectionType = settings.LastSelectedEEGDeviceSelectionType ?? _lastSelectedEEGDeviceSelectionTypeDefault;
        // A missing value means true here, while _initializeDefaultSettings writes false, so only
        // files that lack the element load as true.
        SaveAudio = settings.SaveAudio ?? true;
        LastSelectedCamera = settings.LastSelectedCamera;
        LastSelectedMic = settings.LastSelectedMic;
        // A missing value loads as true; the default file does not set it, so a first run also
        // ends with true.
        UseSyncCable = settings.UseSyncCable ?? true;

        //** Feedback

        FeedbackChartStyle = settings.FeedbackChartStyle;
        FeedbackAbsoluteRangeStdFactor = settings.FeedbackAbsoluteRangeStdFactor ?? _feedbackAbsoluteRangeStdFactorDefault;
        FeedbackMarginUpdateInterval = settings.FeedbackMarginUpdateInterval ?? FeedbackMarginUpdateIntervalDefault;
        FeedbackSessionRecordingLength = settings.FeedbackSessionRecordingLength ?? _feedbackSessionRecordingLengthDefault;
        FeedbackSmoothing = settings.FeedbackSmoothing ?? _feedbackSmoothingDefault;
        FeedbackNormalizedRangeMode = settings.FeedbackNormalizedRangeMode ?? _feedbackNormalizedRangeModeDefault;
        FeedbackNormalizedRangeManualMax = settings.FeedbackNormalizedRangeManualMax ?? _feedbackNormalizedRangeManualMaxDefault;
        FeedbackNormalizedRangeManualMin = settings.FeedbackNormalizedRangeManualMin ?? _feedbackNormalizedRangeManualMinDefault;
        FeedbackTrimRangeMax = settings.FeedbackTrimRangeMax ?? _feedbackTrimRangeMaxDefault;
        FeedbackTrimRangeMin = settings.FeedbackTrimRangeMin ?? _feedbackTrimRangeMinDefault;

        //** Assessment 
        AssessmentMonitorIndex = settings.AssessmentMonitorIndex ?? 0;
        AssessmentMonitorSettingsLengthUnit = settings.AssessmentMonitorSettingsLengthUnit ?? _assessmentMonitorSettingsLengthUnitDefault;
        AssessmentMonitorWidth = settings.AssessmentMonitorWidth ?? _assessmentMonitorWidthDefault;
        AssessmentMonitorDistance = settings.AssessmentMonitorDistance ?? _assessmentMonitorDistanceDefault;

        AssessmentSoundDeviceId = settings.AssessmentSoundDeviceId ?? 0;


        // Lowered before _checkStimPaths so that a replacement of the media paths there is saved
        // at once.
        _isLoadingSettings = false;

        _checkStimPaths();
    }

    /// <summary>
    /// Takes a snapshot of every persisted property into a new CommonSettings and writes it. Each
    /// write also fires this instance's own watcher, so the file is reloaded and
    /// CommonSettingsChangedEvent is raised after the instance's own changes too.
    /// </summary>
    private void _saveSettings()
    {
        // Create a settings object with current settings
        var settings = new CommonSettings
        {
            DoNotShowSplashScreen = DoNotShowSplashScreen,
            DoNotShowLicenseExpiredMessage = DoNotShowLicenseExpiredMessage,
            UseReportTemplate = UseReportTemplate,
            UseFontsFromTemplate = UseFontsFromTemplate,
            ReportTemplatePath = ReportTemplatePath,
            ReportLogoPath = ReportLogoPath,
            ReportTitle = ReportTitle,
            SubLoretaOptions = SubLoretaOptions,
            IsIncludeHR = IsIncludeHR,

            EEGStartupScreenLength = EEGStartupScreenLength,
            EEGTempDivision = EEGTempDivision,
            FillStackedSpectrums = FillStackedSpectrums,
            CombinedSpectrumTraceThickness = CombinedSpectrumTraceThickness,

            IsIncludeZScoreReport = IsIncludeZScoreReport,
            IsIncludeTabularReport = IsIncludeTabularReport,

            // File
            WorkspacePath = WorkspacePath,
            PatientFolderName = PatientFolderName,
            DBFileName = DBFileName,
            IsEnableAutoDetectionOfHardware = IsEnableAutoDetectionOfHardware,
            ChartStyle = ChartStyle,
            RecentFiles = RecentFiles,
            Filtering = Filtering,
            MontageType = MontageType,

            // Review
            ACCDBFileName = ACCDBFileName,
            HeartRateCenter = HeartRateCenter,
            HeartRateDivision = HeartRateDivision,
            EEGMaxDivision = EEGMaxDivision,
            EEGMinDivision = EEGMinDivision,
            EEGDivision = EEGDivision,
            PatientAskSaving = PatientAskSaving,
            Center = Center,
            MinCenter = MinCenter,
            MaxCenter = MaxCenter,
            EEGTraceThickness = EEGTraceThickness,
            HeartRateTraceThickness = HeartRateTraceThickness,
            RequirePatientAndRecordingInformation = RequirePatientAndRecordingInformation,
            HRChannelScale = HRChannelScale,
            HRBChannelScale = HRBChannelScale,
            EEGPlotScrollTypeOptions = EEGPlotScrollTypeOptions,
            ToolbarContextMenuConfig = ToolbarContextMenuConfig,
            CleanMarkerColor = CleanMarkerColor,
            ArtifactMarkerColor = ArtifactMarkerColor,
            BetaContentMarkerColor = BetaContentMarkerColor,
            BetaSpindleMarkerColor = BetaSpindleMarkerColor,
            SlowTransientsMarkerColor = SlowTransientsMarkerColor,
            MuRhythmMarkerColor = MuRhythmMarkerColor,
            KindlingRhythmMarkerColor = KindlingRhythmMarkerColor,
            SpikeMarkerColor = SpikeMarkerColor,
            SharpMarkerColor = SharpMarkerColor,
            SpikeAndWaveMarkerColor = SpikeAndWaveMarkerColor,
            PolyspikeMarkerColor = PolyspikeMarkerColor,
            ComplexMarkerColor = ComplexMarkerColor,
            SleepSpindlesMarkerColor = SleepSpindlesMarkerColor,
            KComplexMarkerColor = KComplexMarkerColor,

            // ERP
            ShowWarningMessageForRequiredPrograms = ShowWarningMessageForRequiredPrograms,
            ERPTaskScheme = ERPTaskScheme,
            IsTestSignal = IsTestSignal,
            IsWarningStimEnabled = IsWarningStimEnabled,
            IsRippleEffectEnabled = IsRippleEffectEnabled,
            BucketCountForAudioAnalysis = BucketCountForAudioAnalysis,
            BucketCountForVisualAnalysis = BucketCountForVisualAnalysis,
            BucketCountForMixedAnalysis = BucketCountForMixedAnalysis,

            NumberOfModalitiesForAudio = NumberOfModalitiesForAudio,
            NumberOfModalitiesForVisual = NumberOfModalitiesForVisual,
            NumberOfModalitiesForMixed = NumberOfModalitiesForMixed,

            GoPercentageForAudioTask = GoPercentageForAudioTask,
            GoPercentageForVisualTask = GoPercentageForVisualTask,
            GoPercentageForMixedTask = GoPercentageForMixedTask,

            PercentageForVisualStim = PercentageForVisualStim,

            StimDurationForVisualTask = StimDurationForVisualTask,
            StimDurationForMixedTask = StimDurationForMixedTask,
            PolyGraphScale = PolyGraphScale,
            TaskPageBackgroundColor = TaskPageBackgroundColor,
            ShallExecuteLoreta = ShallExecuteLoreta,
            ShallExecuteSIFT = ShallExecuteSIFT,
            ERPFiltering = ERPFiltering,
            StimulusPeriod = StimulusPeriod,
            TaskPageClickShortcut = TaskPageClickShortcut,
            AIReportMinCleanDataSec = AIReportMinCleanDataSec,

            // Quantitative
            ZScoreRange = ZScoreRange,
            ZScoreNormalRange = ZScoreNormalRange,
            ZScoreNormalRangeColor = ZScoreNormalRangeColor,
            UseGenderAwareZScores = UseGenderAwareZScores,

            OfflineDuration = OfflineDuration,

            // Backup
            BackupEnabled = BackupEnabled,
            BackupFolderPath = BackupFolderPath,
            LastBackupDate = LastBackupDate,

            ERPMediaFilePaths = ERPMediaFilePaths,
            SaveAudio = SaveAudio,

            LastSelectedEEGDeviceSelectionType = LastSelectedEEGDeviceSelectionType,
            SaveVideoPath = SaveVideoPath,
            LastSelectedCamera = LastSelectedCamera,
            LastSelectedMic = LastSelectedMic,
            UseSyncCable = UseSyncCable,

            //** Feedback
            FeedbackChartStyle = FeedbackChartStyle,
            FeedbackAbsoluteRangeStdFactor = FeedbackAbsoluteRangeStdFactor,
            FeedbackMarginUpdateInterval = FeedbackMarginUpdateInterval,
            FeedbackSessionRecordingLength = FeedbackSessionRecordingLength,
            FeedbackNormalizedRangeManualMax = FeedbackNormalizedRangeManualMax,
            FeedbackNormalizedRangeManualMin = FeedbackNormalizedRangeManualMin,
            FeedbackNormalizedRangeMode = FeedbackNormalizedRangeMode,
            FeedbackSmoothing = FeedbackSmoothing,
            FeedbackTrimRangeMax = FeedbackTrimRangeMax,
            FeedbackTrimRangeMin = FeedbackTrimRangeMin,


            //** Assessment 

            AssessmentMonitorIndex = AssessmentMonitorIndex,
            AssessmentMonitorSettingsLengthUnit = AssessmentMonitorSettingsLengthUnit,
            AssessmentMonitorWidth = AssessmentMonitorWidth,
            AssessmentMonitorDistance = AssessmentMonitorDistance,

            AssessmentSoundDeviceId = AssessmentSoundDeviceId,
        };

        // Goes through the locking overload, so a single property change and a batch both end in
        // one synchronized write.
        _saveSettings(settings);
    }

    private void _saveSettingsShared(CommonSettings settings)
    {
        // File.Create truncates an existing file before serializing, so until Serialize finishes
        // the file is empty or only partly written.
        var serializer = new XmlSerializer(typeof(CommonSettings));

        var fs = File.Create(_commonSettingsFilePath);
        try
        {
            serializer.Serialize(fs, settings);
        }
        finally
        {
            fs.Close();
            fs.Dispose();
        }
    }

    private void _saveSettings(CommonSettings settings)
    {
        // Every write ends here. It shares the CommonSettingsMutex name with the read path, and
        // ExceptionAction is supplied as the helper's exception callback.
        SynchronizationHelper.AccessSharedResource(
            accessAction: () =>
            {
                _saveSettingsShared(settings);
            },
            exceptionAction: ExceptionAction
            , mutexName: "CommonSettingsMutex");
    }

    #endregion

    #region **#** File Watcher

    private void _createFileWatcher()
    {
        // Watches only last-write changes to the settings file in the common folder; renames,
        // deletions and creations are not observed.
        _watcher = new FileSystemWatcher();
        _watcher.Path = _nordenixCommonFolderPath;
        _watcher.NotifyFilter = NotifyFilters.LastWrite;
        _watcher.Filter = _commonSettingsFileName;

        _watcher.Changed += OnChanged;
        _watcher.EnableRaisingEvents = true;
    }

    private void OnChanged(object source, FileSystemEventArgs e)
    {
        // The 100 ms pause gives the writer time to finish before the file is read. Changed can
        // arrive more than once for one save, and each arrival causes a full reload.
        Thread.Sleep(100);

        var settings = _loadSettingsFromFile(false);
        // A failed read is ignored and the in-memory values stay as they are. resetOnFail is
        // false, so a bad file never replaces them with defaults here.
        if (!settings.IsSuccessful)
        {
            return;
        }

        // Applying goes through the setters with the loading flag raised, so the reload itself
        // writes nothing, except where _checkStimPaths saves.
        _applySettings(settings.Data!);

        CommonSettingsChangedEvent?.Invoke(this, null);
    }

    #endregion

    #region **#** Methods

    public CommonSettingsService(IMessageBoxService messageBoxService)
    {
        _messageBoxService = messageBoxService;
        // Folders come first because both the logo copy in _initializeDefaultSettings and the save
        // below need them.
        _createDefaultFolders();

        // A missing file means first run, and defaults are built in memory. Otherwise resetOnFail
        // is true, so even a failed read yields retry or default data rather than null.
        var settings = File.Exists(_commonSettingsFilePath) ? _loadSettingsFromFile(true).Data : _initializeDefaultSettings();

        _applySettings(settings);

        // Writes the loaded or default object back to disk, creating the file on first run. The
        // watcher does not exist yet, so this write is not echoed back.
        _saveSettings(settings);

        _createFileWatcher();
    }

    /// <summary>
    /// Applies a fresh default set and writes it. The watcher sees the write and raises
    /// CommonSettingsChangedEvent. UseGenderAwareZScores still passes through the cutoff gate in
    /// _applySettings.
    /// </summary>
    public virtual void Reset()
    {
        var settings = _initializeDefaultSettings();

        _applySettings(settings);

        _saveSettings(settings);
    }

    public string PatientRecordingFolderFullName(int patientId, string? workspacePath = null)
    {
        // ID
        var pidString = $"{patientId:d5}";

        // PatientFolderName is used as a format string. A name without {0} ignores the id, and an
        // unmatched brace throws FormatException.
        var patientFolderName = string.Format(PatientFolderName, pidString);

        // An explicit workspacePath overrides the configured one. With the default workspace, id
        // 42 gives C:\MelroTor\NordeNixData\PatientData\PID00042Data.
        var path = $"{workspacePath ?? WorkspacePath}" + "\\" + patientFolderName;

        return path;
    }

    public ChartStyleModel GetChartStyle(List<string> channelNames)
    {
        ChartStyleModel? styles;
        try
        {
            // Any exception from a missing or malformed ChartStyle string leaves styles null,
            // which the check below turns into a rebuilt model.
            styles = JsonConvert.DeserializeObject<ChartStyleModel>(this.ChartStyle);
        }
        catch (Exception)
        {
            styles = null;
        }

        // Set only when a schema is added, and that decides whether the repaired model is written
        // back. In the check below, with 19 channel names, a single stored schema holding 16
        // colors discards the whole model, user schemas included, and rebuilds it.
        bool shouldUpdate = false;

        // If deserialization fails or any schema contains fewer colors than the required channels,
        // reinitialize the color schema.
        if (styles == null || styles.Schemas.Any(s => s.ChartProperty.ChannelColors.Count < channelNames.Count))
        {
            // A rebuilt model starts with no schemas and Default selected, so both branches below add
            // their schemas.
            styles = new ChartStyleModel { SelectedSchemaName = ThemeType.Default.ToString() };
        }

        // A local function, so every Default background reset gets a fresh white DTO with
        // powder-blue grid colors.
        ChartViewStyleDto _getDefaultChartViewStyleDto()
        {
            return new ChartViewStyleDto
            {
                Color = Colors.White,
                GradientFillType = default(global::Arction.Wpf.Charting.GradientFill),
                YAxesGridColor = System.Windows.Media.Colors.PowderBlue,
                XAxesGridColor = System.Windows.Media.Colors.PowderBlue
            };
        }

        // Ensure the Default schema is present; if not, add it with a white background.
        ChartStyleSchema? defaultSchema = styles.Schemas.FirstOrDefault(s => s.SchemaName == ThemeType.Default.ToString());
        // A missing Default schema is rebuilt from the channel names passed in. When Default
        // exists, only its background is forced back to white, without setting shouldUpdate, so
        // that change is returned but stored only if another branch also triggers a save.
        if (defaultSchema == null)
        {
            var style = ColorHelper.GetChannelWithBlackColors(channelNames, false);
            var property = new ChartStyleDto(style) { ChartViewStyle = _getDefaultChartViewStyleDto(), };
            var schema = new ChartStyleSchema { SchemaName = ThemeType.Default.ToString(), ChartProperty = property };

            // Add the schema to the collection and update the selected schema name.
            styles.Schemas.Add(schema);

            // A newly added Default schema takes the selection away from Rainbow.
            if (styles.SelectedSchemaName == ThemeType.Rainbow.ToString())
            {
                styles.SelectedSchemaName = ThemeType.Default.ToString();
            }

            shouldUpdate = true; // Mark for update.
        }
        else if (!defaultSchema.ChartProperty.ChartViewStyle.Color.Equals(Colors.White))
        {
            // Overwrite the background with white if it's not already white.
            defaultSchema.ChartProperty.ChartViewStyle = _getDefaultChartViewStyleDto();
        }

        // Ensure the Rainbow schema is present; if not, add it.
        if (!styles.Schemas.Any(s => s.SchemaName == ThemeType.Rainbow.ToString()))
        {
            var style = ColorHelper.GetChannelWithRainbowColors(channelNames, false);
            var property = new ChartStyleDto(style);
            var schema = new ChartStyleSchema { SchemaName = ThemeType.Rainbow.ToString(), ChartProperty = property };
            styles.Schemas.Add(schema);
            shouldUpdate = true; // Mark for update.
        }

        // Update the style if required.
        if (shouldUpdate)
        {
            // Writes the JSON back through the ChartStyle setter, which saves the settings file
            // unless a load or batch is in progress.
            SetChartStyle(styles);
        }

        return styles;
    }

    public void SetChartStyle(ChartStyleModel styles)
    {
        // Serializes the whole model, every schema and the selected name included, into the
        // ChartStyle string. The save follows from that property's setter.
        string chartStyle = JsonConvert.SerializeObject(styles);
        ChartStyle = chartStyle;
    }

    public ChartStyleModel GetFeedbackChartStyle()
    {
        // Works like GetChartStyle but for the feedback chart: the channel list is fixed here
        // rather than supplied by the caller, and no model is rebuilt when a schema has too few
        // colors.
        ChartViewStyleDto _getDefaultChartViewStyleDto()
        {
            return new ChartViewStyleDto
            {
                Color = Colors.White,
                GradientFillType = default(global::Arction.Wpf.Charting.GradientFill),
                YAxesGridColor = System.Windows.Media.Colors.PowderBlue,
                XAxesGridColor = System.Windows.Media.Colors.PowderBlue
            };
        }

        ChartStyleModel? styles;
        try
        {
            styles = JsonConvert.DeserializeObject<ChartStyleModel>(this.FeedbackChartStyle);
        }
        catch (Exception)
        {
            styles = null;
        }

        bool shouldUpdate = false; // Flag to track whether updates are needed.
        if (styles == null)
        {
            styles = new ChartStyleModel
            {
                SelectedSchemaName = ThemeType.Default.ToString()
            };
        }

        // Builds 13 names: for each i from 0 to 3 the Normalized, Unsmoothed and Smoothed names,
        // in that order, then AbsoluteValue.
        List<string> channelNames = new();
        for (int i = 0; i < 4; i++)
        {
            channelNames.Add($"Normalized{i}");
            channelNames.Add($"Unsmoothed{i}");
            channelNames.Add($"Smoothed{i}");
        }
        channelNames.Add($"AbsoluteValue");
        var otherChannelName = "Other";

        //Added additional horizontal margin settings
        Dictionary<string, string> additionalHorizontalMargins = new();
        // Three margin keys, each with a red color, are added next to the channel colors whenever
        // a new schema is built below.
        additionalHorizontalMargins.Add($"AbsoluteRange", Colors.Red.ToString());
        additionalHorizontalMargins.Add($"NormalizedRange", Colors.Red.ToString());
        additionalHorizontalMargins.Add($"TrimRange", Colors.Red.ToString());
        // Picks the third pair enumerated from the dictionary. Only that key is back-filled into
        // existing schemas by the loop below; the other two margins enter a model only when a
        // schema is created.
        var additionalHorizontalMarginName = additionalHorizontalMargins.ElementAt(2);

        // Ensure the Default schema is present; if not, add it with a white background.
        ChartStyleSchema? defaultSchema = styles.Schemas.FirstOrDefault(s => s.SchemaName == ThemeType.Default.ToString());
        if (defaultSchema == null)
        {
            var style = ColorHelper.GetChannelWithBlackColors(channelNames, false);
            foreach (var additionalHorizontalMargin in additionalHorizontalMargins)
            {
                style.Add(additionalHorizontalMargin.Key, additionalHorizontalMargin.Value);
            }
            // Default uses black for "Other" and Rainbow uses white.
            style.Add(otherChannelName, Colors.Black.ToString());
            var property = new ChartStyleDto(style) { ChartViewStyle = _getDefaultChartViewStyleDto() };
            var schema = new ChartStyleSchema { SchemaName = ThemeType.Default.ToString(), ChartProperty = property };

            // Add the schema to the collection and update the selected schema name.
            styles.Schemas.Add(schema);

            if (styles.SelectedSchemaName == ThemeType.Rainbow.ToString())
            {
                styles.SelectedSchemaName = ThemeType.Default.ToString();
            }

            shouldUpdate = true; // Mark for update.
        }
        else if (defaultSchema.ChartProperty.ChartViewStyle.Color != Colors.White)
        {
            // Overwrite the background with white if it's not already white.
            defaultSchema.ChartProperty.ChartViewStyle = _getDefaultChartViewStyleDto();
        }

        // Ensure the Rainbow schema is present; if not, add it.
        if (!styles.Schemas.Any(s => s.SchemaName == ThemeType.Rainbow.ToString()))
        {
            // Rainbow gets white for the Other entry, where Default gets black.
            var style = ColorHelper.GetChannelWithRainbowColors(channelNames, false);
            foreach (var additionalHorizontalMargin in additionalHorizontalMargins)
            {
                style.Add(additionalHorizontalMargin.Key, additionalHorizontalMargin.Value);
            }
            style.Add(otherChannelName, Colors.White.ToString());
            var property = new ChartStyleDto(style);
            var schema = new ChartStyleSchema { SchemaName = ThemeType.Rainbow.ToString(), ChartProperty = property };
            styles.Schemas.Add(schema);
            shouldUpdate = true; // Mark for update.
        }

        // Back-fills the selected margin key into every schema that has a color map, so models
        // saved before that key existed gain it and are written back once.
        foreach (var schema in styles.Schemas)
        {
            if (schema != null && schema.ChartProperty != null && schema.ChartProperty.ChannelColors != null)
            {
                // Check if the key already exists in the ChannelColors dictionary
                if (!schema.ChartProperty.ChannelColors.ContainsKey(additionalHorizontalMarginName.Key))
                {
                    schema.ChartProperty.ChannelColors.Add(additionalHorizontalMarginName.Key, additionalHorizontalMarginName.Value);
                    shouldUpdate = true;
                }
            }
        }

        // Update the style if required.
        if (shouldUpdate)
        {
            SetFeedbackChartStyle(styles);
        }

        return styles;
    }

    public void SetFeedbackChartStyle(ChartStyleModel style)
    {
        // Counterpart of SetChartStyle for FeedbackChartStyle; the save follows from that
        // property's setter.
        string chartStyle = JsonConvert.SerializeObject(style);
        FeedbackChartStyle = chartStyle;
    }

    public void ResetEEGSettings()
    {
        // Resets the EEG display values in one batch with one save. EEGDivision also resets
        // EEGTempDivision, and CleanMarkerColor also refreshes MarkerDefaults. EEGMaxDivision,
        // EEGMinDivision, MinCenter, MaxCenter, ChartStyle and MontageType keep their current
        // values.
        _isLoadingSettings = true;
        IsEnableAutoDetectionOfHardware = false;
        Center = _centerDefault;
        HeartRateCenter = _heartRateCenterDefault;
        HeartRateDivision = _heartRateDivisionDefault;
        EEGStartupScreenLength = _eegStartupScreenLengthDefault;
        EEGDivision = _eegDivisionDefault;
        PatientAskSaving = false;
        EEGPlotScrollTypeOptions = _eegScrollTypeOptionsDefault;
        EEGTraceThickness = _eegTraceThicknessDefault;
        RequirePatientAndRecordingInformation = _requirePatientAndRecordingInformationDefault;
        CombinedSpectrumTraceThickness = _combinedSpectrumTraceThicknessDefault;
        FillStackedSpectrums = _fillStackedSpectrumsDefault;
        // HR
        HeartRateTraceThickness = _heartRateTraceThicknessDefault;
        HRChannelScale = _hrChannelScaleDefault;
        HRBChannelScale = _hrbChannelScaleDefault;


        CleanMarkerColor = _cleanMarkerColorDefault;
        ArtifactMarkerColor = _artifactMarkerColorDefault;
        BetaContentMarkerColor = _betaContentMarkerColorDefault;
        BetaSpindleMarkerColor = _betaSpindleMarkerColorDefault;
        SlowTransientsMarkerColor = _slowTransientsMarkerColorDefault;
        MuRhythmMarkerColor = _muRhythmMarkerColorDefault;
        KindlingRhythmMarkerColor = _kindlingRhythmMarkerColorDefault;
        SpikeMarkerColor = _spikeMarkerColorDefault;
        SharpMarkerColor = _sharpMarkerColorDefault;
        SpikeAndWaveMarkerColor = _spikeAndWaveMarkerColorDefault;
        PolyspikeMarkerColor = _polyspikeMarkerColorDefault;
        ComplexMarkerColor = _complexMarkerColorDefault;
        SleepSpindlesMarkerColor = _sleepSpindlesMarkerColorDefault;
        KComplexMarkerColor = _kComplexMarkerColorDefault;
        _isLoadingSettings = false;
        _saveSettings();
    }

    public void ResetERPSettings()
    {
        // The bucket counts, ERPFiltering and the media paths are not part of this reset and keep
        // their values.
        _isLoadingSettings = true;
        // ERP
        ERPTaskScheme = _erpTaskSchemeDefault;
        IsTestSignal = false;
        IsWarningStimEnabled = _isWarningStimEnabledDefault;
        IsRippleEffectEnabled = false;

        NumberOfModalitiesForAudio = _numberOfModalitiesForAudioDefault;
        NumberOfModalitiesForVisual = _numberOfModalitiesForVisualDefault;
        NumberOfModalitiesForMixed = _numberOfModalitiesForMixedDefault;

        GoPercentageForAudioTask = _goPercentageForAudioTaskDefault;
        GoPercentageForVisualTask = _goPercentageForVisualTaskDefault;
        GoPercentageForMixedTask = _goPercentageForMixedTaskDefault;

        PercentageForVisualStim = _percentageForVisualStimDefault;

        StimDurationForVisualTask = _stimDurationForVisualTaskDefault;
        StimDurationForMixedTask = _stimDurationForMixedTaskDefault;
        TaskPageBackgroundColor = _taskPageBackgroundColorDefault;
        ShallExecuteLoreta = _shallExecuteLoretaDefault;
        ShallExecuteSIFT = false;
        StimulusPeriod = _stimulusPeriodDefault;
        TaskPageClickShortcut = _taskPageClickShortcutDefault;
        _isLoadingSettings = false;
        _saveSettings();
    }

    public void ResetReportSettings()
    {
        // UseFontsFromTemplate, SubLoretaOptions and IsIncludeHR are left as they are.
        _isLoadingSettings = true;
        UseReportTemplate = false;
        IsIncludeTabularReport = false;
        IsIncludeZScoreReport = _isIncludeZScoreReportDefault;
        ReportTitle = _reportTitleDefault;
        ReportTemplatePath = string.Empty;

        // Points the logo back at the Resources copy without creating it. GetReportSettings passes
        // this path on whether or not the file exists.
        ReportLogoPath = Path.Combine(_resourcesFolderPath, "NordeNixBrainColored.jpg");

        _isLoadingSettings = false;
        _saveSettings();
    }

    public void ResetSuiteSettings()
    {
        _isLoadingSettings = true;

        DoNotShowSplashScreen = false;
        // Takes the cutoff helper's result directly, so the setting turns on exactly when that
        // check passes.
        UseGenderAwareZScores = CutOffDateHelper.CheckGenderAwareZScoresCutOffDate();
        BackupFolderPath = _backupFolderPathDefault;

        _isLoadingSettings = false;
        _saveSettings();
    }

    public void ResetTemplatesToDefault()
    {
        // Clears only the template switch and its path; UseFontsFromTemplate is not touched.
        _isLoadingSettings = true;

        UseReportTemplate = false;
        ReportTemplatePath = string.Empty;

        _isLoadingSettings = false;
        _saveSettings();
    }

    #endregion
}
