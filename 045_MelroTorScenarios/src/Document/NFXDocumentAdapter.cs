/*
 * Wraps one NFX recording document and gives the rest of the scenario code a single place to load
 * it, read and edit its patient, recording, media and marker information, and save or export it. A
 * new adapter holds an empty document and stays in recording mode until FromNFXDocumentFilePath
 * swaps in a document read from disk and caches its raw chunk data. Processed signal data is
 * computed on demand by SetSeazonedData, which montages, filters, optionally restricts to marker
 * ranges and optionally sign-flips the channels, then stores the result with its options in
 * _seazonedData. The getters for processed data, the view-A surface model and the flip toggle all
 * read that cached result, so SetSeazonedData must have run before any of them. Marker labels live
 * in the document summary, and annotations refer to them by label index, so relabelling or
 * deleting labels must be followed by UpdateDocumentAnnotationIndices.
 */
using Nordenix.CoreUtils.NFFile;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using global::Zalbezo.CoreUtils.Recording;
using System;
using System.Collections.Generic;
using System.Linq;
using Nordenix.CoreUtils.DataProcessing;
using System.IO;
using Nordenix.CoreUtils.Models;
using Nordenix.CoreUtils.NFFile.Models;
using MelroTor.Scenarios.Document.Calculators;
using Zalbezo.Common.DataTypes.Results;
using Nordenix.Common.CascadeProcessing;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.XDF;
using System.Text;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Enums;
using System.Threading.Tasks;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.CoreUtils.EEGProcessing.Montage;
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.CoreUtils.SignalProcessing.Filters;
using Zalbezo.CoreUtils.Interfaces;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.CoreUtils.Controllers;

namespace MelroTor.Scenarios.Document
{
    /// <summary>
    /// Every member reads or writes the single document held in _nfxDocument, so loading a file
    /// replaces all state seen by earlier callers.
    /// </summary>
    public class NFXDocumentAdapter
    {
        private NFXDocument _nfxDocument;
        /// <summary>
        /// Per-channel raw sample arrays of the current chunk, set only when a file is loaded; it
        /// stays null in recording mode, which makes GetHeartData return null.
        /// </summary>
        private List<double[]> _chunkData;
        private string _filePath;
        /// <summary>
        /// Last processed result together with the options that produced it; null until
        /// SetSeazonedData runs, and members that dereference it need that call first.
        /// </summary>
        private SeazonedData _seazonedData;
        private readonly IDSPServices _imCoderDSPServices;

        public NFXDocumentAdapter(IDSPServices imCoderDSPServices)
        {
            _imCoderDSPServices = imCoderDSPServices;
            _nfxDocument = new NFXDocument();
            // Until a file is loaded the adapter counts as recording a new session, which makes
            // AnyChangeToBeSaved report DoNotSave.
            IsRecordingMode = true;
        }

        /// <summary>
        /// Passed to the document reader during file loading so read errors reach diagnostics
        /// logging under one fixed tag; throwInDebugMode asks that helper to rethrow in debug
        /// builds.
        /// </summary>
        private class NordenixLogger : INordenixLogger
        {
            public async Task LogException(Exception ex)
            {
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "NFXDocumentAdapterError", throwInDebugMode: true);
            }
        }

        public int PatientAgeAtRecording => _nfxDocument.DocumentSummary.PatientAgeAtRecording;

        public NFX2XDFLink GetXDFLink() => _nfxDocument.GetXDFLink();

        public bool IsQ21Recording => _nfxDocument.DocumentSummary.RecordingInfo?.IsQ21() ?? false;
        /// <summary>
        /// Falls back to the literal "Unknown" when either the summary or its recording info is
        /// missing.
        /// </summary>
        public string DeviceType => _nfxDocument.DocumentSummary?.RecordingInfo?.DeviceType ?? "Unknown";
        public EvaluatedCondition Condition => _nfxDocument.DocumentSummary.RecordingInfo?.ConditionType ?? EvaluatedCondition.Unknown;

