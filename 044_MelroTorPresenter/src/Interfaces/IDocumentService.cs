/*
 * Declares the contract the presenter uses to work with one recording document. It covers opening
 * the document from a file or filling it from live recording data, and reading and editing
 * markers, annotations, patient and recording details and media definitions. It also covers
 * reapplying filtering and montage, and saving or exporting the document. Signal data comes back
 * as lists of double arrays, checks as Result, status or bool values, and patient-folder lookups
 * as tasks that yield strings.
 */
using Zalbezo.CoreUtils.Enums;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.XDF;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Results;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.EEGProcessing.Montage;
using Nordenix.CoreUtils.Models;
using Nordenix.CoreUtils.NFFile;
using Nordenix.CoreUtils.NFFile.Models;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.CoreUtils.PowerProcessing;
using Nordenix.CoreUtils.ZScoreProcessing;
using Nordenix.Common.CascadeProcessing;
using MelroTor.Presenter.Models;
using MelroTor.Presenter.Models.ServiceDtos;
using MelroTor.Scenarios.Document;
using MelroTor.Scenarios.Document.Calculators;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ChannelViewType = Nordenix.Common.CascadeProcessing.ChannelViewType;

namespace MelroTor.Presenter.Interfaces
{
    public interface IDocumentService
    {
        PowerAnalysisCalculator PowerAnalysisCalculator { get; }
        /// <summary>
        /// Receives the CancellationTokenSource itself, which gives the callee both its token and
        /// its Cancel method.
        /// </summary>
        EvaluationResult Evaluate(CancellationTokenSource cts);
        NFMarkerLabelList GetMarkers();
        NFAnnotations GetAnnotations();
        NFXDocumentAdapter GetDocumentAdapter();
        void UpdateMarkers(NFMarkerLabelList markers);
        /// <summary>
        /// Receives a dictionary of integer pairs, one entry per marker index named in
        /// markerIndexChanges.
        /// </summary>
        void UpdateDocumentAnnotationIndices(Dictionary<int, int> markerIndexChanges);

        void SetPatientInformation(PatientInformation info);
        void SetRecordingInformation(RecordingInformation info);
        /// <summary>
        /// This overload takes recording type, condition and a diagnosis list as separate values
        /// instead of a RecordingInformation object.
        /// </summary>
        void SetRecordingInformation(string recordingType, string condition, List<PatientDiagnosisType> diagnosis);
        void SetPersistentObservations(List<PersistentObservationType> observations, List<string> saltBridgeChannels);
        int GetMarkerIndex(string markerName);
        ZScoreCondition GetZScoreCondition();
        MultiGraphSubplotInfo GetSubPlotLocations(MontageOptions montageOptions, int channelCount);
        void RemoveDocumentAnnotation(NFMarker2 marker);
        /// <summary>
        /// The label index is nullable, so null is a valid argument as well as a real index.
        /// </summary>
        void ClearAllAnnotations(int? preserveLabelIndex);
        void ClearAnnotationsForLabel(int labelIndex);
        HeartDataModel GetHeartDataModel();
        NFX2XDFLink GetXDFLink();
        void Reset();
        void AddDocumentAnnotation(NFMarker2 marker);
        ViewASurfaceDataModel GetViewASurfaceDataModel();
        string DeviceType { get; }
        EvaluatedCondition Condition { get; }
        bool IsQ21Recording { get; }
        NFChannelMapInfo ChannelMap { get; }
        /// <summary>
        /// Returns one visibility flag per ChannelViewType key; the boolean argument sets the
        /// default for adding view A.
        /// </summary>
        Dictionary<ChannelViewType, bool> GetChannelViewTypeVisibility(bool defaultAddViewA);
        int SamplingRate { get; }
        int GetTotalNumberOfSamples();
        bool IsRecordingMode { get; }
        int HRChannelIndex { get; }
        int GetTotalTimeLength();
        /// <summary>
        /// Channel names are keyed by integer and depend on the montage output setting passed in.
        /// </summary>
        Dictionary<int, string> GetChannelNames(MontageOutputSetting montageOutputSetting);
        void SetChannelInfo(MontageOutputSetting montageOutputSetting);
        void SetChannelInfo(List<string> channels);
        string GetFilePath();
        /// <summary>
        /// There are three overloads: this one takes open-file and raw-view flags plus per-view
        /// visibilities, the next takes an include-HR flag, and the last takes no arguments.
        /// </summary>
        void ReApplyFilteringAndMontageOptions(bool openFile, bool openViewRaw, Dictionary<ChannelViewType, bool> channelViewTypeVisibilities);
        void ReApplyFilteringAndMontageOptions(bool includeHR);
        void ReApplyFilteringAndMontageOptions();
        void InsertRecordingData(RecordingInitialData initialData);
        void SetDefaultsInSummary();
        /// <summary>
        /// CanSaveDocument and SaveDocument share the NFXDocumentSaveStatus return type, so a
        /// caller can check the status before writing to a path.
        /// </summary>
        NFXDocumentSaveStatus CanSaveDocument();
        NFXDocumentSaveStatus SaveDocument(string filePath);
        Result CheckPatientInfoAndRecordingInfo();
        SaveStatus AnyChangeToBeSaved();
        int PatientAgeAtRecording { get; }
        /// <summary>
        /// All four export variants take the same NFXExportSettings and report their outcome as a
        /// Result.
        /// </summary>
        Result ExportToEDF(NFXExportSettings setting);
        Result ExportToXDF(NFXExportSettings setting);
        Result RawExportToXDF(NFXExportSettings setting);
        Result ExportAsNfeNfb(NFXExportSettings setting);
        RecordingInformation GetRecordingInformation();
        MediaDefinitionList GetMediaDefinitions();
        void AddMediaDefinition(MediaDefinition mediaDefinition);
        void UpdateMediaDefinition(MediaDefinition mediaDefinition);
        void MoveMediaDefinitionsToFolder(string folderPath);
        PatientInformation GetPatientInformation();
        /// <summary>
        /// Both overloads return void and hand back text through the out message parameter.
        /// </summary>
        void OpenDocumentFromFile(string filePath, out string message);
        void OpenDocumentFromFile(string filePath, bool openViewRaw, out string message);
        /// <summary>
        /// Returns data as a list of double arrays; the overload below adds a flag for including
        /// heart-rate data.
        /// </summary>
        List<double[]> GetRawData();
        List<double[]> GetRawData(bool includeHR);
        void FlipData();
        /// <summary>
        /// Returns a bool and, through the out list, boundary indices for the marker label indices
        /// given in the EquatableList.
        /// </summary>
        bool ShowOnlySelectedMarkers(
            EquatableList<int> markerLabelIndices,
            out List<MarkerBoundaryIndiceModel> boundaryIndices);
        void ShowAllChannelData();
        void SetWindowSelection(WindowedSelection selection);
        WindowedSelection GetWindowedSelection();
        /// <summary>
        /// These three members are asynchronous and each yields a string; the last two take the
        /// current recording file path.
        /// </summary>
        Task<string> GetDBPatientDirectoryInformation();
        Task<string> MoveRecordingFileToPatientFolder(string currentRecordingFilePath);
        Task<string> RecordingIsInPatientFolder(string currentRecordingFilePath);
        bool IsRecordingTimeValid();
        void RemoveMediaDefinition(string path);
        List<ProtocolStatistics> GetFeedbackData();
        NFBProtocol GetNFBProtocol();
        bool IsDataFlipped();
        void RefreshCleanMarkerColor();
        void RefreshPredefinedMarkerColor(string markerName, string newColor);
        double[] GetHeartData();
    }
}
