/*
 * Thin facade over an NFServices bundle. Nearly every member forwards to its document,
 * data-processing, device, recording or settings service, so the manager keeps no state besides
 * that reference and reads current values on each call. Channel names come from the montage output
 * view and the HR inclusion rules in GetChannelNames. GetChannelWithColors then pairs those names
 * with colors from the selected chart-style schema. The z-score availability check tests the
 * montage and view locally before handing the rest to ZScoreHelper. The virtual members
 * isLiveManager, GetChannels and Dispose are the extension points; here they return null, return
 * the device service's channels, and do nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Results;
using Zalbezo.Common.Inverse.SourceModel.Atlas;
using Zalbezo.Common.Inverse.SourceModel.Loreta2394Model;
using Zalbezo.CoreUtils.Enums;
using Nordenix.Arction.Control.Models.ChartStyles;
using Nordenix.Arction.WPF.Helpers;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Common.WPF.Helpers;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.EEGProcessing.Montage;
using Nordenix.CoreUtils.NFFile;
using Nordenix.CoreUtils.NFFile.Models;
using MelroTor.Presenter.Models.ServiceDtos;

namespace Nordenix.Common.WPF.Models.ViewManagers.Base
{
    public class NFViewManagerBase : IDisposable
    {
        /// <summary>
        /// Set once by the constructor and never checked for null; most members dereference it, so
        /// a null bundle makes them throw NullReferenceException.
        /// </summary>
        public readonly NFServices Services;

        /// <summary>
        /// Read through on every access, so it always reflects the data-processing service's
        /// current options rather than a cached copy.
        /// </summary>
        public BasicFilteringOptions FilteringOptions
        {
            get { return Services.DataProcessingService.FilteringOptions; }
        }

        public bool FilterByPass
        {
            get { return Services.DataProcessingService.FilteringOptions.ByPassFiltering; }
        }


        public MontageOptions MontageOptions
        {
            get { return Services.DataProcessingService.MontageOptions; }
        }


        public NFViewManagerBase(NFServices services)
        {
            Services = services;
        }
        public int GetMarkerIndex(string markerName)
        {
            return Services.DocumentService.GetMarkerIndex(markerName);
        }
        public NFMarkerLabelList GetMarkers()
        {
            return Services.DocumentService.GetMarkers();
        }
        /// <summary>
        /// Returns null in the base manager, so callers can tell "not specified" from an override
        /// that answers true or false.
        /// </summary>
        public virtual bool? isLiveManager => null;

        public bool IsStopping
        {
            // The && short-circuits, so IsStopping and IsPlaying are false whenever the document
            // is not in recording mode and the recording service is not consulted.
            get { return IsRecordingMode && Services.RecordingService.IsStopping; }
        }

        public bool IsPlaying
        {
            get { return IsRecordingMode && Services.RecordingService.IsPlaying; }
        }

        public bool IsRecordingMode
        {
            get { return Services.DocumentService.IsRecordingMode; }
        }

        public int SamplingRate
        {
            get { return Services.DocumentService.SamplingRate; }
        }
        public int HRChannelIndex
        {
            get { return Services.DocumentService.HRChannelIndex; }
        }

        #region Document & Context & selection etc


        public Dictionary<ChannelViewType, bool> GetChannelViewTypeVisibility(bool defaultAddViewA)
        {
            return Services.DocumentService.GetChannelViewTypeVisibility(defaultAddViewA);
        }

        public Dictionary<ChannelViewType, bool> GetChannelViewTypeVisibilityLSLSource()
        {           
            // The null-conditional accesses make every view false when no LSL channel map info
            // exists.
            LSLChannelMapInfo _channelMapInfo = Services.DeviceService.LSLChannelMapInfo;

            // Each view is visible only when its map is non-null; for example, with only Map19A
            // set, ViewA is true and ViewB and ViewAAndB are false.
            return new Dictionary<ChannelViewType, bool>()
            {
                { ChannelViewType.ViewA, _channelMapInfo?.Map19A != null},
                { ChannelViewType.ViewB, _channelMapInfo?.Map18B != null},
                { ChannelViewType.ViewAAndB, _channelMapInfo?.Map37 != null}
            };
        }
        #endregion

        #region FilteringAndMontage

        public void SetMontageOptions(MontageOptions montageOptions)
        {
            Services.DataProcessingService.SetMontageOptions(montageOptions);
        }

        #endregion

        public void OpenDocumentFromFile(string filePath, out string message)
        {
            // Any message from the document service is passed straight back through the out
            // parameter.
            Services.DocumentService.OpenDocumentFromFile(filePath, out message);
        }

        public void OpenDocumentFromFile(string filePath, bool openViewRaw, out string message)
        {
            Services.DocumentService.OpenDocumentFromFile(filePath, openViewRaw, out message);
        }


        #region Common (Recent Files, FilteringAndMontage, ChartStyle)

        public List<string> RecentFiles => Services.SettingsService.RecentFiles;
        public void SetRecentFiles(List<string> recentFiles)
        {
            // Stores the caller's list reference itself, so later changes to that list show up in
            // the settings service.
            Services.SettingsService.RecentFiles = recentFiles;
        }
        public void ReApplyFilteringAndMontageOptions()
        {
            Services.DocumentService.ReApplyFilteringAndMontageOptions();
        }

        public bool RequirePatientAndRecordingInformation => Services.SettingsService.RequirePatientAndRecordingInformation;

        public void SetChartStyle(ChartStyleModel styles)
        {
            Services.SettingsService.SetChartStyle(styles);
        }

        public ChartStyleModel GetChartStyle()
        {
            // Passes the full channel-name list so the settings service can give each channel a
            // color entry; the list is rebuilt on every call.
            return Services.SettingsService.GetChartStyle(GetAllChannelNamesForColors());
        }

        private List<string> GetAllChannelNamesForColors()
        {
            // Order: the standard 19-channel names, "HR", the group B names, then "Other" and
            // "Clean".
            var list = new List<string>();
            list.AddRange(EEG1020Helper.NordenixChannelNames19);
            list.Add("HR");
            list.AddRange(EEG1020Helper.NordenixChannelNamesGroupB);
            list.Add("Other");
            list.Add("Clean");
            return list;
        }

        #endregion

        #region View Related
        public MultiGraphSubplotInfo GetSubPlotLocations(int channelCount)
        {
            return Services.DocumentService.GetSubPlotLocations(Services.DataProcessingService.MontageOptions, channelCount);
        }

        protected virtual List<string> GetChannels()
        {
            return Services.DeviceService.GetChannels();
        }

        public Dictionary<int, string> GetChannelNames(ChannelViewType channelViewType, bool isIncludeHR)
        {
            // HR is included only when requested, when the source is not AlphaSendPRO, and when
            // either no channel map is loaded or the HR channel index is at least 0. For example,
            // a request with a loaded map and HRChannelIndex -1 gives false.
            var includeHR = isIncludeHR && Services.DeviceService.SelectedEEGSource != EEGDeviceSelectionType.AlphaSendPRO && (Services.DocumentService.ChannelMap == null || Services.DocumentService.HRChannelIndex > -1);
            var outputSettting = new MontageOutputSetting
            {
                IncludeHR = includeHR,
                OutputView = channelViewType
            };
            // In recording mode, the SourceModel view bypasses the montage output setting and
            // numbers the device channels from 0; for example, ["Fp1","Fp2"] becomes {0:"Fp1",
            // 1:"Fp2"}, and outputSettting goes unused on this path.
            if (channelViewType == ChannelViewType.SourceModel && Services.DocumentService.IsRecordingMode)
            {
                var lstChannelNames = GetChannels();
                var dicChannelNames = new Dictionary<int, string>();
                for (int i = 0; i < lstChannelNames.Count; i++)
                {
                    dicChannelNames.Add(i, lstChannelNames[i]);
                }
                return dicChannelNames;
            }
            return Services.DocumentService.GetChannelNames(outputSettting);
        }

        public Dictionary<int, string> GetChannelNames(bool isIncludeHR)
        {
            // Uses the currently selected montage output view with the caller's HR choice.
            return GetChannelNames(Services.DataProcessingService.MontageOptions.OutputSetting.OutputView, isIncludeHR);
        }

        public Dictionary<int, string> GetChannelNames()
        {
            // Requests HR, which the two-argument overload still drops under its device and
            // channel-map rules.
            return GetChannelNames(Services.DataProcessingService.MontageOptions.OutputSetting.OutputView, true);
        }


        public Dictionary<KeyValuePair<int, string>, Color> GetChannelWithColors()
        {
            return GetChannelWithColors(true);
        }

        public Dictionary<KeyValuePair<int, string>, Color> GetChannelWithColors(List<string> channels)
        {
            // Keys are the list positions, so the names keep the order of the given list.
            var dicChannelNames = new Dictionary<int, string>();
            for (int i = 0; i < channels.Count; i++)
            {
                dicChannelNames.Add(i, channels[i]);
            }
            // Each call rebuilds the chart style and takes its selected schema's chart properties
            // for ColorHelper to match against the names.
            return ColorHelper.GetChannelWithColors(GetChartStyle().GetSelectedSchema().ChartProperty, dicChannelNames);
        }


        public Dictionary<KeyValuePair<int, string>, Color> GetChannelWithColors(bool isIncludeHR)
        {
            var dicChannelNames = GetChannelNames(isIncludeHR);
            // When the document service returns no names, the standard 19-channel names numbered
            // from 0 are used instead, so coloring still gets a list.
            if (dicChannelNames == null)
            {
                dicChannelNames = new Dictionary<int, string>();
                var lstChannelNames = EEG1020Helper.NordenixChannelNames19;
                for (int i = 0; i < lstChannelNames.Count; i++)
                {
                    dicChannelNames.Add(i, lstChannelNames[i]);
                }
            }

            return ColorHelper.GetChannelWithColors(GetChartStyle().GetSelectedSchema().ChartProperty, dicChannelNames);
        }

        #endregion
        public BaseAtlas GetBrodmanAtlas()
        {
            // A new calculator is constructed on every call, and its atlas at index 2 is returned.
            var calculator = new Loreta2394Calculator();
            return calculator.Atlases[2];
        }

        public bool GetZScoreAvailabilityForSelectedParameters(out string informationText)
        {
            // The guards run in order: missing montage or output setting first, then a view other
            // than ViewA. Each early exit sets the message and returns false before any patient
            // data is read.
            if (MontageOptions?.OutputSetting == null)
            {
                informationText = "Montage Options are not available. Please select a montage first.";
                return false;
            }

            if (MontageOptions.OutputSetting.OutputView != ChannelViewType.ViewA)
            {
                informationText = "Please switch to View-A to view the Z-Scores.";
                return false;
            }
            // From here ZScoreHelper sets both the message and the result. It gets the Q21 flag,
            // device type, condition, age at recording, patient gender and the combined filtering
            // and montage options.
            var patientInfo = Services.DocumentService.GetPatientInformation();
            return ZScoreHelper.GetZScoreAvailabilityForSelectedParameters(out informationText,
                   Services.DocumentService.IsQ21Recording, Services.DocumentService.DeviceType, Services.DocumentService.Condition,
                   Services.DocumentService.PatientAgeAtRecording, patientInfo.Gender, Services.DataProcessingService.GetFilteringAndMontageOptions());
        }
        public void Reset()
        {
            Services.DocumentService.Reset();
        }

        public NFXDocumentSaveStatus CanSaveDocument()
        {
            return Services.DocumentService.CanSaveDocument();
        }

        public NFXDocumentSaveStatus SaveDocument(string filePath)
        {
            return Services.DocumentService.SaveDocument(filePath);
        }

        public SaveStatus AnyChangeToBeSaved()
        {
            return Services.DocumentService.AnyChangeToBeSaved();
        }

        public Result CheckPatientInfoAndRecordingInfo()
        {
            return Services.DocumentService.CheckPatientInfoAndRecordingInfo();
        }

        public Result ExportToEDF(NFXExportSettings setting)
        {
            return Services.DocumentService.ExportToEDF(setting);
        }

        public Result RawExportToXDF(NFXExportSettings setting)
        {
            return Services.DocumentService.RawExportToXDF(setting);
        }

        public Result ExportToXDF(NFXExportSettings setting)
        {
            return Services.DocumentService.ExportToXDF(setting);
        }

        public Result ExportAsNfeNfb(NFXExportSettings setting)
        {
            return Services.DocumentService.ExportAsNfeNfb(setting);
        }
        public PatientInformation GetPatientInformation()
        {
            return Services.DocumentService.GetPatientInformation();
        }

        public void SetPatientInformation(PatientInformation patientInformation)
        {
            Services.DocumentService.SetPatientInformation(patientInformation);
        }

        public RecordingInformation GetRecordingInformation()
        {
            return Services.DocumentService.GetRecordingInformation();
        }

        public MediaDefinitionList GetMediaDefinitions()
        {
           return Services.DocumentService.GetMediaDefinitions();
        }

        public int GetTotalLength()
        {
            // Forwards to the document service's GetTotalTimeLength despite the shorter name here.
            return Services.DocumentService.GetTotalTimeLength();
        }

        public void SetDefaultsInSummary()
        {
            Services.DocumentService.SetDefaultsInSummary();
        }

        public void InsertRecordingData(RecordingInitialData initialData)
        {
            Services.DocumentService.InsertRecordingData(initialData);
        }


        public void ApplyPredefinedMarkerColors()
        {
            var markers = Services.DocumentService.GetMarkers();
            var settingsService = Services.SettingsService;
            // Binds the settings service's GetPredefinedMarkerColor to a delegate, so ApplyColors
            // can look up a color for each marker through that instance.
            PredefinedMarkerIntervals.ApplyColors(markers, new Func<string, string, string>(settingsService.GetPredefinedMarkerColor));
        }

        public void AddMediaDefinition(MediaDefinition mediaDefinition)
        {
            Services.DocumentService.AddMediaDefinition(mediaDefinition);
        }
        public void UpdateMediaDefinition(MediaDefinition mediaDefinition)
        {
            Services.DocumentService.UpdateMediaDefinition(mediaDefinition);
        }
        public void RemoveMediaDefinition(string path)
        {
            Services.DocumentService.RemoveMediaDefinition(path);
        }

        public async Task<string> GetDBPatientDirectoryInformation()
        {
            // Only awaits and returns; exceptions from the service surface to the caller at its
            // await.
            return await Services.DocumentService.GetDBPatientDirectoryInformation();
        }

        public async Task<string> MoveRecordingFileToPatientFolder(string currentRecordingFilePath)
        {
            return await Services.DocumentService.MoveRecordingFileToPatientFolder(currentRecordingFilePath);
        }
        public void MoveMediaDefinitionsToFolder(string folderPath)
        {
            Services.DocumentService.MoveMediaDefinitionsToFolder(folderPath);
        }
        public async Task<string> RecordingIsInPatientFolder(string currentRecordingFilePath)
        {
            return await Services.DocumentService.RecordingIsInPatientFolder(currentRecordingFilePath);
        }
        public bool IsRecordingTimeValid()
        {
            return Services.DocumentService.IsRecordingTimeValid();
        }
        public int GetTotalNumberOfSamples()
        {
            return Services.DocumentService.GetTotalNumberOfSamples();
        }

        public ChartStyleModel GetFeedbackChartStyle()
        {
            return Services.SettingsService.GetFeedbackChartStyle();
        }

        public void SetFeedbackChartStyle(ChartStyleModel model)
        {
            Services.SettingsService.SetFeedbackChartStyle(model);
        }

        /// <summary>
        /// Empty in the base and virtual for overriding; the Services bundle is not disposed here.
        /// </summary>
        public virtual void Dispose()
        {
        }

        public void RefreshCleanMarkerColor()
        {
            // Forwards to the document service without touching the stored settings.
            Services.DocumentService.RefreshCleanMarkerColor();
        }

        public void RefreshPredefinedMarkerColor(string markerName, string newColor)
        {
            // Passes the marker name and new color unchanged to the document service.
            Services.DocumentService.RefreshPredefinedMarkerColor(markerName, newColor);
        }
    }
}