        /// <summary>
        /// Loads the document, pulls all recording and feedback data into memory, caches the
        /// current chunk, leaves recording mode and repairs media links. Returns a human-readable
        /// report of media problems, which is empty when every media file was found. Throws when
        /// the file has no recording data, after _nfxDocument has already been replaced.
        /// </summary>
        public string FromNFXDocumentFilePath(string filePath)
        {
            NordenixDocumentReader reader = new NordenixDocumentReader(nordenixLogger: new NordenixLogger());
            _nfxDocument = reader.CreateFromFilePath(filePath);
            if (_nfxDocument.RecordingData == null)
            {
                throw ExceptionHelper.CreateNFException("There is no recording data. File is:" + filePath);

            }
            _nfxDocument.RecordingData.LoadAllData();
            _nfxDocument.FeedbackStats?.LoadAllData();
            // The cached chunk is what GetHeartData indexes by HRChannelIndex.
            _chunkData = _nfxDocument.RecordingData.CurrentChunk.GetData();
            IsRecordingMode = false;
            _filePath = filePath;
            string missingData = string.Empty;
            if (_nfxDocument.DocumentSummary.MediaDefinitions is { Count: > 0 })
            {
                List<MediaDefinition> removingMediadefinitions = new List<MediaDefinition>();
                foreach (var mediaDefinition in _nfxDocument.DocumentSummary.MediaDefinitions)
                {
                    string mediaDefinitionVideoPath = mediaDefinition.FilePath;
                    // A missing media file is looked for by file name in the folder containing the
                    // document, e.g. a stored path that no longer exists is retried as the same
                    // file name beside the loaded .nfx file.
                    if (!File.Exists(mediaDefinitionVideoPath))
                    {
                        string videoFileName = Path.GetFileName(mediaDefinitionVideoPath);
                        string upperFolder = Directory.GetParent(filePath)
                            .FullName;
                        string newPath = Path.Combine(upperFolder, videoFileName);
                        if (File.Exists(newPath))
                        {
                            mediaDefinition.FilePath = newPath;
                            missingData += videoFileName + " video not found in the original folder, " +
                                "but i found it in the recording folder. I have updated the video folder path. ";
                        }
                        else
                        {
                            // Removal is deferred to the loop below because removing from
                            // MediaDefinitions while enumerating it would invalidate the
                            // enumerator.
                            removingMediadefinitions.Add(mediaDefinition);
                            missingData += videoFileName + " video not found in the original and the recording folder. " +
                                "Video won't be available and i have removed it from media definitions. ";
                        }
                    }
                }
                foreach (MediaDefinition md in removingMediadefinitions)
                {
                    _nfxDocument.DocumentSummary.MediaDefinitions.Remove(md);
                }
            }
            return missingData;
        }

        /// <summary>
        /// Counts the samples covered by the "Clean" marker label for the given montage, returning
        /// 0 when no clean markers exist. It does this by temporarily rebuilding _seazonedData with
        /// default filtering and only the clean label, then measuring the first channel. The
        /// earlier options are reapplied afterwards, which recomputes the data rather than
        /// restoring the old arrays; when there were no earlier options, the clean-only data stays
        /// cached.
        /// </summary>
        public int GetCleanDataLength(MontageOptions montageOptions)
        {
            SeazonedDataOptions personalConfig = _seazonedData?.Options;
            // GetMarkers also installs the default label list when the summary has none, so
            // FindIndex below searches a populated list.
            NFMarkerLabelList markers = GetMarkers();
            bool hasLabel = HasMarkerData(new NFMarkerLabel { Name = "Clean" });
            if (!hasLabel)
            {
                return 0;
            }
            // The index is the label's position in the marker label list, which is how annotations
            // refer to labels.
            EquatableList<int> indices = [markers.FindIndex(m => m.Name.Equals("Clean"))];
            SetSeazonedData(new SeazonedDataOptions
            {
                FilteringOptions = BasicFilteringOptions.DefaultOptions(),
                MontageSettings = montageOptions,
                MarkerLabelIndices = hasLabel ? indices : null
            });
            int cleanDataLength = GetSeazonedData(false)[0].Length;
            if (personalConfig != null)
            {
                SetSeazonedData(personalConfig);
            }
            return cleanDataLength;
        }

        /// <summary>
        /// Uses its own reader and touches no instance state, so it can read recording info from
        /// any file without loading its signal data into this adapter.
        /// </summary>
        public static RecordingInformation GetRecordingInformationFromNFXDocumentFilePath(string filePath)
        {
            NordenixDocumentReader reader = new NordenixDocumentReader();
            NFXDocument nfxDocument = reader.CreateFromFilePath(filePath);
            return nfxDocument.DocumentSummary.RecordingInfo;
        }

        /// <summary>
        /// Prefers the path recorded inside the recording data and falls back to the path this
        /// adapter loaded from, which is null for an adapter that never loaded a file.
        /// </summary>
        public string GetFilePath
        {
            get
            {
                if (!string.IsNullOrEmpty(_nfxDocument.RecordingData.FilePath))
                {
                    return _nfxDocument.RecordingData.FilePath;
                }
                else
                {
                    return _filePath;
                }
            }
        }
        public void SetOptionsForNewRecording() => _nfxDocument.ResetLatestSavedSummary();
        public void SetDefaultsInSummary() => _nfxDocument.SetDefaultsInSummary();
        public NFXDocumentSaveStatus CanSave() => _nfxDocument.CanSave();
        public NFXDocumentSaveStatus ToFile(string filePath) => NordenixDocumentReader.SaveNFXDocument(_nfxDocument, filePath);

