/*
 * Holds one NFX recording document: the sample data, summary, annotations, feedback stats and
 * protocol, and tracks whether it has changed since the last save. Change tracking compares the
 * live summary and annotations against snapshots taken by ResetLatestSaves, and SetDirty can force
 * a save. Data readers rewind RecordingData to its first chunk, and can apply a montage through
 * the channel map and an IIR filter. The export paths build an NFXExportInformation bundle of
 * data, labels and boundary indices, then write it as EDF+ with time-stamped annotations or as XDF
 * with an optional boundary-marker stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Accord.Math;
using MathNet.Numerics.LinearAlgebra.Double;
using Nordenix.CoreUtils.Models;
using Nordenix.CoreUtils.NFFile.Models;
using Newtonsoft.Json;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Results;
using Zalbezo.CoreUtils.Enums;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.Lsl.MetaData;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.CoreUtils.Recording.EDFLib;
using Zalbezo.CoreUtils.Recording.EDFLib.Annotation;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.XDF;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using static Zalbezo.CoreUtils.Lsl.liblsl;
using Nordenix.CoreUtils.EEGProcessing.Montage;
using Nordenix.CoreUtils.PowerProcessing;

namespace Nordenix.CoreUtils.NFFile
{
    [Serializable]
    public class NFXDocument
    {
        /// <summary>
        /// Bundle passed from the data-gathering methods to the EDF and XDF writers; Data holds one
        /// array per channel in the same order as ChannelLabels.
        /// </summary>
        public class NFXExportInformation
        {
            public List<double[]> Data { get; set; }
            public List<string> ChannelLabels { get; set; }
            /// <summary>
            /// Sample positions in the exported (possibly concatenated) data where boundaries fall;
            /// null when the whole recording is exported without marker selection.
            /// </summary>
            public List<MarkerBoundaryIndiceModel> BoundaryDataIndices { get; set; }
        }

        /// <summary>
        /// Snapshot of DocumentSummary taken at the last save; null means the document has never
        /// been saved, or the snapshot was cleared by ResetLatestSavedSummary.
        /// </summary>
        [NonSerialized] [IgnoreDataMember]
        private NFSummary _latestSavedSummary;

        /// <summary>
        /// Snapshot of DocumentAnnotations taken at the last save; null is also a valid saved
        /// state, meaning no annotations existed then.
        /// </summary>
        private NFAnnotations _latestNFAnnotations;

        /// <summary>
        /// When true, AnyChangeToBeSaved reports a save is needed even if both snapshots still
        /// match; cleared again by ResetLatestSaves.
        /// </summary>
        private bool _forceDirty = false;

        public const int LatestVersionNumber = 3; // The latest version
        public int Version { get; private set; } // The current number of this file
        public LargeFloatFile RecordingData { get; set; }

        /// <summary>
        /// OptionalField lets streams written before version 2 load without this field;
        /// OnNFXDeserialized then fills in a default summary.
        /// </summary>
        [OptionalField(VersionAdded = 2)] private NFSummary _documentSummary;

        /// <summary>
        /// Also optional for older streams, so it stays null for documents written before version
        /// 3.
        /// </summary>
        [OptionalField(VersionAdded = 3)] private LargeFloatFile _feedbackStats;

        [OptionalField(VersionAdded = 3)] private NFBProtocol _nfbProtocol;

        public LargeFloatFile FeedbackStats
        {
            get { return _feedbackStats; }
            set { _feedbackStats = value; }
        }
        
        public NFBProtocol NFBProtocol
        {
            get { return _nfbProtocol; }
            set { _nfbProtocol = value; }
        }

        /// <summary>
        /// Cached channel mapping, excluded from serialization so it is rebuilt from the recording
        /// after a load.
        /// </summary>
        [NonSerialized] [IgnoreDataMember] private NFChannelMapInfo _channelMapInfo;

        public NFChannelMapInfo ChannelMapInfo
        {
            // Built lazily on first read and cached; returns null without mapping when there is no
            // recording data.
            get
            {
                if (RecordingData == null || _channelMapInfo != null)
                    return _channelMapInfo;
                SetChannelMapInfo();
                return _channelMapInfo;
            }
        }
        
        /// <summary>
        /// Checks run in a fixed order: never saved wins first, then the forced-dirty flag, then a
        /// summary difference, then annotations. A null on exactly one side of the annotation
        /// comparison counts as a change, and null on both sides counts as unchanged.
        /// </summary>
        public SaveStatus AnyChangeToBeSaved()
        {
            if (_latestSavedSummary == null)
                return SaveStatus.SaveNewFile;

            if (_forceDirty)
                return SaveStatus.SaveFile;

            List<string> diffLog;
            // The difference log from IsSame is not used; only the boolean result decides.
            if (!DocumentSummary.IsSame(_latestSavedSummary, out diffLog))
                return SaveStatus.SaveFile;

            if (_latestNFAnnotations == null && DocumentAnnotations == null)
                return SaveStatus.DoNotSave;

            if (DocumentAnnotations == null && _latestNFAnnotations != null)
                return SaveStatus.SaveFile;

            if (DocumentAnnotations != null && _latestNFAnnotations == null)
                return SaveStatus.SaveFile;

            // Both sides are known non-null here because the three null combinations were handled
            // above.
            if (!DocumentAnnotations.IsSame(_latestNFAnnotations))
                return SaveStatus.SaveFile;

            return SaveStatus.DoNotSave;
        }

        /// <summary>
        /// Takes independent copies so later edits to the live objects do not also change the
        /// snapshots and hide themselves from AnyChangeToBeSaved.
        /// </summary>
        public void ResetLatestSaves()
        {
            NFMarkerLabelList list = DocumentSummary.MarkerLabels?.DeepCopy();
            // A JSON round-trip gives a detached copy of the summary; the separately deep-copied
            // marker label list then replaces the round-tripped one when the summary has labels.
            NFSummary summary =
                JsonConvert.DeserializeObject<NFSummary>(JsonConvert.SerializeObject(DocumentSummary));
            if (list != null)
                summary.MarkerLabels = list;
            NFAnnotations nfAnnotations =
                JsonConvert.DeserializeObject<NFAnnotations>(JsonConvert.SerializeObject(DocumentAnnotations));

            _latestSavedSummary = summary;
            _latestNFAnnotations = nfAnnotations;
            _forceDirty = false;
        }

        public void SetDirty()
        {
            _forceDirty = true;
        }

        /// <summary>
        /// Runs after deserialization and upgrades older streams in place, then stamps the document
        /// with the latest version.
        /// </summary>
        [OnDeserialized]
        private void OnNFXDeserialized(StreamingContext sc)
        {
            if (Version == 0)
            {
                //This is a fix over the data because of an initial mistake in from NFbuilder version 1 to 2 that is compiled on number.
                var mult = Elementwise.Multiply(ArrayHelpers.Ones(20), -2.0);
                mult[19] = 2;
                RecordingData.ScaleData(mult);
            }

            // Versions 0 and 1 carry no summary, so the optional field arrived as null and gets a
            // base default here.
            if (Version < 2)
            {
                //version 0 and 1 does not have the document summary..
                _documentSummary = NFSummary.GetDefaultSummaryBase();
            }

            // After this, a re-saved document is written as the latest version and these
            // corrections are not applied again on the next load.
            Version = LatestVersionNumber;
        }


        [Obsolete("NFMarkerList is deprecated, please use NFMarkers (NFMarker2List) instead.")]
        public NFMarkerList Markers { get; set; }


        [XmlIgnoreAttribute]
        public NFAnnotations DocumentAnnotations { get; set; }


        public NFSummary DocumentSummary
        {
            get => _documentSummary;
            set => _documentSummary = value;
        }

        /// <summary>
        /// Builds a document with a full default summary and a default recording, unlike the
        /// constructor, which leaves RecordingData unset.
        /// </summary>
        public static NFXDocument GetADefaultObject()
        {
            return new NFXDocument {DocumentSummary = NFSummary.GetDefaultSummary(), RecordingData = LargeFloatFile.GetADefaultObject()};
        }

        /// <summary>
        /// New documents start at the latest version; without settings the summary is the base
        /// default, otherwise it is seeded with the given marker label list.
        /// </summary>
        public NFXDocument(DefaultNFXDocumentSettings settings = null)
        {
            DocumentSummary = settings == null ? NFSummary.GetDefaultSummaryBase() : new NFSummary(settings.NFMarkerLabelList);
            Version = LatestVersionNumber;
        }

        /// <summary>
        /// Combines the summary's own validation message with a check that EEG data can be read;
        /// any non-empty message turns the result into a failing status that carries that message.
        /// </summary>
        public NFXDocumentSaveStatus CanSave(bool includePatient = true, bool includeRecording = true)
        {
            NFXDocumentSaveStatus original = DocumentSummary.CanSave(includePatient, includeRecording);

            // Reads a deep copy of the unmontaged data only to test that it is non-empty; without
            // RecordingData this yields an empty list and so adds the empty-data message.
            List<double[]> montagedData = GetUnMontagedData();

            string message = original.Message;

            if (montagedData == null || montagedData.Count <= 0)
                message += " EEG data is empty or could not be retrieved.";

            NFXDocumentSaveStatus status = new NFXDocumentSaveStatus();
            if (!string.IsNullOrEmpty(message))
                status = new NFXDocumentSaveStatus(message);

            return status;
        }


        /// <summary>
        /// Fills patient and recording info with defaults when absent, and otherwise only completes
        /// their missing fields, so existing values are kept.
        /// </summary>
        public void SetDefaultsInSummary()
        {
            if (DocumentSummary.PatientInfo == null)
                DocumentSummary.PatientInfo = PatientInformation.GetDefaultPatientInfo();
            else
                DocumentSummary.PatientInfo.SetMissingFields();
            
            if (DocumentSummary.RecordingInfo == null)
                DocumentSummary.RecordingInfo = RecordingInformation.GetDefaulRecordingInfo();
            else
                DocumentSummary.RecordingInfo.SetMissingFields();
        }
        public void InsertRecordingInformation(DateTime recordingTime, string deviceType, string deviceSerialNumber)
        {
            // Creates the recording info only when missing, so fields not covered by SetBaseFields
            // survive on an existing object.
            DocumentSummary.RecordingInfo ??= new RecordingInformation();

            DocumentSummary.RecordingInfo.SetBaseFields(recordingTime, deviceType, deviceSerialNumber);
        }

        /// <summary>
        /// Markers reference labels by position in DocumentSummary.MarkerLabels, so the label is
        /// first resolved to an index by name and markers are then matched on that index.
        /// </summary>
        public bool HasMarkerData(NFMarkerLabel label)
        {
            if (DocumentAnnotations?.NFMarkers == null)
                return false;
            var markers = DocumentAnnotations.NFMarkers;
            int mc = markers.Count;
            if (mc <= 0) return false;

            // Only the first label with a matching name is used; a name absent from the summary
            // means no data.
            int l = DocumentSummary.MarkerLabels.FindIndex(m => m.Name.Equals(label.Name));
            if (l < 0) return false;

            for (int j = 0; j < mc; j++)
            {
                if (markers[j].LabelIndex == l)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Cuts the selected marker spans out of the recording and joins them end to end per
        /// channel. Markers whose label has Type 1 are kept only as boundary positions; markers of
        /// every other label type with a selected label index define the spans. Spans are merged so
        /// overlaps are copied once. Returns an empty list when there are no annotations or no
        /// matching spans.
        /// </summary>
        public List<double[]> GetOnlySelectedMarkersData(GetMarkerDataSetting markerDataSetting,
            IDSPServices imCoderDSPServices,
            out List<MarkerBoundaryIndiceModel> boundaryIndices)
        {
            boundaryIndices = new List<MarkerBoundaryIndiceModel>();

            if (DocumentAnnotations?.NFMarkers == null)
                return new List<double[]>(0);
            List<double[]> montagedData;
            if (markerDataSetting.MontageOutput == null)
            {
                // The raw path rewinds to the first chunk and reads it directly; the montage path
                // goes through GetMontagedData, which also applies filtering.
                RecordingData.Move(0);
                montagedData = RecordingData.CurrentChunk.GetData();
            }
            else
            {
                montagedData = GetMontagedData(markerDataSetting, imCoderDSPServices);
            }

            NFMarker2List markers = DocumentAnnotations.NFMarkers;

            //get all event markers in NFX document info
            List<int> eventMarkerIndexes = DocumentSummary.MarkerLabels
                .Select((m, index) => new {m, index}).Where(x => x.m.Type == 1)
                .Select(x => x.index).ToList();
            //get all interval markers in NFX
            List<NFMarker2> intervalMarkers = markers
                .Where(m => eventMarkerIndexes.Contains(m.LabelIndex)).ToList();

            List<NFMarker2> eventMarkerType = markers.Where(m => !eventMarkerIndexes.Contains(m.LabelIndex)).ToList();
            int mc = eventMarkerType.Count;
            var intervals = new List<Interval>(mc);
            for (int i = 0; i < mc; i++)
            {
                NFMarker2 m = eventMarkerType[i];
                if (markerDataSetting.selectedMarkerLabels.Contains(m.LabelIndex))
                    intervals.Add(new Interval(m.Start, m.End < montagedData[0].Length? m.End : montagedData[0].Length - 1));
            }

            if (intervals.Count <= 0)
                return new List<double[]>(0);
            //sort and merge intervals in order to have non overlapped intervals.
            Interval[] sortedIntervals = IntervalHelper.MergeIntervals(intervals.ToArray());

            //Get all boundary indices:
            int raw = 0;
            // raw is the running start of the current span within the joined output. Example:
            // merged spans [10,19] and [40,49]; a Type-1 marker starting at 45 inside the second
            // span is recorded at raw + (45 - 40), and a plain boundary is added between spans at
            // raw + interval.Length.
            for (int i = 0; i < sortedIntervals.Length; i++)
            {
                Interval interval = sortedIntervals[i];
                // Only Type-1 markers lying strictly inside the span, with both ends exclusive,
                // produce a boundary; one touching the span edge is skipped.
                List<NFMarker2> markerInBetweens = intervalMarkers.Where(b => b.Start > interval.Start && b.End < interval.End).ToList();
                foreach (NFMarker2 marker2 in markerInBetweens)
                {
                    boundaryIndices.Add(new MarkerBoundaryIndiceModel(marker2.LabelIndex, raw + (marker2.Start - interval.Start)));
                }

                // No boundary is added after the last span because nothing follows it.
                if (i != sortedIntervals.Length - 1)
                {
                    raw += interval.Length;
                    boundaryIndices.Add(new MarkerBoundaryIndiceModel(raw));
                }
            }

            // Each output channel is sized to the total element count of the merged spans, and the
            // copy below fills it span by span, reading each from Start through End inclusive.
            int overallSelectedChunkLength = IntervalHelper.GetNumberOfElements(sortedIntervals);
            var result = new List<double[]>(montagedData.Count);
            for (int i = 0; i < montagedData.Count; i++)
            {
                var singleChannelData = new double[overallSelectedChunkLength];

                int j = 0;
                foreach (var c in sortedIntervals)
                {
                    for (int k = c.Start; k <= c.End; k++)
                    {
                        singleChannelData[j] = montagedData[i][k];
                        j++;
                    }
                }

                result.Add(singleChannelData);
            }

            return result;
        }

        /// <summary>
        /// Writes the recording as an EDF+ file with marker annotations; any exception, including
        /// the unsupported marker-selection case, is caught and returned in the Result rather than
        /// thrown.
        /// </summary>
        public Result ExportToEDF(NFXExportSettings settings, IDSPServices imCoderDSPService)
        {
            var result = new Result();
            try
            {
                if (settings.SelectedMarkerLabels != null)
                    throw new Exception("Non continuous EDF+ Export not supported yet.");

                // Falls back to the current time when there is no recording time, so the header
                // always has a start date and time.
                DateTime recordingTime = DocumentSummary.RecordingInfo?.RecordingTime ?? DateTime.Now;
                var edfInfo = new EDFInfo
                {
                    PatientInfo = DocumentSummary.PatientInfo == null
                        ? ""
                        : DocumentSummary.PatientInfo.GetEDFLocalPatientIdentificationString(),
                    RecordInfo = DocumentSummary.RecordingInfo == null
                        ? ""
                        : DocumentSummary.RecordingInfo.GetEDFRecordingInfoString(),
                    StartDate = recordingTime.ToString("dd.MM.yy"),
                    StartTime = recordingTime.ToString("HH.mm.ss")
                };
                NFXExportInformation exportData = GetDataForExport(settings, imCoderDSPService);
                // The EDF chunk takes a single integer sampling rate, taken from the first
                // channel.
                int samplingRateInt = RecordingData.MetaData.ChannelInfos[0].SamplingRateInt;
                var chunk = new RecordingChunk(exportData.Data, exportData.ChannelLabels, samplingRateInt);
                
                // IndexMin of -1 means the whole recording; the window is widened to the full
                // first-channel length so every marker qualifies for annotation.
                if (settings.IndexMin == -1)
                {
                    settings.IndexMin = 0;
                    settings.IndexMax = RecordingData.CurrentChunk.Channels[0].Data.Length - 1;
                }

                EDFTALList edftalList = _getEDFTALList(settings.IndexMin, settings.IndexMax);
                chunk.ToEDFFile(settings.FilePath, edfInfo, edftalList);

                result.IsSuccessful = true;
            }
            catch (Exception e)
            {
                result.Exception = e;
            }

            return result;
        }

        /// <summary>
        /// Both XDF exports need the recording info, which _exportToXDF reads for the device model,
        /// experiment and facility; this fails early with a message naming which part is null.
        /// </summary>
        private Result _checkDocumentSummaryAndRecordingInformationIsNotNull()
        {
            var result = new Result();
            if (DocumentSummary == null)
            {
                result.Exception = new Exception("Document summary is null");
            }
            else if (DocumentSummary.RecordingInfo == null)
            {
                result.Exception = new Exception("Recording information is null.");
            }
            else
            {
                result.IsSuccessful = true;
            }

            return result;
        }

        /// <summary>
        /// Exports data through GetDataForExport, so montage, filtering, index window and marker
        /// selection all apply.
        /// </summary>
        public Result ExportToXDF(NFXExportSettings settings, IDSPServices dspService)
        {
            Result result = _checkDocumentSummaryAndRecordingInformationIsNotNull();
            if (!result.IsSuccessful)
                return result;

            NFXExportInformation exportData = GetDataForExport(settings, dspService);

            return _exportToXDF(settings, exportData);
        }
        
        /// <summary>
        /// Exports the unmontaged, unfiltered channels with their recorded labels, honouring only
        /// the index window.
        /// </summary>
        public Result RawExportToXDF(NFXExportSettings settings)
        {
            Result result = _checkDocumentSummaryAndRecordingInformationIsNotNull();
            if (!result.IsSuccessful)
                return result;

            NFXExportInformation exportData = _getRawDataExport(settings);

            return _exportToXDF(settings, exportData);
        }

        /// <summary>
        /// Writes EEG data to XDF. Without marker selection or a boundary label, or when no
        /// boundary positions exist, the data is written in one call; otherwise the file is written
        /// in 100-sample chunks on stream 1, with boundary events on a string stream 2.
        /// </summary>
        private Result _exportToXDF(NFXExportSettings settings, NFXExportInformation exportData)
        {
            var result = new Result();
            try
            {
                // The nominal rate of the first channel is used for the whole stream and for the
                // timestamps computed below.
                double nominalSamplingRate = RecordingData.CurrentChunk.Channels[0].SamplingRate;
                var nfxMetaData = DocumentSummary.GetXdfnfxMetaData();

                if (nfxMetaData != null)
                    nfxMetaData.TimeCroppingType = settings.TimeType.ToString();
                
                LSLStreamInfo eegInfo = new LSLStreamInfo
                {
                    ChannelCount = exportData.Data.Count,
                    Type = "EEG",
                    NominalSamplingRate = nominalSamplingRate,
                    Name = "Nordenix XDF Export",
                    ChannelFormat = "double64",
                    SourceId = "NoSourceId",
                    Description = new LSLEEGMetaData()
                    {
                        Reference = new Reference() {Label = "A1A2", CommonAverage = "No", Substracted = "Yes"},
                        Acquisition = new Acquisition()
                        {
                            Manufacturer = "Nordenix, Inc.",
                            Model = DocumentSummary.RecordingInfo.DeviceType,
                            Precision = 24,
                            CompensatedLag = 0
                        },
                        Channels = EEGChannel.Factory(exportData.ChannelLabels),
                        Subject = DocumentSummary.GetXDFSubject(),
                        Experiment = DocumentSummary.RecordingInfo.GetXDFExperiment(),
                        Facility = DocumentSummary.RecordingInfo.GetXDFFacility(),
                        NFX = nfxMetaData
                    }
                };
                
                //if cut off markers are here

                List<NFMarker2> cutOffMarkers = null;

                // A boundary label id replaces any boundary positions from marker selection with
                // the start sample of every marker carrying that label.
                if (settings.BoundaryMarkerLabelId != null)
                {
                    cutOffMarkers = DocumentAnnotations.NFMarkers
                        .Where(m => m.LabelIndex == settings.BoundaryMarkerLabelId).ToList();
                    exportData.BoundaryDataIndices = cutOffMarkers
                        .Select(m => new MarkerBoundaryIndiceModel(m.Start)).ToList();
                }

                if (settings.SelectedMarkerLabels == null && cutOffMarkers == null)
                {
                    eegInfo.SaveToXDF(exportData.Data, settings.FilePath);
                    result.IsSuccessful = true;
                    return result;
                }

                // With marker selection but no boundaries, a single plain write is used, but only
                // if some data was actually selected.
                if (exportData.BoundaryDataIndices.IsNullOrEmpty())
                {
                    if (exportData.Data.IsNullOrEmpty())
                        throw new Exception("No data selected.");
                    
                    eegInfo.SaveToXDF(exportData.Data, settings.FilePath);
                    result.IsSuccessful = true;
                    return result;
                }
                

                XDFWriter writer = new XDFWriter(settings.FilePath);
                writer.WriteStreamHeader(eegInfo, 1);

                LSLStreamInfo markerInfo = LSLStreamInfo.FromInletInfo(
                    new StreamInfo("NFEEGBoundaryEvents", "Events", 1, 0.0, channel_format_t.cf_string,
                        "NFEEG"));
                writer.WriteStreamHeader(markerInfo, 2);
                int dataLength = exportData.Data[0].Length;
                
                // Ceiling division by the chunk size: 250 samples gives 250 / 100 + 1 = 3 chunks
                // of 100, 100 and 50, while 200 samples gives 3 - 1 = 2.
                int totalNumberOfChunks = dataLength / 100 + 1;
                if (dataLength % 100 == 0)
                    totalNumberOfChunks--;
                int raw = 0;
                int boundaryIndex = 0;

                double samplePeriod = 1.0 / nominalSamplingRate;

                for (int i = 0; i < totalNumberOfChunks; i++)
                {
                    // The last chunk takes only what remains, for example 50 samples when raw is
                    // 200 of 250.
                    int selectedElements = raw + 100 >= dataLength ? dataLength - raw : 100;

                    List<double[]> partialData = ArrayHelpers.GetSubData(exportData.Data, raw, raw + selectedElements - 1);
                    // Timestamps are sample index times the sample period, so at 250 Hz sample 100
                    // is stamped 0.4 s.
                    double[] timeStamp =
                        Elementwise.Multiply(ArrayHelpers.Range(raw, raw + selectedElements - 1), samplePeriod);
                    writer.WriteDoubleChunk(1, partialData, timeStamp);
                    
                    // boundaryIndex carries over between chunks, so the boundary list is scanned
                    // once in stored order; the scan stops at the first boundary outside the
                    // current 100-sample window and resumes there on the next chunk.
                    for(;boundaryIndex<exportData.BoundaryDataIndices.Count;boundaryIndex++)
                    {
                        int boundaryIndice = exportData.BoundaryDataIndices[boundaryIndex].BoundaryIndice;
                        if (boundaryIndice < raw || boundaryIndice >= (raw + 100))
                            break;
                        // Each boundary is written as one event on stream 2, timestamped on the
                        // same sample clock as the EEG data.
                        writer.WriteStringChunk(2, new List<string[]>{new []{MarkerConsts.BoundaryMarkerName}}, new []{boundaryIndice * samplePeriod});
                    }

                    raw += 100;
                }

                // The writer is disposed only on success; an exception skips this and is returned
                // in the Result.
                writer.Dispose();
                result.IsSuccessful = true;
            }
            catch (Exception e)
            {
                result.Exception = e;
            }

            return result;
        }

        /// <summary>
        /// Builds EDF+ annotations for markers overlapping the sample window from indexMin to
        /// indexMax, with onsets and durations in seconds measured from indexMin. Returns null when
        /// there are no annotations or markers, so the EDF is written without them.
        /// </summary>
        private EDFTALList _getEDFTALList(int indexMin, int indexMax)
        {
            if (DocumentAnnotations == null)
                return null;
            if (DocumentAnnotations.NFMarkers.IsNullOrEmpty())
                return null;

            var recordTALList = new RecordTALList();

            double samplingRate = RecordingData.MetaData.ChannelInfos[0].SamplingRate;

            foreach (var marker in DocumentAnnotations.NFMarkers)
            {
                // Keeps only markers that touch the window; one ending before indexMin or starting
                // after indexMax is dropped.
                if (marker.End >= indexMin && marker.Start <= indexMax)
                {
                    // A marker that starts before the window is pinned to onset 0 and keeps only
                    // its part after indexMin, for example ending at 750 with indexMin 500 at 250
                    // Hz gives a 1.0 s duration.
                    if (marker.Start < indexMin && marker.End < indexMax)
                    {
                        recordTALList.Add(new TimeStampedAnnotationsList
                        {
                            Annotations = new List<string> {DocumentSummary.MarkerLabels[marker.LabelIndex].Name},
                            Duration = (marker.End - indexMin) / samplingRate,
                            Onset = 0,
                        });
                        continue;
                    }

                    // A marker that runs past the window is clipped to indexMax.
                    if (marker.Start >= indexMin && marker.End > indexMax)
                    {
                        recordTALList.Add(new TimeStampedAnnotationsList
                        {
                            Annotations = new List<string> {DocumentSummary.MarkerLabels[marker.LabelIndex].Name},
                            Duration = (indexMax - marker.Start) / samplingRate,
                            Onset = (marker.Start - indexMin) / samplingRate
                        });
                        continue;
                    }

                    // Marker fully inside the window: at 250 Hz with indexMin 500, a marker from
                    // 750 to 1000 gets onset 1.0 s and duration 1.0 s.
                    recordTALList.Add(new TimeStampedAnnotationsList
                    {
                        Annotations = new List<string> {DocumentSummary.MarkerLabels[marker.LabelIndex].Name},
                        Duration = (marker.End - marker.Start) / samplingRate,
                        Onset = (marker.Start - indexMin) / samplingRate,
                    });
                }
            }

            // All annotations go into one record list within the EDF TAL list.
            var edfTalList = new EDFTALList {RecordLength = 4};
            edfTalList.Add(recordTALList);
            return edfTalList;
        }

        public List<float[]> GetFeedbackStats()
        {
            // Null when the document has no feedback stats.
            return FeedbackStats?.GetFloatData();
        }

        public List<double[]> GetUnMontagedData()
        {
            if (RecordingData == null)
                return new List<double[]>();

            // Returns a deep copy, so callers can filter or change the arrays without altering the
            // document's recording.
            return RecordingData.CurrentChunk.GetDeepCopyData();
        }
        
        public List<float[]> GetOriginalDataFloat()
        {
            return RecordingData.GetFloatData();
        }

        /// <summary>
        /// Rewinds to the first chunk, then either copies the raw channels or converts them through
        /// the montage built from ChannelMapInfo. Unless filtering is absent or bypassed, an IIR
        /// filter sized to the channel count and first-channel rate is applied in place to that
        /// fresh list.
        /// </summary>
        public List<double[]> GetMontagedData(GetDataSetting dataSetting, IDSPServices dspDSPService)
        {
            if (RecordingData == null)
                return new List<double[]>();

            RecordingData.Move(0);

            List<double[]> montagedData;
            // A null montage output and the raw view both take the unmontaged deep copy path.
            if (dataSetting.MontageOutput == null || dataSetting.MontageOutput.OutputView == ChannelViewType.ViewRaw)
                montagedData = GetUnMontagedData();
            else
            {
                montagedData = NFLinkedEarsMontageConverterBase.Factory(dataSetting.Montage, ChannelMapInfo,
                    dataSetting.AverageReferenceExcludedChannels).Convert(RecordingData.CurrentChunk.GetData(), dataSetting.MontageOutput);
            }

            if (dataSetting.FilterSettings == null ||
                dataSetting.FilterSettings.ByPassFiltering)
                return montagedData;

            dspDSPService.CreateMultiChannelIIRFilter(dataSetting.FilterSettings,
                    montagedData.Count,
                    RecordingData.CurrentChunk.Channels[0].SamplingRate).FilterInPlace(
                montagedData);

            return montagedData;
        }

        /// <summary>
        /// Produces the data and channel labels for an export. Labels come from the montage
        /// converter unless the raw view is chosen or there is no montage setting. Data is either
        /// the whole montaged recording, a window of it, or the joined marker spans from
        /// GetOnlySelectedMarkersData, which also supplies boundary indices.
        /// </summary>
        public NFXExportInformation GetDataForExport(NFXExportSettings settings,
            IDSPServices imCoderDSPService)
        {
            var nfMontageConverter = NFLinkedEarsMontageConverterBase.Factory(settings.MontageType, ChannelMapInfo,
                settings.AverageReferenceExcludedChannels);
            var outputChannelLabels = new List<string>();
            if (settings.MontageSetting != null)
            {
                // Turns off heart-rate output when the map has no heart-rate channel; with no
                // channel map the lifted comparison is false, so it is also turned off. This
                // changes the caller's settings object.
                settings.MontageSetting.IncludeHR &= ChannelMapInfo?.HRChannelIndex > -1;
                if (settings.MontageSetting.OutputView != ChannelViewType.ViewRaw)
                {
                    outputChannelLabels =
                        nfMontageConverter.GetOutputLabels(settings.MontageSetting).Values.ToList();
                }
                else
                {
                    outputChannelLabels =
                        RecordingData.CurrentChunk.Channels.GetChannelList();
                }
            }
            else
            {
                outputChannelLabels = RecordingData.CurrentChunk.Channels.GetChannelList();
            }

            List<double[]> data;
            List<MarkerBoundaryIndiceModel> boundaryDataIndices = null;
            //Get all data.
            if (settings.SelectedMarkerLabels == null)
            {
                var getDataSetting = new GetDataSetting
                {
                    FilterSettings = settings.FilteringSettings,
                    Montage = settings.MontageType,
                    AverageReferenceExcludedChannels = settings.AverageReferenceExcludedChannels,
                    MontageOutput = settings.MontageSetting
                };

                data = new List<double[]>();
                
                // A window is used only when IndexMax is positive and IndexMin is not negative;
                // each channel is then cut to IndexMax - IndexMin samples starting from IndexMin,
                // for example 500 samples for 100 and 600.
                if (settings.IndexMax > 0 && settings.IndexMin > -1)
                {
                    var tempData = GetMontagedData(getDataSetting, imCoderDSPService);
                    data = new List<double[]>();
                    int nsamples = settings.IndexMax - settings.IndexMin;
                    foreach (var channelData in tempData)
                        data.Add(channelData.SubArray(nsamples, settings.IndexMin));
                }
                else
                {
                    data = GetMontagedData(getDataSetting,
                        imCoderDSPService);
                }
            }
            else
            {
                // The marker path always uses the linked-ears montage, whatever MontageType the
                // settings carry.
                var getDataSetting = new GetMarkerDataSetting()
                {
                    selectedMarkerLabels = settings.SelectedMarkerLabels,
                    FilterSettings = settings.FilteringSettings,
                    Montage = MontageType.LinkedEars,
                    AverageReferenceExcludedChannels = settings.AverageReferenceExcludedChannels,
                    MontageOutput = settings.MontageSetting
                };

                data = GetOnlySelectedMarkersData(getDataSetting,
                    imCoderDSPService, out boundaryDataIndices);
            }

            return new NFXExportInformation
            {
                Data = data, BoundaryDataIndices = boundaryDataIndices, ChannelLabels = outputChannelLabels
            };
        }

        /// <summary>
        /// Same windowing rule as GetDataForExport but on the unmontaged copy, with recorded
        /// channel names and no boundary indices.
        /// </summary>
        private NFXExportInformation _getRawDataExport(NFXExportSettings settings)
        {
            List<string> channelLabels = RecordingData.CurrentChunk.Channels.GetChannelList();

            List<double[]> data;
            List<MarkerBoundaryIndiceModel> boundaryDataIndices = null;
            data = new List<double[]>();

            if (settings.IndexMax > 0 && settings.IndexMin > -1)
            {
                var tempData = GetUnMontagedData();
                data = new List<double[]>();
                int nsamples = settings.IndexMax - settings.IndexMin;
                foreach (var channelData in tempData)
                    data.Add(channelData.SubArray(nsamples, settings.IndexMin));
            }
            else
            {
                data = GetUnMontagedData();
            }

            return new NFXExportInformation
            {
                Data = data, BoundaryDataIndices = boundaryDataIndices, ChannelLabels = channelLabels
            };
        }

        /// <summary>
        /// Clearing the summary snapshot makes AnyChangeToBeSaved report SaveNewFile until
        /// ResetLatestSaves runs again.
        /// </summary>
        public void ResetLatestSavedSummary()
        {
            _latestSavedSummary = null;
        }

        /// <summary>
        /// Rebuilds the cached channel map from the first chunk; the ChannelMapInfo getter calls
        /// this when the cache is empty.
        /// </summary>
        public void SetChannelMapInfo()
        {
            if (RecordingData == null)
                return;
            RecordingData.Move(0);
            NFChannelMapInfo channelInfoFinal =
                NFRecordingChunkHelper.MapChannels(RecordingData.CurrentChunk);
            _channelMapInfo = channelInfoFinal;
        }

        public void SetDefaultChannelMapInfo(List<string> channelNames)
        {
            // Replaces the cache directly, so the getter returns this map and does not build one
            // from the recording.
            _channelMapInfo = NFChannelMapInfo.FromChannelNameList(channelNames, true);
        }

        /// <summary>
        /// Copies patient and recording fields into a link object for XDF; throws if either part of
        /// the summary is missing.
        /// </summary>
        public NFX2XDFLink GetXDFLink()
        {
            //set document summary and marker labels
            PatientInformation p = DocumentSummary.PatientInfo;
            if (p == null)
                throw new Exception("Patient information is null.");
            RecordingInformation r = DocumentSummary.RecordingInfo;
            if (r == null)
                throw new Exception("Recording information is null.");

            List<string> dList = new List<string>();
            // Diagnosis enum values are turned into their names; a null or empty list leaves an
            // empty list rather than null.
            if (!r.DiagnosisList.IsNullOrEmpty())
            {
                foreach (PatientDiagnosisType p2 in r.DiagnosisList)
                    dList.Add(p2.ToString());
            }
                
            return new NFX2XDFLink()
            {
                DeviceType = r.DeviceType,
                DeviceSerialNo = r.DeviceSerialNumber,
                RecordingType = r.RecordingType,
                Condition = r.EyesOpenClosed,
                Diagnosis = r.Diagnosis,
                DiagnosisList = dList,
                Id = p.PatientId,
                FirstName = p.FirstName,
                LastName = p.LastName,
                Gender = p.Gender,
                Handedness = p.Handedness,
                Ethnicity = p.Ethnicity,
                DOB = p.DateOfBirth,
                TreatmentPlan = p.TreatmentPlan,
                Clinician = r.Clinician,
                Technician = r.Technician,
                Comments = r.Comments,
                RecordingTime = r.RecordingTime
            };
        }
    }
}
