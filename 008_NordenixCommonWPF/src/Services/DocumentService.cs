/*
 * Wraps one loaded recording document and hands almost every call on to its adapter, adding data
 * processing, evaluation and patient-folder handling on top. The constructor resolves its services
 * from the container and calls Reset, which creates a new adapter and a power calculator bound to
 * it; opening a file or inserting recording data then loads content into that adapter. Every
 * change to filtering, montage or marker selection rebuilds the adapter's processed data and
 * resets the calculator, so a spectrum must be computed again before Evaluate will run. The
 * patient-folder methods find the document's patient in the database by first name, last name and
 * birth date, then build a folder path under the workspace from the patient's zero-padded id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Results;
using Zalbezo.CoreUtils.Enums;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.XDF;
using Nordenix.CoreUtils;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.EEGProcessing.Montage;
using Nordenix.CoreUtils.Models;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.CoreUtils.NFFile;
using Nordenix.CoreUtils.NFFile.Models;
using Nordenix.CoreUtils.PowerProcessing;
using Nordenix.CoreUtils.ZScoreProcessing;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Interfaces;
using MelroTor.Data.Entities;
using MelroTor.Persistence.Interfaces;
using MelroTor.Presenter.Interfaces;
using MelroTor.Presenter.Models;
using MelroTor.Presenter.Models.ServiceDtos;
using MelroTor.Scenarios.Document;
using MelroTor.Scenarios.Document.Calculators;
using Zalbezo.Common.Services.DSP;
using Prism.Ioc;

namespace Nordenix.Common.WPF.Services
{
    /// <summary>
    /// Exception that passes its message straight to the base Exception and holds no state of its
    /// own.
    /// </summary>
    public sealed class FacilityAuthorizationDeniedException : Exception
    {
        public FacilityAuthorizationDeniedException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Holds the current document adapter and the state tied to it: the power calculator, the
    /// windowed selection and the marker label filter used each time the processed data is rebuilt.
    /// </summary>
    public class DocumentService : IDocumentService
    {
        /// <summary>
        /// Supplies the montage type, output view and filtering settings that every re-apply reads,
        /// and is updated by the montage-setting paths.
        /// </summary>
        private readonly IDataProcessingService _dataProcessingService;
        /// <summary>
        /// Used only by _getPatient for the database lookup behind the patient-folder methods.
        /// </summary>
        private readonly IPatientService _patientService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly ICommonSettingsService _settingsService;
        /// <summary>
        /// Replaced with a new instance by Reset and with the caller's object by
        /// SetWindowSelection; within this class it is only stored and returned.
        /// </summary>
        private WindowedSelection _windowedSelection;
        /// <summary>
        /// Bound to the adapter it was built with, so Reset creates a new one each time it replaces
        /// the adapter; otherwise the calculator would keep working on the old document.
        /// </summary>
        private PowerAnalysisCalculator _powerAnalysisCalculator;
        public PowerAnalysisCalculator PowerAnalysisCalculator => _powerAnalysisCalculator;

        /// <summary>
        /// Replaced as a whole by Reset; the open and insert methods load new content into the
        /// existing instance.
        /// </summary>
        public NFXDocumentAdapter DocumentAdapter { get; private set; }

        /// <summary>
        /// Marker label indices passed into every SetSeazonedData call. ShowOnlySelectedMarkers
        /// replaces it and ShowAllChannelData empties it, so any later re-apply keeps the last
        /// selection.
        /// </summary>
        private EquatableList<int> _selectedMarkerLabelIndices = new();

        /// <summary>
        /// Services come from ContainerLocator instead of constructor parameters, so the container
        /// must be set up before this class is created.
        /// </summary>
        public DocumentService()
        {
            _dataProcessingService = ContainerLocator.Current.Resolve<IDataProcessingService>();
            _patientService = ContainerLocator.Current.Resolve<IPatientService>();
            _messageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>();
            _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();

            // Reset must run after the services are resolved, because its re-apply step reads the
            // montage and filtering options from _dataProcessingService.
            Reset();
        }

        public NFMarkerLabelList GetMarkers()
        {
            return DocumentAdapter.GetMarkers();
        }

        public NFAnnotations GetAnnotations()
        {
            return DocumentAdapter.GetAnnotations();
        }

        public NFXDocumentAdapter GetDocumentAdapter()
        {
            return DocumentAdapter;
        }

        public void UpdateMarkers(NFMarkerLabelList markers)
        {
            DocumentAdapter.UpdateMarkers(markers);
        }

        public void UpdateDocumentAnnotationIndices(Dictionary<int, int> markerIndexChanges)
        {
            DocumentAdapter.UpdateDocumentAnnotationIndices(markerIndexChanges);
        }

        public void SetPatientInformation(PatientInformation info)
        {
            DocumentAdapter.SetPatientInformation(info);
        }

        public void SetRecordingInformation(RecordingInformation info)
        {
            DocumentAdapter.SetRecordingInformation(info);
        }

        public void SetRecordingInformation(string recordingType, string condition, List<PatientDiagnosisType> diagnosis)
        {
            DocumentAdapter.SetRecordingInformation(recordingType, condition, diagnosis);
        }

        public void SetPersistentObservations(List<PersistentObservationType> observations, List<string> saltBridgeChannels)
        {
            DocumentAdapter.SetPersistentObservations(observations, saltBridgeChannels);
        }


        public bool IsRecordingTimeValid()
        {
            return DocumentAdapter.IsRecordingTimeValid();
        }

        public int GetMarkerIndex(string markerName)
        {
            return DocumentAdapter.GetMarkerIndex(markerName);
        }

        public int GetTotalNumberOfSamples()
        {
            return DocumentAdapter.GetTotalNumberOfSamples();
        }

        public ZScoreCondition GetZScoreCondition()
        {
            return DocumentAdapter.GetZScoreCondition();
        }

        public int SamplingRate => DocumentAdapter.SamplingRate;
        public NFChannelMapInfo ChannelMap => DocumentAdapter.ChannelMap;
        public bool IsQ21Recording => DocumentAdapter.IsQ21Recording;
        public EvaluatedCondition Condition => DocumentAdapter.Condition;
        public string DeviceType => DocumentAdapter.DeviceType;
        public int PatientAgeAtRecording => DocumentAdapter.PatientAgeAtRecording;

        public MultiGraphSubplotInfo GetSubPlotLocations(MontageOptions montageOptions, int channelCount)
        {
            return DocumentAdapter.GetSubPlotLocations(montageOptions, channelCount);
        }

        /// <summary>
        /// With defaultAddViewA false and ChannelMap null, all three views come out false; the
        /// null-conditional reads hide views rather than throw. ViewA is shown when the caller asks
        /// for it, even if the map has no Map19A.
        /// </summary>
        public Dictionary<ChannelViewType, bool> GetChannelViewTypeVisibility(bool defaultAddViewA)
        {
            var visibilities = new Dictionary<ChannelViewType, bool>
            {
                [ChannelViewType.ViewA] = defaultAddViewA || ChannelMap?.Map19A != null,
                [ChannelViewType.ViewB] = ChannelMap?.Map18B is not null,
                [ChannelViewType.ViewAAndB] = ChannelMap?.Map37 is not null
            };

            return visibilities;
        }

        public ViewASurfaceDataModel GetViewASurfaceDataModel()
        {
            return DocumentAdapter.GetViewASurfaceDataModel();
        }

        public void RemoveDocumentAnnotation(NFMarker2 marker)
        {
            DocumentAdapter.RemoveDocumentAnnotation(marker);
        }

        public void ClearAllAnnotations(int? preserveLabelIndex)
        {
            DocumentAdapter.ClearAllAnnotations(preserveLabelIndex);
        }

        public void ClearAnnotationsForLabel(int labelIndex)
        {
            DocumentAdapter.ClearAnnotationsForLabel(labelIndex);
        }

        public NFX2XDFLink GetXDFLink()
        {
            return DocumentAdapter.GetXDFLink();
        }

        public HeartDataModel GetHeartDataModel()
        {
            return DocumentAdapter.GetHeartDataModel();
        }

        public void AddDocumentAnnotation(NFMarker2 marker)
        {
            DocumentAdapter.AddDocumentAnnotation(marker);
        }
        public int HRChannelIndex => DocumentAdapter.HRChannelIndex;
        public bool IsRecordingMode => DocumentAdapter.IsRecordingMode;

        /// <summary>
        /// Starts a blank document: a new adapter, a calculator tied to it, an empty windowed
        /// selection, and processed data rebuilt from the current options. The marker label filter
        /// is left as it was.
        /// </summary>
        public void Reset()
        {
            DocumentAdapter = new NFXDocumentAdapter(new ADSPService());
            _powerAnalysisCalculator = new PowerAnalysisCalculator(DocumentAdapter);
            _windowedSelection = new WindowedSelection();
            ReApplyFilteringAndMontageOptions();
        }

        public virtual void OpenDocumentFromFile(string filePath, out string message)
        {
            OpenDocumentFromFile(filePath, false, out message);
        }

        /// <summary>
        /// The adapter's load result goes back to the caller as message. Visibility is computed
        /// with defaultAddViewA false, so ViewA is picked only when the loaded channel map has
        /// Map19A, and openViewRaw forces ViewRaw.
        /// </summary>
        public virtual void OpenDocumentFromFile(string filePath, bool openViewRaw, out string message)
        {
            message = DocumentAdapter.FromNFXDocumentFilePath(filePath);
            // The calculator is reset here as well as in the re-apply below; the call stays
            // cleared even if the re-apply throws.
            _powerAnalysisCalculator.ResetCalculation();
            ReApplyFilteringAndMontageOptions(true, openViewRaw, GetChannelViewTypeVisibility(false));
        }


        public Dictionary<int, string> GetChannelNames(MontageOutputSetting montageOutputSetting)
        {
            return DocumentAdapter.GetChannelNames(_dataProcessingService.MontageOptions.MontageType, montageOutputSetting);
        }

        public void SetChannelInfo(MontageOutputSetting montageOutputSetting)
        {
            DocumentAdapter.SetChannelInfo(montageOutputSetting);
        }

        public void SetChannelInfo(List<string> channels)
        {
            DocumentAdapter.SetChannelInfo(channels);
        }

        public string GetFilePath()
        {
            return DocumentAdapter.GetFilePath;
        }

        public int GetTotalTimeLength()
        {
            return DocumentAdapter.GetTotalTimeLength();
        }

        /// <summary>
        /// Has three early exits. A cancelled token returns null, a spectrum that is not yet
        /// computed throws, and an age of zero or less returns a RecordingError result. Otherwise
        /// it packs spectrum, absolute power and ratios with patient and recording details into an
        /// Evaluation and returns its result.
        /// </summary>
        public EvaluationResult Evaluate(CancellationTokenSource cts)
        {
            if (cts is not null && cts.IsCancellationRequested)
                return null;
            if (!_powerAnalysisCalculator.IsLatestAnalysisSpectrumComputed())
                throw new Exception("Calculate the spectrum before running the evaluation");

            if (PatientAgeAtRecording <= 0) // Evaluation was run but the patient age hadn't been set - make assumption that evaluation had been skipped
                return new EvaluationResult { ResultType = EvaluationGeneralResultType.RecordingError };

            var patient = new EvaluatedPatient { AgeAtRecording = PatientAgeAtRecording };
            // All three values come from the same latest calculation, which the check above
            // requires to exist.
            var spectrumData = _powerAnalysisCalculator.GetSpectrum();
            var absolutePower = _powerAnalysisCalculator.GetAbsolutePower();
            var relativePower = _powerAnalysisCalculator.GetPowerRatios();
            var evaluationData = new EvaluationData
            {
                Spectrum = spectrumData,
                AbsolutePower = absolutePower,
                RelativePower = relativePower
            };

            // Channel labels are taken from the view the spectrum was computed in, with HR left
            // out, so the label list covers the spectrum's channels and not an HR channel.
            var channelNames = GetChannelNames(new MontageOutputSetting
            {
                OutputView = spectrumData.ChannelView,
                IncludeHR = false
            });
            var recording = new EvaluatedRecording
            {
                ChannelLabels = channelNames.Values.ToList(),
                Condition = DocumentAdapter.GetRecordingInformation().EyesOpenClosed
            };

            var evaluation = new Evaluation(evaluationData, patient, recording);
            return evaluation.Evaluate(cts);
        }

        public void SetDefaultsInSummary()
        {
            DocumentAdapter.SetDefaultsInSummary();
        }
        
        public NFXDocumentSaveStatus CanSaveDocument()
        {
            return DocumentAdapter.CanSave();
        }

        public SaveStatus AnyChangeToBeSaved()
        {
            return DocumentAdapter.AnyChangeToBeSaved();
        }

        public NFXDocumentSaveStatus SaveDocument(string filePath)
        {
            return DocumentAdapter.ToFile(filePath);
        }

        public Result CheckPatientInfoAndRecordingInfo()
        {
            return DocumentAdapter.CheckPatientInfoAndRecordingInfo();
        }

        public Result ExportToEDF(NFXExportSettings setting)
        {
            return DocumentAdapter.ExportToEDF(setting);
        }


        public Result ExportToXDF(NFXExportSettings setting)
        {
            return DocumentAdapter.ExportToXDF(setting);
        }

        public Result RawExportToXDF(NFXExportSettings setting)
        {
            return DocumentAdapter.RawExportToXDF(setting);
        }

        public Result ExportAsNfeNfb(NFXExportSettings setting)
        {
            return DocumentAdapter.ExportAsNfeNfb(setting);
        }

        public RecordingInformation GetRecordingInformation()
        {
            return DocumentAdapter.GetRecordingInformation();
        }

        public MediaDefinitionList GetMediaDefinitions()
        {
            return DocumentAdapter.GetMediaDefinitions();
        }

        public PatientInformation GetPatientInformation()
        {
            return DocumentAdapter.GetPatientInformation();
        }

        public void AddMediaDefinition(MediaDefinition mediaDefinition)
        {
            DocumentAdapter.AddMediaDefinition(mediaDefinition);
        }

        public void UpdateMediaDefinition(MediaDefinition mediaDefinition)
        {
            DocumentAdapter.UpdateMediaDefinition(mediaDefinition);
        }

        public void RemoveMediaDefinition(string path)
        {
            DocumentAdapter.RemoveMediaDefinition(path);
        }

        public void RefreshCleanMarkerColor()
        {
            DocumentAdapter.RefreshCleanMarkerColor();
        }

        public void RefreshPredefinedMarkerColor(string markerName, string newColor)
        {
            DocumentAdapter.RefreshPredefinedMarkerColor(markerName, newColor);
        }

        /// <summary>
        /// Patient information is read before the temporary file is loaded and written back
        /// afterwards, so details entered before recording are carried into the loaded document. HR
        /// is kept in the processed data only when the loaded document reports an HR channel index
        /// of zero or more. The calculator is reset at the end because the data has changed.
        /// </summary>
        public void InsertRecordingData(RecordingInitialData initialData)
        {
            var patientInfo = GetPatientInformation();
            DocumentAdapter.FromNFXDocumentFilePath(initialData.TempFilePath);
            SetPatientInformation(patientInfo);
            DocumentAdapter.SetOptionsForNewRecording();
            ReApplyFilteringAndMontageOptions(DocumentAdapter.HRChannelIndex >= 0);
            DocumentAdapter.InsertRecordingInformation(initialData.RecordingTime, initialData.DeviceType, initialData.DeviceSerialNumber);
            _powerAnalysisCalculator.ResetCalculation();
        }

        public bool IsDataFlipped()
        {
            return DocumentAdapter.IsDataFlipped();
        }

        public List<double[]> GetRawData()
        {
            return GetRawData(true);
        }

        /// <summary>
        /// HR is included only when requested and the channel map has an HR index of zero or more.
        /// If ChannelMap is null, the lifted comparison null &gt;= 0 is false, so HR is left out.
        /// </summary>
        public List<double[]> GetRawData(bool includeHR)
        {
            return DocumentAdapter.GetSeazonedData(includeHR && DocumentAdapter.ChannelMap?.HRChannelIndex >= 0);
        }

        public double[] GetHeartData()
        {
            return DocumentAdapter.GetHeartData();
        }

        /// <summary>
        /// With openFile false this is only a plain re-apply. With openFile true the output view is
        /// chosen first, and openViewRaw passes null visibilities so ViewRaw is selected.
        /// </summary>
        public void ReApplyFilteringAndMontageOptions(bool openFile, bool openViewRaw, Dictionary<ChannelViewType, bool> channelViewTypeVisibilities)
        {
            if (openFile)
            {
                SetMontageOptions(openViewRaw ? null : channelViewTypeVisibilities);
            }

            ReApplyFilteringAndMontageOptions();
        }

        /// <summary>
        /// Given NFX Document's internal states, only updates seazoned data based on 
        /// the current Montage and Filtering options
        /// </summary>
        public void ReApplyFilteringAndMontageOptions(bool includeHR)
        {
            // Update DataProcessing Montage Options to include HR option
            _dataProcessingService.SetMontageOptions(new MontageOptions
            {
                MontageType = _dataProcessingService.MontageOptions.MontageType,
                OutputSetting = new MontageOutputSetting
                {
                    OutputView = _dataProcessingService.MontageOptions.OutputSetting.OutputView,
                    IncludeHR = includeHR
                }
            });

            // Runs after the options are replaced, so the new IncludeHR value is what the rebuilt
            // data and the adapter see.
            ReApplyFilteringAndMontageOptions();
        }

        /// <summary>
        /// Rebuilds the adapter's processed data from the data-processing service's current
        /// filtering and montage settings plus the stored marker label filter. The calculator is
        /// then reset, so Evaluate throws until the spectrum is calculated again.
        /// </summary>
        public void ReApplyFilteringAndMontageOptions()
        {
            var options = _dataProcessingService.GetFilteringAndMontageOptions();

            var seazonedDataOptions = new SeazonedDataOptions()
            {
                FilteringOptions = options.FilteringSettings,
                MontageSettings = options.MontageSettings,
                MarkerLabelIndices = _selectedMarkerLabelIndices
            };

            DocumentAdapter.SetSeazonedData(seazonedDataOptions);
            _powerAnalysisCalculator.ResetCalculation();
        }

        /// <summary>
        /// Chooses the output view when a file is opened. ViewAAndB wins over ViewA, and ViewRaw is used
        /// when neither is visible or the visibilities are null. HR is included only when the
        /// document has an HR channel.
        /// </summary>
        private void SetMontageOptions(Dictionary<ChannelViewType, bool> channelViewTypeVisibilities)
        {
            // Despite the name, this holds the full current options; only its MontageType is
            // carried into the new options below.
            var montageType = _dataProcessingService.MontageOptions;

            // Default view, kept when visibilities are null or neither ViewAAndB nor ViewA is
            // marked visible.
            var viewA = ChannelViewType.ViewRaw;

            // HR is taken from the document itself, not from the existing IncludeHR option, so
            // opening a file without HR turns the option off.
            var includeHR = DocumentAdapter.HRChannelIndex >= 0;
            if (channelViewTypeVisibilities is not null)
            {
                // Example: {ViewA: true, ViewB: true, ViewAAndB: false} picks ViewA, while a map
                // where only ViewB is true ends with ViewRaw, because ViewB is never chosen here.
                if (channelViewTypeVisibilities.TryGetValue(ChannelViewType.ViewAAndB, out var viewB19Visibility) && viewB19Visibility)
                    viewA = ChannelViewType.ViewAAndB;
                else if (channelViewTypeVisibilities.TryGetValue(ChannelViewType.ViewA, out var viewAVisibility) && viewAVisibility)
                    viewA = ChannelViewType.ViewA;
            }

            var outputSetting = new MontageOutputSetting()
            {
                OutputView = viewA,
                IncludeHR = includeHR
            };

            var options = new MontageOptions
                {
                    MontageType = montageType.MontageType,
                    OutputSetting = outputSetting                    
                };

            _dataProcessingService.SetMontageOptions(options);
        }

        /// <summary>
        /// Unlike the re-apply path, this asks the adapter to build marker-only data directly and
        /// returns the boundary indices it reports. Storing the indices afterwards makes later
        /// re-applies keep the same selection. The method returns true on every path that does not
        /// throw.
        /// </summary>
        public bool ShowOnlySelectedMarkers(EquatableList<int> markerLabelIndices, out List<MarkerBoundaryIndiceModel> boundaryIndices)
        {
            var options = _dataProcessingService.GetFilteringAndMontageOptions();

            DocumentAdapter.UseOnlySelectedMarkersData(_dataProcessingService.MontageOptions, markerLabelIndices, out boundaryIndices, options.FilteringSettings);
            _selectedMarkerLabelIndices = markerLabelIndices;
            _powerAnalysisCalculator.ResetCalculation();
            
            return true;
        }

        /// <summary>
        /// Clearing the filter before re-applying rebuilds the data with no marker selection and
        /// resets the calculator.
        /// </summary>
        public void ShowAllChannelData()
        {
            _selectedMarkerLabelIndices = new EquatableList<int>();
            ReApplyFilteringAndMontageOptions();
        }

        public void SetWindowSelection(WindowedSelection selection)
        {
            _windowedSelection = selection;
        }

        public WindowedSelection GetWindowedSelection()
        {
            return _windowedSelection;
        }
        public void FlipData()
        {
            DocumentAdapter.FlipData();
        }

        /// <summary>
        /// Matches on exact first name, last name and birth date. Any database error is shown in a
        /// message box and turned into null, so callers treat a failed lookup the same as no
        /// matching patient.
        /// </summary>
        private async Task<Patient> _getPatient(PatientInformation patient)
        {
            Patient dbPatient = null;
            try
            {
                dbPatient = await _patientService.GetAsync(x =>
                    x.FirstName == patient.FirstName && x.LastName == patient.LastName && x.BirthDate == patient.DateOfBirth);
            }
            catch (Exception ex)
            {
                _messageBoxService.ShowError(ex.Message, "Database Access Error");
            }
            return dbPatient;
        }

        /// <summary>
        /// Returns the patient's folder path and creates it if missing, or null when no patient is
        /// found or creation fails, in which case the error is also shown and logged.
        /// </summary>
        public async Task<string> GetDBPatientDirectoryInformation()
        {
            var nfPatient = DocumentAdapter.GetPatientInformation();
            var dbPatient = await _getPatient(nfPatient);
            if (dbPatient == null)
                return null;

            // The id is zero-padded to five digits, so 42 becomes "00042", and that string is
            // placed into the configured folder name format. Ids longer than five digits keep all
            // their digits.
            var patientId = $"{dbPatient.Id:d5}";
            var patientFolderName = string.Format(_settingsService.PatientFolderName, patientId);

            // Determine the path using _settingsService.WorkspacePath and dir name

            var directoryPath = _settingsService.WorkspacePath + "\\" + patientFolderName;

            // Check if the directory exists
            if (!Directory.Exists(directoryPath))
            {
                // Try and create it
                try
                {
                    Directory.CreateDirectory(directoryPath);
                }
                catch (Exception ex)
                {
                    _messageBoxService.ShowError("Failed to Create patient directory under " + directoryPath + "  Please check folder access privileges for the current user.");
                    await NordenixLogHelper.LogForDiagnosticsAsync(ex, "GetDBPatientDirectoryInformation Error");
                    return null;
                }
            }

            return directoryPath;
        }

        /// <summary>
        /// Finds or creates the patient folder as above, then moves the recording into it under its
        /// existing file name. Returns the new path, or null after showing a message when the
        /// patient is not found, the folder cannot be created, or the move fails.
        /// </summary>
        public async Task<string> MoveRecordingFileToPatientFolder(string currentRecordingFilePath)
        {
            var nfPatient = DocumentAdapter.GetPatientInformation();
            Patient dbPatient = null;

            dbPatient = await _getPatient(nfPatient);
            if (dbPatient == null)
                return null;

            var patientId = $"{dbPatient.Id:d5}";

            var patientFolderName = string.Format(_settingsService.PatientFolderName, patientId);

            // Determine the path using _settingsService.WorkspacePath and dir name

            var directoryPath = _settingsService.WorkspacePath + "\\" + patientFolderName;

            // Check if the directory exists
            if (!Directory.Exists(directoryPath))
            {
                // Try and create it
                try
                {
                    Directory.CreateDirectory(directoryPath);
                }
                catch (Exception)
                {
                    ContainerLocator.Current.Resolve<IMessageBoxService>().ShowError("Failed to Create patient directory under " + directoryPath + "  Please check folder access priliviges for the current user.");
                    return null;
                }
            }

            var filename = new FileInfo(currentRecordingFilePath).Name;
            var newFilePath = Path.Combine(directoryPath, filename);

            // Move the file to the correct folder!
            try
            {
                // File.Move with two arguments fails when a file of that name already exists at
                // the destination; that lands in the catch below and returns null.
                File.Move(currentRecordingFilePath, newFilePath);
            }
            catch (Exception)
            {
                _messageBoxService.ShowError("Failed to move the file to: " + newFilePath + "  Please check folder access privileges for the current user.");
                return null;
            }

            return newFilePath;
        }

        /// <summary>
        /// Moves each media file into folderPath one at a time. A failed move shows a message and
        /// leaves that entry's FilePath unchanged, so the list written back at the end can hold
        /// both moved and unmoved paths.
        /// </summary>
        public void MoveMediaDefinitionsToFolder(string folderPath)
        {
            var mediaDefs = DocumentAdapter.GetMediaDefinitions();
            foreach (var mediaDef in mediaDefs)
            {
                // Move files
                try
                {
                    var newPath = Path.Combine(folderPath, Path.GetFileName(mediaDef.FilePath));
                    File.Move(mediaDef.FilePath, newPath);
                    mediaDef.FilePath = newPath;
                }
                catch (Exception)
                {
                    _messageBoxService.ShowError("move failed.");
                }
            }
            // Written back after the loop so the document records the new paths of every file that
            // moved.
            DocumentAdapter.SetMediaDefinition(mediaDefs);
        }

        /// <summary>
        /// Returns a prompt only when the recording sits outside the patient's folder. It returns
        /// null both when no patient is found and when the file is already in that folder, so
        /// callers cannot tell those two cases apart from the result.
        /// </summary>
        public async Task<string> RecordingIsInPatientFolder(string currentRecordingFilePath)
        {
            var nfPatient = DocumentAdapter.GetPatientInformation();
            Patient dbPatient = null;

            dbPatient = await _getPatient(nfPatient);
            if (dbPatient == null)
                return null;

            var patientId = $"{dbPatient.Id:d5}";

            var patientFolderName = string.Format(_settingsService.PatientFolderName, patientId);

            // Determine the path using _settingsService.WorkspacePath and dir name

            var directoryPath = _settingsService.WorkspacePath + "\\" + patientFolderName;

            var currentDirectory = new FileInfo(currentRecordingFilePath).Directory.FullName;
            var directoryPathInfo = new DirectoryInfo(directoryPath);
            var currentDirInfo = new DirectoryInfo(currentDirectory);

            // Do not ask if the directory which has the file IS the patient file folder
            if (directoryPathInfo.FullName == currentDirInfo.FullName)
            {
                return null;
            }

            // TrimEnd drops the trailing space when the last name is empty, so a first name of Ann
            // gives "Ann's patient folder".
            return "Do you want to move this file under " + (nfPatient.FirstName + " " + nfPatient.LastName).TrimEnd() + "'s patient folder?";
        }

        public List<ProtocolStatistics> GetFeedbackData()
        {
            return DocumentAdapter.GetFeedbackData();
        }

        public NFBProtocol GetNFBProtocol()
        {
            return DocumentAdapter.GetNFBProtocol();
        }
    }
}