        /// <summary>
        /// Builds one message listing every missing or invalid summary field. IsSuccessful is
        /// decided before the default date-of-birth check, so a default date of birth alone still
        /// succeeds but turns the message into a confirmation question. For example, with all
        /// fields valid and a date of birth of 1 Jan 2000, the result is successful and its
        /// Information ends with "Are you sure to continue?".
        /// </summary>
        public Result CheckPatientInfoAndRecordingInfo()
        {
            Result res = new Result { Information = string.Empty };
            if (_nfxDocument.DocumentSummary == null)
            {
                res.Information += "Document summary is Empty. ";
                // With no summary there is nothing else to check, so the result is returned
                // unsuccessful right away.
                return res;
            }
            if (_nfxDocument.DocumentSummary.PatientInfo == null)
            {
                res.Information += "Patient is not assigned. ";
            }
            if (_nfxDocument.DocumentSummary.RecordingInfo == null || _nfxDocument.DocumentSummary.RecordingInfo.ConditionType == EvaluatedCondition.Unknown)
            {
                res.Information += "Condition is unknown. ";
            }
            if (_nfxDocument.DocumentSummary.RecordingInfo != null && !_nfxDocument.DocumentSummary.RecordingInfo.IsRecordingTimeValid())
            {
                res.Information += "Recording Date is not valid. ";
            }
            if (_nfxDocument.DocumentSummary.PatientInfo != null && !_nfxDocument.DocumentSummary.PatientInfo.IsDOBValid())
            {
                res.Information += "Patient Date of Birth is not valid. ";
            }
            if (res.Information.IsNullOrEmpty())
            {
                res.IsSuccessful = true;
            }
            if (_nfxDocument.DocumentSummary.PatientInfo != null && _nfxDocument.DocumentSummary.PatientInfo.DateOfBirth.Equals(new DateTime(2000, 1, 1)))
            {
                res.Information += "Patient Date of Birth is set to default date(1.01.2000). ";
            }
            // Unsuccessful results get the instruction to fix the dashboard; successful ones get
            // the question only when a warning was added.
            if (!res.IsSuccessful)
            {
                res.Information += "Please set the missing or invalid informations on recording dashboard. ";

            }
            else if (!res.Information.IsNullOrEmpty())
            {
                res.Information += "Are you sure to continue?";
            }
            return res;
        }

        public int HRChannelIndex
        {
            // Yields -1 when no channel map exists, which GetHeartData treats as "no heart
            // channel".
            get => _nfxDocument.ChannelMapInfo?.HRChannelIndex ?? -1;
        }

        public bool IsRecordingMode { get; private set; }
        public NFChannelMapInfo ChannelMap => _nfxDocument.ChannelMapInfo;
        public RecordingInformation GetRecordingInformation() => _nfxDocument.DocumentSummary.RecordingInfo;

        public MediaDefinitionList GetMediaDefinitions() => _nfxDocument.DocumentSummary.MediaDefinitions;

        /// <summary>
        /// Loads the whole file into this adapter as a side effect, replacing the current document,
        /// before reading the patient.
        /// </summary>
        public PatientInformation GetPatientInformation(string filePath)
        {
            FromNFXDocumentFilePath(filePath);
            return GetPatientInformation();
        }

        public PatientInformation GetPatientInformation() => _nfxDocument.DocumentSummary.PatientInfo;

        public void AddMediaDefinition(MediaDefinition mediaDefinition)
        {
            if (_nfxDocument.DocumentSummary.MediaDefinitions == null)
            {
                _nfxDocument.DocumentSummary.MediaDefinitions = new MediaDefinitionList();
            }
            _nfxDocument.DocumentSummary.MediaDefinitions.Add(mediaDefinition);
        }

        public void UpdateMediaDefinition(MediaDefinition mediaDefinitionToUpdate)
        {
            // Matches on FilePath only, so an entry's path cannot be changed here; only Offset and
            // Name are copied, and an unmatched definition is ignored.
            MediaDefinition md = _nfxDocument.DocumentSummary.MediaDefinitions.Where(md => md.FilePath.Equals(mediaDefinitionToUpdate.FilePath)).FirstOrDefault();
            if (md == null)
            {
                return;
            }
            md.Offset = mediaDefinitionToUpdate.Offset;
            md.Name = mediaDefinitionToUpdate.Name;
        }

        public void RemoveMediaDefinition(string path)
        {
            if (_nfxDocument.DocumentSummary.MediaDefinitions == null)
            {
                return;
            }
            // Removes every entry with that exact path, so duplicates are removed together.
            _nfxDocument.DocumentSummary.MediaDefinitions.RemoveAll(md => md.FilePath.Equals(path));
        }

        public Result ExportToEDF(NFXExportSettings settings) => _nfxDocument.ExportToEDF(settings, _imCoderDSPServices);
        public Result ExportToXDF(NFXExportSettings settings) => _nfxDocument.ExportToXDF(settings, _imCoderDSPServices);
        public Result RawExportToXDF(NFXExportSettings settings) => _nfxDocument.RawExportToXDF(settings);

        /// <summary>
        /// Writes the export data as single-precision channels with optional patient metadata to
        /// settings.FilePath. Any exception is caught and returned in the result instead of thrown,
        /// and IsSuccessful is set only after the file has been written.
        /// </summary>
        public Result ExportAsNfeNfb(NFXExportSettings settings)
        {
            Result res = new Result();
            try
            {
                PatientInformation patientInfo = GetPatientInformation();
                NfBMetaData metaData = new NfBMetaData();
                if (patientInfo != null)
                {
                    metaData.PatientId = patientInfo.PatientId;
                    metaData.PatientName = patientInfo.FirstName + " " + patientInfo.LastName;
                    metaData.Sex = patientInfo.Gender;
                    metaData.DOB = patientInfo.DateOfBirth;
                    metaData.Handedness = patientInfo.Handedness;
                    metaData.Ethnicity = patientInfo.Ethnicity;
                }

                var exportedData = GetDataForExport(settings, _imCoderDSPServices);
                // Each sample is narrowed from double to float, so precision beyond single
                // precision is lost in this format.
                List<float[]> data = exportedData.Data.Select(x => x.Select(y => (float)y).ToArray()).ToList();
                NfeOrNfbFile nfbFile = new NfeOrNfbFile
                {
                    Data = data,
                    MetaData = metaData
                };

                nfbFile.ToFile(settings.FilePath);
                res.IsSuccessful = true;
            }
            catch (Exception ex)
            {
                res.Exception = ex;
            }
            return res;
        }

        public void SetPatientInformation(PatientInformation info) => _nfxDocument.DocumentSummary.PatientInfo = info;

        public void SetRecordingInformation(RecordingInformation info) => _nfxDocument.DocumentSummary.RecordingInfo = info;

        /// <summary>
        /// Edits the existing recording info in place, so the summary must already have one.
        /// </summary>
        public void SetRecordingInformation(string recordingType, string condition, List<PatientDiagnosisType> diagnosis)
        {
            RecordingInformation recordingInfo = _nfxDocument.DocumentSummary.RecordingInfo;
            recordingInfo.RecordingType = recordingType;
            recordingInfo.EyesOpenClosed = condition;
            recordingInfo.DiagnosisList = diagnosis;
        }

        public void SetPersistentObservations(List<PersistentObservationType> observations,
            List<string> saltBridgeChannels)
        {
            RecordingInformation recordingInfo = _nfxDocument.DocumentSummary.RecordingInfo;
            // Null inputs are stored as empty lists, so readers of these fields get an empty list
            // instead of null.
            recordingInfo.PersistentObservations = observations ?? new List<PersistentObservationType>();
            recordingInfo.SaltBridgeChannels = saltBridgeChannels ?? new List<string>();
        }

        public void SetCondition(EvaluatedCondition condition)
        {
            // Only EyesClosed maps to the closed text; every other condition, including Unknown,
            // is written as eyes open.
            _nfxDocument.DocumentSummary.RecordingInfo.EyesOpenClosed = condition == EvaluatedCondition.EyesClosed
                ? "Eyes Closed "
                : "Eyes Open";
        }

        public void InsertRecordingInformation(DateTime recordingTime, string deviceType, string deviceSerialNumber)
        {
            _nfxDocument.InsertRecordingInformation(recordingTime, deviceType, deviceSerialNumber);
        }

        /// <summary>
        /// A session still being recorded is never reported as needing a save.
        /// </summary>
        public SaveStatus AnyChangeToBeSaved() => IsRecordingMode ? SaveStatus.DoNotSave : _nfxDocument.AnyChangeToBeSaved();
        public int GetTotalTimeLength() => _nfxDocument.RecordingData?.MetaData.TotalTimeLength ?? 0;

        public void ResetLatestSaves() => _nfxDocument.ResetLatestSaves();

        /// <summary>
        /// Uses the first channel's rate as the rate of the whole recording, with 256 as the
        /// fallback when no recording data is loaded.
        /// </summary>
        public int SamplingRate
        {
            get
            {
                if (_nfxDocument.RecordingData != null)
                {
                    return _nfxDocument.RecordingData.MetaData.ChannelInfos[0].SamplingRateInt;
                }
                else
                {
                    return 256;
                }
            }
        }
        /// <summary>
        /// Uses the first feedback channel's rate, with a fixed fallback when no feedback
        /// statistics are loaded.
        /// </summary>
        public double FeedbackSamplingRate
        {
            get
            {
                if (_nfxDocument.FeedbackStats != null)
                {
                    return _nfxDocument.FeedbackStats.MetaData.ChannelInfos[0].SamplingRate;
                }
                else
                {
                    return 21.333333333333332;
                }
            }
        }

        /// <summary>
        /// Counts samples in the first channel of the current chunk, and returns 0 instead of
        /// throwing when any link in that chain is missing.
        /// </summary>
        public int GetTotalNumberOfSamples()
        {
            if (_nfxDocument == null || _nfxDocument.RecordingData == null || _nfxDocument.RecordingData.CurrentChunk == null)
            {
                return 0;
            }
            return _nfxDocument.RecordingData.CurrentChunk.Channels[0].Data.Length;
        }
        public int GetRawChannelCount() => _nfxDocument.RecordingData.CurrentChunk.Channels.Count;
        public Nordenix.CoreUtils.ZScoreProcessing.ZScoreCondition GetZScoreCondition() => ConditionHelper.ConvertToZScoreCondition(Condition);
        public NFAnnotations GetAnnotations() => _nfxDocument.DocumentAnnotations;

        /// <summary>
        /// Replaces a null or empty label list with the defaults and stores it in the summary, so
        /// calling this getter can modify the document.
        /// </summary>
        public NFMarkerLabelList GetMarkers()
        {
            if (_nfxDocument.DocumentSummary.MarkerLabels == null || (!_nfxDocument.DocumentSummary.MarkerLabels.Any()))
            {
                _nfxDocument.DocumentSummary.MarkerLabels = NFMarkerLabelList.GetDefaultMarkerLabelList();
            }
            return _nfxDocument.DocumentSummary.MarkerLabels;
        }
        /// <summary>
        /// Returns -1 when no label has that exact, case-sensitive name.
        /// </summary>
        public int GetMarkerIndex(string markerName) => GetMarkers().FindIndex(x => x.Name == markerName);
        public NFAnnotations Annotations => _nfxDocument.DocumentAnnotations;

        /// <summary>
        /// Creates the annotation container on first use, then clips the marker to the recording.
        /// With 1000 samples the last valid index is 999: a marker starting at 1200 is dropped
        /// silently, and one running 900 to 1100 is stored as 900 to 999. With no recording loaded
        /// the limit becomes -1, so any marker with a non-negative start is dropped.
        /// </summary>
        public void AddDocumentAnnotation(NFMarker2 marker)
        {
            if (_nfxDocument.DocumentAnnotations == null)
            {
                _nfxDocument.DocumentAnnotations = new NFAnnotations { NFMarkers = new NFMarker2List() };
            }
            int totalSamples = GetTotalNumberOfSamples() - 1;
            if (marker.Start > totalSamples)
            {
                return;
            }
            else if (marker.End > totalSamples)
            {
                // This clamps the caller's marker object itself, not a copy made here.
                marker.End = totalSamples;
            }
            _nfxDocument.DocumentAnnotations.NFMarkers.Add(marker);
        }

        public void RemoveDocumentAnnotation(NFMarker2 marker)
        {
            if (_nfxDocument.DocumentAnnotations == null) return;

            // Matches on start, end and label index together rather than by reference, so every
            // identical marker is removed.
            _nfxDocument.DocumentAnnotations.NFMarkers
                .RemoveAll(x => x.Start == marker.Start && x.LabelIndex == marker.LabelIndex && x.End == marker.End);

        }

        public void ClearAllAnnotations(int? preserveLabelIndex)
        {
            if (_nfxDocument.DocumentAnnotations?.NFMarkers == null) return;
            // Removes every marker whose label differs from preserveLabelIndex, keeping only
            // markers of that label.
            _nfxDocument.DocumentAnnotations.NFMarkers
                .RemoveAll(x => x.LabelIndex != preserveLabelIndex);
        }

        public void ClearAnnotationsForLabel(int labelIndex)
        {
            if (_nfxDocument.DocumentAnnotations?.NFMarkers == null) return;
            _nfxDocument.DocumentAnnotations.NFMarkers
                .RemoveAll(x => x.LabelIndex == labelIndex);
        }
        public void UpdateMarkers(NFMarkerLabelList markers)
        {
            _nfxDocument.DocumentSummary.MarkerLabels = markers;
        }

        /// <summary>
        /// Applies a label renumbering, keyed old index to new index, to the annotations. Markers
        /// whose label is not a key are deleted; a value of -1 or an unchanged value keeps the
        /// marker as it is. For example, with {0:0, 2:1, 3:-1}, markers on label 1 are deleted,
        /// label 2 markers become label 1, and labels 0 and 3 stay. New values are collected per
        /// list position first and applied afterwards, so a swap such as {1:2, 2:1} does not move a
        /// marker twice.
        /// </summary>
        public void UpdateDocumentAnnotationIndices(Dictionary<int, int> markerIndexChanges)
        {
            if (_nfxDocument.DocumentAnnotations == null) return;
            Dictionary<int, int> newIndices = new Dictionary<int, int>();
            _nfxDocument.DocumentAnnotations.NFMarkers.RemoveAll(x => markerIndexChanges.All(y => y.Key != x.LabelIndex));
            foreach (var newIndexInfo in markerIndexChanges)
            {
                if (newIndexInfo.Key != newIndexInfo.Value && newIndexInfo.Value != -1)
                {
                    _nfxDocument.DocumentAnnotations.NFMarkers.ForEach(x =>
                    {
                        if (x.LabelIndex == newIndexInfo.Key)
                        {
                            // IndexOf finds the first matching list entry for this marker, which
                            // is the position that receives the new label below.
                            newIndices.Add(_nfxDocument.DocumentAnnotations.NFMarkers.IndexOf(x), newIndexInfo.Value);
                        }
                    });
                }
            }
            foreach (var newIndex in newIndices)
            {
                _nfxDocument.DocumentAnnotations.NFMarkers[newIndex.Key].LabelIndex = newIndex.Value;
            }
        }

        /// <summary>
        /// Chooses the 37-channel names for the combined A and B view and the 19-channel names
        /// otherwise, then appends HR when requested before building a default channel map from
        /// them.
        /// </summary>
        public void SetChannelInfo(MontageOutputSetting montageOutput)
        {
            List<string> channels;
            if (montageOutput.OutputView == ChannelViewType.ViewAAndB)
            {
                channels = EEG1020Helper.NordenixChannelNames37;
            }
            else
            {
                channels = EEG1020Helper.NordenixChannelNames19;
            }
            if (montageOutput.IncludeHR)
            {
                channels.Add("HR");
            }
            _nfxDocument.SetDefaultChannelMapInfo(channels);
        }

        public void SetChannelInfo(List<string> channels) => _nfxDocument.SetDefaultChannelMapInfo(channels);

        /// <summary>
        /// The raw view lists the recorded channel names keyed by their position. Other views need
        /// a channel map, so a default one is built from the montage output when none exists before
        /// the montage converter supplies the labels.
        /// </summary>
        public Dictionary<int, string> GetChannelNames(MontageType montage, MontageOutputSetting montageOutput)
        {
            if (montageOutput.OutputView == ChannelViewType.ViewRaw && _nfxDocument.RecordingData != null)
            {
                List<string> channels = _nfxDocument.RecordingData.CurrentChunk.Channels.GetChannelList();
                Dictionary<int, string> res = new Dictionary<int, string>();
                for (int i = 0; i < channels.Count; i++)
                {
                    res.Add(i, channels[i]);
                }
                return res;
            }
            if (_nfxDocument.ChannelMapInfo == null)
            {
                SetChannelInfo(montageOutput);
            }

            var converter = NFLinkedEarsMontageConverterBase.Factory(montage, _nfxDocument.ChannelMapInfo, new List<int>());
            return converter.GetOutputLabels(montageOutput);
        }

        public MultiGraphSubplotInfo GetSubPlotLocations(MontageOptions montageOptions, int channelCount)
        {
            var converter = NFLinkedEarsMontageConverterBase.Factory(montageOptions.MontageType, _nfxDocument.ChannelMapInfo, new List<int>());
            return converter.GetSubPlotLocations(montageOptions.OutputSetting.OutputView, channelCount);
        }

        public HeartDataModel GetHeartDataModel() => new HeartDataModel
        {
            HRChannelData = GetHeartData(),
            SamplingRate = SamplingRate
        };

        /// <summary>
        /// Returns null when no heart channel is mapped, and also when no file has been loaded
        /// because _chunkData is then null.
        /// </summary>
        public double[] GetHeartData()
        {
            if (HRChannelIndex < 0)
            {
                return null;
            }
            return _chunkData?[HRChannelIndex];
        }

        /// <summary>
        /// Needs _seazonedData to have been set; the notch type reported is the one used for that
        /// cached data.
        /// </summary>
        public ViewASurfaceDataModel GetViewASurfaceDataModel()
        {
            var seazonedData = GetSeazonedData(false);
            //if seazoned data is 37 channels, convert to 19 channels 
            List<double[]> viewASeazonedData = _seazonedData.Options.MontageSettings.OutputSetting.OutputView == ChannelViewType.ViewAAndB
                ? NFChannelMapInfo.GetViewFromView(
                    seazonedData,
                    ChannelViewType.ViewAAndB,
                    ChannelViewType.ViewA
                )
                : seazonedData;


            return new ViewASurfaceDataModel
            {
                ViewASeazonedData = viewASeazonedData,
                SamplingRate = SamplingRate,
                NotchType = _seazonedData.Options.FilteringOptions.NotchType
            };

        }

        /// <summary>
        /// Uses the whole montaged recording when no marker labels are selected, in which case
        /// boundaryIndices stays null. Otherwise only the selected markers' ranges are returned,
        /// together with their boundaries.
        /// </summary>
        private List<double[]> _getMontagedAndFilteredData(SeazonedDataOptions options, out List<MarkerBoundaryIndiceModel> boundaryIndices)
        {
            boundaryIndices = null;
            GetMarkerDataSetting markerSetting = options.Convert2MarkerSetting();
            return (options.MarkerLabelIndices.IsNullOrEmpty() ?
                _nfxDocument.GetMontagedData(markerSetting, _imCoderDSPServices)
                : _nfxDocument.GetOnlySelectedMarkersData(markerSetting, _imCoderDSPServices, out boundaryIndices));
        }

        /// <summary>
        /// Computes processed data for the given options without caching it, so _seazonedData and
        /// the flip state are left untouched; no sign flip is applied here.
        /// </summary>
        public SeazonedData GetASpecialSeazonedData(SeazonedDataOptions options)
        {
            List<double[]> res = _getMontagedAndFilteredData(options, out List<MarkerBoundaryIndiceModel> boundaryIndices);
            return new SeazonedData
            {
                BoundaryIndices = boundaryIndices,
                Data = res,
                Options = options
            };
        }

        /// <summary>
        /// Recomputes processed data from the document and caches it with its options. When
        /// DataFlipped is set, every sample of every channel except the two heart channels is
        /// negated, e.g. 12.5 becomes -12.5.
        /// </summary>
        public void SetSeazonedData(SeazonedDataOptions options)
        {
            List<double[]> res = _getMontagedAndFilteredData(options, out List<MarkerBoundaryIndiceModel> boundaryIndices);
            int numOfChannels = res.Count;
            if (options.DataFlipped)
            {
                for (int i = 0; i < numOfChannels; i++)
                {
                    // Heart channels keep their sign because the flip is meant only for EEG
                    // polarity.
                    if (i != ChannelMap.HRChannelIndex &&
                        i != ChannelMap.HRBChannelIndex)
                    {
                        double[] yArr = res[i];
                        int yArrLen = yArr.Length;
                        for (int j = 0; j < yArrLen; j++)
                        {
                            yArr[j] = yArr[j] * -1;
                        }
                    }
                }
            }
            _seazonedData = new SeazonedData
            {
                BoundaryIndices = boundaryIndices,
                Data = res,
                Options = options
            };
        }

        public bool IsDataFlipped()
        {
            return _seazonedData != null && _seazonedData.Options != null && _seazonedData.Options.DataFlipped;
        }

        /// <summary>
        /// Toggles the flag on the stored options object and recomputes from the document, so
        /// flipping twice gives back the unflipped data instead of negating the cached arrays
        /// again.
        /// </summary>
        public void FlipData()
        {
            SeazonedDataOptions latestOptions = GetLatestSeazonedDataOptions();
            latestOptions.DataFlipped = !latestOptions.DataFlipped;
            SetSeazonedData(latestOptions);
        }

        public SeazonedDataOptions GetLatestSeazonedDataOptions() => _seazonedData.Options;

        /// <summary>
        /// Returns the data unchanged when the heart channel request matches its presence, and null
        /// for missing or empty data. When heart data exists but is not wanted, every channel
        /// except the last is returned, since the heart channel is treated as the final one. Asking
        /// for heart data that is absent throws.
        /// </summary>
        private List<double[]> _getSeazonedData(SeazonedData data, bool includeHR)
        {
            if (data?.Data == null)
            {
                return null;
            }
            if (0 == data.Data.Count)
            {
                return null;
            }
            if (!includeHR)
            {
                if (!data.HasHeartRateData)
                {
                    return data.Data;
                }
            }
            else
            {
                if (data.HasHeartRateData)
                {
                    return data.Data;
                }
                else if (!data.HasHeartRateData)
                {
                    System.Diagnostics.Debugger.Break();
                    throw new Exception("No HR data");
                }
            }
            if (data.HasHeartRateData)    //has HR data but asked without it
            {
                if (data.Data.Count == 0)
                {
                    return null;
                }
                List<double[]> content = new List<double[]>(data.Data.Count - 1);
                for (int i = 0; i < data.Data.Count - 1; i++)
                {
                    content.Add(data.Data[i]);
                }
                return content;
            }
            throw new Exception("unexpected case");
        }

        /// <summary>
        /// The request is masked by HasHeartRateData, so asking for heart data on data without it
        /// returns the channels instead of throwing.
        /// </summary>
        public List<double[]> GetSeazonedData(bool includeHR) =>
            _getSeazonedData(_seazonedData, includeHR && _seazonedData.HasHeartRateData);

        public NFXDocument.NFXExportInformation GetDataForExport(NFXExportSettings settings, IDSPServices imCoderDSPService)
            => _nfxDocument.GetDataForExport(settings, imCoderDSPService);

        /// <summary>
        /// Replaces the cached _seazonedData with marker-restricted data, with no sign flip, as a
        /// side effect, and returns the same arrays that are now cached.
        /// </summary>
        public IEnumerable<double[]> UseOnlySelectedMarkersData(
              MontageOptions montageOptions
            , List<int> markerLabelIndices
            , out List<MarkerBoundaryIndiceModel> boundaryIndices
            , BasicFilteringOptions filteringOptions = null)
        {
            var seazonedDataOption = new SeazonedDataOptions
            {
                MarkerLabelIndices = new EquatableList<int>(markerLabelIndices),
                FilteringOptions = filteringOptions,
                MontageSettings = montageOptions
            };
            SetSeazonedData(seazonedDataOption);
            boundaryIndices = _seazonedData.BoundaryIndices;
            return _seazonedData.Data;
        }
        public ChannelViewType GetSeazonedDataType()
        {
            return _seazonedData.Options.MontageSettings.OutputSetting.OutputView;
        }

        /// <summary>
        /// Replaces the patient with a pseudonym built from a hash of the lowercased name and date
        /// of birth, a fixed date of birth of 1 Jan 2000 and the original gender. All other patient
        /// fields are left at the defaults of a new PatientInformation object.
        /// </summary>
        public void RemovePHI()
        {
            PatientInformation info = GetPatientInformation();
            string hashstring = HashHelper.GetHashString(HashHelper
              .GetStringHash((info.FirstName + info.LastName + info.DateOfBirth).ToLower()));
            DateTime dobDate = new DateTime(2000, 1, 1);
            SetPatientInformation(new PatientInformation()
            {
                DateOfBirth = dobDate,
                FirstName = hashstring,
                LastName = "removed",
                Gender = info.Gender
            });
            // The recording time is shifted by the same amount as the birth date so the patient's
            // age at recording is preserved: born 1 Mar 1990 and recorded 1 Mar 2020 gives 10958
            // days, so the new recording time is 1 Jan 2030.
            long diff = _nfxDocument.DocumentSummary.RecordingInfo.RecordingTime.Ticks - info.DateOfBirth.Ticks;
            DateTime newRecTime = dobDate.AddTicks(diff);
            _nfxDocument.DocumentSummary.RecordingInfo.RecordingTime = newRecTime;
        }

        public void SetAgeOverDOB(int age)
        {
            PatientInformation info = GetPatientInformation();
            // The recording moves to the birthday on which the patient turns the given age.
            DateTime newRecTime = info.DateOfBirth.AddYears(age);
            _nfxDocument.DocumentSummary.RecordingInfo.RecordingTime = newRecTime;
        }

        public void SetDiagnosis(List<PatientDiagnosisType> diagnosisList) => _nfxDocument.DocumentSummary.RecordingInfo.DiagnosisList = diagnosisList;
        public List<PatientDiagnosisType> GetDiagnosis() => _nfxDocument.DocumentSummary.RecordingInfo.DiagnosisList;
        /// <summary>
        /// Joins the enum diagnoses and the free-text diagnosis, each preceded by a space, so a
        /// non-empty result starts with a space. The list must not be null.
        /// </summary>
        public string GetAllDiagnosisAsString()
        {
            var diagnosis = _nfxDocument.DocumentSummary.RecordingInfo.DiagnosisList;
            StringBuilder sb = new StringBuilder("");
            foreach (var diag in diagnosis)
            {
                sb.Append(" " + diag.ToString());
            }
            if (!_nfxDocument.DocumentSummary.RecordingInfo.Diagnosis.IsNullOrEmpty())
            {
                sb.Append(" " + _nfxDocument.DocumentSummary.RecordingInfo.Diagnosis);
            }
            return sb.ToString();
        }
        public bool IsRecordingTimeValid() => _nfxDocument.DocumentSummary.RecordingInfo.IsRecordingTimeValid();
        public bool HasMarkerData(NFMarkerLabel label) => _nfxDocument.HasMarkerData(label);
        public void SetMediaDefinition(MediaDefinitionList mediaDefinitions) => _nfxDocument.DocumentSummary.MediaDefinitions = mediaDefinitions;
        /// <summary>
        /// Attaches the current patient information to the saved feedback file.
        /// </summary>
        public bool SaveFeedbackFile(NFBProtocol nfbProtocol, string filePathToSave, string sessionFolder)
        {
            PatientInformation patientInfo = _nfxDocument.DocumentSummary.PatientInfo;
            return NordenixDocumentReader.SaveFeedbackFile(nfbProtocol, filePathToSave, sessionFolder, patientInfo);
        }

        /// <summary>
        /// Returns an empty list when there is no document or protocol; otherwise the protocol
        /// rebuilds its statistics from the loaded feedback data.
        /// </summary>
        public List<ProtocolStatistics> GetFeedbackData()
        {
            if (_nfxDocument == null || _nfxDocument.NFBProtocol == null)
            {
                return new List<ProtocolStatistics>();
            }
            return _nfxDocument.NFBProtocol.ReconstructFeedbackStatistics(_nfxDocument.FeedbackStats);
        }

        public NFBProtocol GetNFBProtocol() => _nfxDocument?.NFBProtocol;

        /// <summary>
        /// Treats the first label in the list as the clean marker and resets its color. The
        /// document is then marked dirty because the color is changed in place on the label object.
        /// </summary>
        public void RefreshCleanMarkerColor()
        {
            NFMarkerLabel cleanMarker = _nfxDocument.DocumentSummary.MarkerLabels.FirstOrDefault();
            if (cleanMarker == null) return;
            cleanMarker.Color = MarkerDefaults.CleanColorString;
            _nfxDocument.SetDirty();
        }
        /// <summary>
        /// Matches the label name without regard to case and does nothing when no label matches.
        /// </summary>
        public void RefreshPredefinedMarkerColor(string markerName, string newColor)
        {
            NFMarkerLabel marker = _nfxDocument.DocumentSummary.MarkerLabels
                .FirstOrDefault(m => string.Equals(m.Name, markerName, StringComparison.OrdinalIgnoreCase));
            if (marker == null) return;
            marker.Color = newColor;
            _nfxDocument.SetDirty();
        }


    }
}
