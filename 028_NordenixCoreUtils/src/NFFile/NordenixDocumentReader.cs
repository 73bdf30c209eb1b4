/*
 * Loads EEG recordings from .nfe/.nfb, .xdf, .edf and .nfx files into an NFXDocument, and writes
 * an NFXDocument back out as an XDF container. CreateFromFilePath picks a branch by file
 * extension. Each branch that returns builds the recording data and summary, calls
 * SetChannelMapInfo and ResetLatestSaves, and returns the document; unsupported extensions throw.
 * For .nfx it first tries the XDF layout and falls back to binary deserialization when the XDF
 * load throws FileLoadException. Saving goes through SaveNFXDocument, which checks whether the
 * document and the target file can be saved and then calls _saveXDF to write the EEG, marker and
 * feedback streams under the stream ids that the .nfx reader looks up. SaveFeedbackFile joins a
 * session folder's baseline and session XDF files into one document and saves it the same way.
 */
using System.Linq;

using Accord.Math;

using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Results;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.Lsl.MetaData;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.CoreUtils.Recording.EDFLib;
using Zalbezo.CoreUtils.Recording.EDFLib.Annotation;
using Zalbezo.CoreUtils.XDF;
using Nordenix.Common.CascadeProcessing;
using Nordenix.CoreUtils.Controllers;
using Nordenix.CoreUtils.Lsl;
using Nordenix.CoreUtils.Lsl.MetaData;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.CoreUtils.NFFile.Models;
using Nordenix.CoreUtils.Serialization;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Nordenix.CoreUtils.NFFile
{
    /// <summary>
    /// Instance state is only the binder, used by the legacy binary .nfx path, and an optional
    /// logger; the save helpers are static and need no instance.
    /// </summary>
    public class NordenixDocumentReader
    {
        /// <summary>
        /// Handed to NordenixSerialization only when an .nfx file has to be read with the binary
        /// fallback.
        /// </summary>
        private readonly System.Runtime.Serialization.SerializationBinder _binder;
        /// <summary>
        /// May be null; the one call site uses ?. so logging is then skipped.
        /// </summary>
        private readonly INordenixLogger _nordenixLogger;
        /// <summary>
        /// Stream ids shared by _saveXDF and the .nfx reader, which finds streams by these numbers;
        /// changing a value means files written with the old value are read without that stream or
        /// fail.
        /// </summary>
        private const int EEGStreamId = 1;
        /// <summary>
        /// Only read: _saveXDF never writes stream 2, and current saves put markers in
        /// MarkersV2StreamId as JSON strings instead.
        /// </summary>
        private const int MarkersStreamId = 2;
        private const int FeedbackStreamId = 3;
        private const int MarkersV2StreamId = 4;

        /// <summary>
        /// Both arguments are optional: without a binder a BaseSerializationBinder is used, and
        /// without a logger XDF load errors are not logged.
        /// </summary>
        public NordenixDocumentReader(System.Runtime.Serialization.SerializationBinder binder = null, INordenixLogger nordenixLogger = null)
        {
            _binder = binder ?? new BaseSerializationBinder();
            _nordenixLogger = nordenixLogger;
        }

        public static void SaveBinary(object obj, string savePath)
        {
            SerializationHelper.SaveBinary(obj, savePath);
        }

        /// <summary>
        /// Writes the EEG stream, whose header embeds the document metadata, then the JSON marker
        /// stream, then the feedback stream if there is one. Failures are caught and returned in
        /// Result.Exception rather than thrown. A null document returns a fresh Result without
        /// setting IsSuccessful or Exception.
        /// </summary>
        private static Result _saveXDF(NFXDocument document, string filePath)
        {
            var rt = new Result();

            if (document == null)
            {
                return rt;
            }

            try
            {
                // One float array per EEG channel; the list's count becomes the header's
                // ChannelCount.
                List<float[]> originalData = document.GetOriginalDataFloat();
                List<string> eegChannelNames = document.RecordingData.CurrentChunk.GetChannelNames();
                // Null when the document has no FeedbackStats; the embedded metadata then carries
                // no feedback channel names.
                List<string> feedbackChannelNames = document.FeedbackStats?.MetaData.ChannelInfos.Select(fc => fc.Name).ToList();
                double samplingRate = document.RecordingData.CurrentChunk.CommonSamplingRate;

                int eegChannelCount = originalData.Count;
                // The Description is where the .nfx reader later takes the summary, protocol and
                // channel names from; that reader throws if the EEG header has no Description.
                var eegInfo = new NFXDocumentXDFInfo()
                {
                    ChannelCount = eegChannelCount,
                    Type = "EEG",
                    NominalSamplingRate = samplingRate,
                    Name = "EEG Stream in Nordenix NFX",
                    ChannelFormat = "float32",
                    SourceId = "NFEEGData",
                    Description = new NFXDocumentMetaDataDescription()
                    {
                        NFXDocument = new NFXDocumentMetaData()
                        {
                            EEGChannels = eegChannelNames,
                            FeedbackChannels = feedbackChannelNames,
                            DocumentSummary = document.DocumentSummary,
                            NFBProtocol = document.NFBProtocol
                        }
                    }
                };

                using (var writer = new XDFWriter(filePath))
                {
                    // Each stream's header is written before its chunks, and the EEG stream comes
                    // first.
                    writer.WriteStreamHeader(eegInfo, EEGStreamId);

                    // write eeg data in chunks
                    if (originalData != null && originalData.Count > 0)
                    {
                        // The length of channel 0 is used as the sample count for every channel.
                        int samplesLength = originalData[0].Length;
                        // Rounds the chunk count up to whole chunks of 100 samples: 250 samples
                        // give 250/100+1 = 3 chunks (100, 100, 50); 200 samples give 3, and the
                        // remainder check lowers that to 2.
                        int numberOfChunks = samplesLength / 100 + 1;
                        if (samplesLength % 100 == 0)
                        {
                            --numberOfChunks;
                        }

                        int startIndex = 0;
                        // Timestamps are sample index times the interval, counted from 0 and not
                        // from a wall-clock time; at 256 Hz sample 100 is stamped 100/256 ≈ 0.39
                        // s.
                        var samplingInterval = 1.0 / samplingRate;
                        for (var i = 0; i < numberOfChunks; i++)
                        {
                            // Only the last chunk can be short: with 250 samples the third pass
                            // has startIndex 200, 200+100 >= 250, so length is 250-200 = 50.
                            int length = startIndex + 100 >= samplesLength ? samplesLength - startIndex : 100;
                            // The end index passed is startIndex + length - 1, so the first chunk
                            // covers samples 0 to 99 and the timestamps cover the same index
                            // range.
                            var chunkSamples = ArrayHelpers.GetSubData(originalData, startIndex, startIndex + length - 1);
                            var chunkTimeStamps = ArrayHelpers.Range(startIndex, startIndex + length - 1).Multiply(samplingInterval);

                            writer.WriteSingleChunk(EEGStreamId, chunkSamples, chunkTimeStamps);
                            startIndex += 100;
                        }
                    }

                    // This header is written even when there are no markers, so stream 4 is still
                    // present in the file.
                    var markersV2Info = new NFXDocumentXDFInfo()
                    {
                        ChannelCount = 1,
                        ChannelFormat = "string",
                        Name = "MarkersV2",
                        Type = "Events",
                        NominalSamplingRate = 0,
                        SourceId = "NFEEGMarkersV2",
                    };

                    writer.WriteStreamHeader(markersV2Info, MarkersV2StreamId);
                    // Each marker is stored as one JSON string; the reader turns each string back
                    // into an NFMarker2 with JsonConvert.
                    var markerV2List = document.DocumentAnnotations?.NFMarkers;
                    if (markerV2List != null && markerV2List.Count > 0)
                    {
                        var n = markerV2List.Count;
                        string[] markerArray = new string[n];
                        for (var i = 0; i < n; i++)
                        {
                            markerArray[i] = JsonConvert.SerializeObject(markerV2List[i]);
                        }
                        // All markers go out as one chunk with a single string channel, which
                        // matches the reader's check for exactly one channel.
                        writer.WriteStringChunk(MarkersV2StreamId, new List<string[]>() { markerArray });
                    }

                    // The feedback stream is written only when there is at least one feedback
                    // channel; on reading, a missing stream 3 just leaves FeedbackStats unset.
                    List<float[]> feedbackStats = document.GetFeedbackStats();
                    var feedbackChannelCount = feedbackStats?.Count ?? 0;
                    if (feedbackChannelCount > 0)
                    {
                        // Falls back to 0 when FeedbackStats is null.
                        var feedbackSamplingRate = document.FeedbackStats?.CurrentChunk.CommonSamplingRate ?? 0;
                        var feedbackInfo = new NFXDocumentXDFInfo()
                        {
                            ChannelCount = feedbackChannelCount,
                            ChannelFormat = "float32",
                            Name = "Feedback",
                            Type = "Stats",
                            NominalSamplingRate = feedbackSamplingRate,
                            SourceId = "NFFeedback"
                        };

                        // write feedback stream:
                        writer.WriteStreamHeader(feedbackInfo, FeedbackStreamId);

                        if (feedbackStats != null)
                        {
                            // Same 100-sample chunking and index-based timestamps as the EEG
                            // stream, using the feedback sampling rate and channel 0's length.
                            int samplesLength = feedbackStats[0].Length;
                            var numberOfChunks = samplesLength / 100 + 1;
                            if (samplesLength % 100 == 0)
                            {
                                --numberOfChunks;
                            }

                            int startIndex = 0;
                            var samplingInterval = 1.0 / feedbackSamplingRate;
                            for (var i = 0; i < numberOfChunks; i++)
                            {
                                int length = startIndex + 100 >= samplesLength ? samplesLength - startIndex : 100;
                                var chunkSamples = ArrayHelpers.GetSubData(feedbackStats, startIndex, startIndex + length - 1);
                                var chunkTimeStamps = ArrayHelpers.Range(startIndex, startIndex + length - 1).Multiply(samplingInterval);
                                writer.WriteSingleChunk(FeedbackStreamId, chunkSamples, chunkTimeStamps);
                                startIndex += 100;
                            }
                        }
                    }

                    // Reached only after all streams have been written without an exception.
                    rt.IsSuccessful = true;
                }
            }
            catch (Exception e)
            {
                // Any failure, including from the writer, is handed back here; SaveNFXDocument
                // turns its message into the status text.
                rt.Exception = e;
            }

            return rt;
        }

        /// <summary>
        /// Returns the status from CanSave unless the target file is locked or the write fails. In
        /// those cases it returns a new status built from a message, and a failed write puts the
        /// exception message in that text.
        /// </summary>
        public static NFXDocumentSaveStatus SaveNFXDocument(NFXDocument document, string savePath)
        {
            var result = document.CanSave(true, true);

            // The File.Exists check comes first, so a path that doesn't exist yet is not tested
            // for availability.
            if (File.Exists(savePath) && !FilePathHelper.IsFileAvailable(savePath))
            {
                var message = $"The file {savePath} is currently in use. Please try again later." +
                              Environment.NewLine
                              + Environment.NewLine
                              + "If you are using cloud storage, data syncing may interfere with the saving process. " +
                              "Either (1) wait for the cloud syncing to complete, or (2) pause cloud syncing and try saving again.";
                // Keeps any message CanSave already produced and adds the file-in-use text after
                // it.
                result = new NFXDocumentSaveStatus(result.Message + message);
            }

            if (!result.CanSave)
            {
                return result;
            }

            Result saveResult = _saveXDF(document, savePath);

            if (saveResult.IsSuccessful)
            {
                // The saved state is reset only after a successful write, so a failed save leaves
                // the document's change tracking as it was.
                document.ResetLatestSaves();
            }
            else
            {
                result = new NFXDocumentSaveStatus($"Unable to save the file. See inner exception.{Environment.NewLine}{saveResult.Exception?.Message}");
            }

            return result;
        }

        /// <summary>
        /// Uses a reader with the default binder and no logger, then loads all recording data
        /// before returning; exceptions from CreateFromFilePath pass through.
        /// </summary>
        public static NFXDocument GetRecordingFromFilePath(string filePath)
        {
            var creator = new NordenixDocumentReader();
            var recording = creator.CreateFromFilePath(filePath);
            recording.RecordingData.LoadAllData();
            return recording;
        }

        /// <summary>
        /// Checks run in this order: empty path, missing extension, missing file, then the
        /// extension branches, all compared case-insensitively. Every recognized recording format
        /// returns a document whose saved state was reset just after loading; .db, .set and
        /// anything else throw NotSupportedException.
        /// </summary>
        public NFXDocument CreateFromFilePath(string filePath)
        {
            if (filePath.IsNullOrEmpty())
            {
                throw new ArgumentNullException(nameof(filePath), "file path is not valid");
            }

            string extension = Path.GetExtension(filePath);
            if (extension.IsNullOrEmpty())
            {
                throw ExceptionHelper.CreateNFException("File Extension Error",
                                                          new ArgumentNullException(nameof(filePath), "file path is not valid: " + filePath));
            }

            if (!File.Exists(filePath))
            {
                throw ExceptionHelper.CreateNFException("File Not Found",
                                                          new ArgumentException("Specified file does not exist: " + filePath, nameof(filePath)));
            }

            // The sampling rate is fixed at 256 and the channel names come from the connector A
            // labels, whatever the file itself contains.
            if (extension.Equals(".nfe", StringComparison.InvariantCultureIgnoreCase) || extension.Equals(".nfb", StringComparison.InvariantCultureIgnoreCase))
            {
                var nfeFile = NfeOrNfbFile.FromFile(filePath);
                var doc = new NFXDocument
                {
                    DocumentSummary = new NFSummary(true)
                    {
                        PatientInfo = PatientInformation.FromNfeOrNfbFile(nfeFile),
                        RecordingInfo = RecordingInformation.FromNfeOrNfbFile(nfeFile)
                    }
                };

                doc.RecordingData = new LargeFloatFile(nfeFile.Data, new MultiChannelDataDefinition
                {
                    SamplingRate = 256,
                    StartDateTime = nfeFile.MetaData.RecordingDateTime,
                    ChannelNames = NordenixChannelLabels.GetChannelLabels(NordenixCapConnector.A)
                });
                // Channel mapping runs after RecordingData is set, and the reset makes the freshly
                // opened document count as having no unsaved changes.
                doc.SetChannelMapInfo();
                doc.ResetLatestSaves();
                return doc;
            }

            if (extension.Equals(".xdf", StringComparison.InvariantCultureIgnoreCase))
            {
                // The three checks that follow reject files with no channels, with no data array
                // on channel 0, or with zero samples on channel 0.
                RecordingChunk eegData = RecordingChunk.FromXDFFile(filePath, out RecordingChunkXDFMetaData<LSLStreamInfo> metaData);

                if (eegData.Channels.Count <= 0)
                {
                    throw new Exception("No channels found:" + filePath);
                }

                if (eegData.Channels[0].Data == null)
                {
                    throw new Exception("No data found found: " + filePath);
                }

                if (eegData.Channels[0].Data.Length == 0)
                {
                    throw new Exception("No samples found: " + filePath);
                }

                // The file's last write time is the default recording time; it is replaced only by
                // a parseable RecordingTime from embedded NFX metadata.
                DateTime dateTime = File.GetLastWriteTime(filePath);

                LSLEEGMetaData leegMetaData = metaData.EEGStreamInfo.Description;

                // note: if this was a nfx document with embedded metadata xdf, we use this to fill the missing fields of the document summary
                XDFNFXMetaData nfxMetaData = leegMetaData?.NFX;
                if (nfxMetaData != null)
                {
                    string recordingTime = nfxMetaData.RecordingTime;
                    if (recordingTime.IsNullOrEmpty())
                    {
                        dateTime = File.GetLastWriteTime(filePath);
                    }
                    else if (!DateTime.TryParse(recordingTime, out dateTime))
                    {
                        // DateTime.TryParse sets dateTime to DateTime.MinValue when it fails, so
                        // the file time has to be assigned again here.
                        dateTime = File.GetLastWriteTime(filePath);
                    }
                }

                // Stays null when the file has no events stream; the summary's MarkerLabels and
                // the document's annotations are then null as well.
                NFMarkerPackage nfMarkerPackage = null;

                if (metaData.EventsStream != null)
                {
                    nfMarkerPackage = NFMarkerPackage.FromXDFEventStreams(metaData);
                }

                // "Unknown", a 2000-01-01 birth date and id 0 are used only when the metadata
                // object itself is missing. When it exists but a field is null, the null is copied
                // through. nfxMetaData is always null when leegMetaData is.
                var summary = new NFSummary(true)
                {
                    MarkerLabels = nfMarkerPackage?.Labels,
                    RecordingInfo = new RecordingInformation
                    {
                        RecordingTime = dateTime,
                        Clinician = leegMetaData == null ? "Unknown" : leegMetaData.Clinician,
                        Comments = nfxMetaData == null ? "Unknown" : nfxMetaData.Comments,
                        Diagnosis = nfxMetaData == null ? "Unknown" : nfxMetaData.Diagnosis,
                        Technician = leegMetaData == null ? "Unknown" : leegMetaData.Technician,
                        DeviceType = leegMetaData == null ? "Unknown" : leegMetaData.DeviceType,
                        RecordingType = nfxMetaData == null ? "Unknown" : nfxMetaData.RecordingType,
                        DeviceSerialNumber = nfxMetaData == null ? "Unknown" : nfxMetaData.DeviceSerialNo,
                        EyesOpenClosed = leegMetaData == null ? "Unknown" : leegMetaData.Condition,
                    },
                    PatientInfo = new PatientInformation
                    {
                        DateOfBirth = leegMetaData?.DOB ?? new DateTime(2000, 1, 1),
                        Ethnicity = nfxMetaData == null ? "Unknown" : nfxMetaData.Ethnicity,
                        Gender = leegMetaData == null ? "Unknown" : leegMetaData.Gender,
                        Handedness = leegMetaData == null ? "Unknown" : leegMetaData.Handedness,
                        FirstName = nfxMetaData == null ? "Unknown" : nfxMetaData.FirstName,
                        LastName = nfxMetaData == null ? "Unknown" : nfxMetaData.LastName,
                        PatientId = leegMetaData?.Id ?? 0,
                        TreatmentPlan = nfxMetaData == null ? "Unknown" : nfxMetaData.TreatmentPlan,
                    }
                };

                var doc = new NFXDocument
                {
                    DocumentAnnotations = nfMarkerPackage != null
                        ? new NFAnnotations
                        {
                            NFMarkers = nfMarkerPackage.Markers,
                        }
                        : null,
                    RecordingData = new LargeFloatFile(eegData.GetDataSinglePrecision(), new MultiChannelDataDefinition
                    {
                        SamplingRate = (int)metaData.EEGStreamInfo.NominalSamplingRate,
                        StartDateTime = File.GetLastWriteTime(filePath),
                        ChannelNames = eegData.Channels.GetChannelList(),
                    }),
                    DocumentSummary = summary
                };

                // Checked on the constructed data object, after the earlier checks on the raw
                // chunk.
                if (doc.RecordingData.NOfBins <= 0)
                {
                    throw new Exception("No data found in this file: " + filePath);
                }

                doc.SetChannelMapInfo();
                doc.ResetLatestSaves();

                // Only the .xdf branch moves the recording data to position 0 before returning.
                doc.RecordingData.Move(0);
                return doc;
            }

            if (extension.Equals(".edf", StringComparison.InvariantCultureIgnoreCase))
            {
                // The chunk reader also returns the EDF header info and the annotation list used
                // below.
                RecordingChunk eegData = RecordingChunk.FromEDFFile(filePath, out EDFInfo edfInfo, out EDFTALList annotations);

                // A negative common rate means the channels don't share one sampling rate, and
                // such files are rejected.
                if (eegData.CommonSamplingRate < 0)
                {
                    throw new Exception("Multiple Sampling Rates not supported yet.");
                }

                // The first signed integer in the patient code becomes the id: "AB-12x" gives -12;
                // a code with no digits matches an empty string, TryParse fails and the id is -1.
                EDFPatientInfo edfPatientInfo = EDFPatientInfo.ParseFromEDFInfoPatientField(edfInfo.PatientInfo);
                int idNumber;
                if (!int.TryParse(Regex.Match(edfPatientInfo.Code, @"-?\d+").Value, out idNumber))
                {
                    idNumber = -1;
                }

                NFMarkerPackage markers = null;

                if (annotations != null)
                {
                    // Markers are built only when the EDF file has annotations, using the common
                    // sampling rate as an integer.
                    markers = NFMarkerPackage.FromEDFAnnotations(annotations, eegData.CommonSamplingRateInt);
                }

                // This check runs after marker parsing, so EDF files without channels still go
                // through annotation parsing before being rejected.
                if (eegData.Channels.IsNullOrEmpty())
                {
                    throw new Exception("No Channel Data found in the EDF file. is it correctly formatted?");
                }

                // Only patient fields and marker labels are filled from the EDF header;
                // RecordingInfo is whatever NFSummary(true) provides.
                var summary = new NFSummary(true)
                {
                    MarkerLabels = markers?.Labels,
                    PatientInfo = new PatientInformation
                    {
                        FirstName = edfPatientInfo.Name,
                        LastName = edfPatientInfo.LastName,
                        Gender = edfPatientInfo.Gender,
                        DateOfBirth = edfPatientInfo.DOB,
                        PatientId = idNumber,
                    }
                };

                var doc = new NFXDocument
                {
                    DocumentAnnotations = markers != null ? new NFAnnotations
                    {
                        NFMarkers = markers.Markers,
                    } : null,
                    RecordingData = new LargeFloatFile(eegData.GetDataSinglePrecision(), new MultiChannelDataDefinition
                    {
                        SamplingRate = eegData.CommonSamplingRate,
                        StartDateTime = edfInfo.GetEdfTime(),
                        ChannelNames = eegData.Channels.GetChannelList(),
                    }),
                    DocumentSummary = summary
                };

                doc.SetChannelMapInfo();
                doc.ResetLatestSaves();
                return doc;
            }

            // Set by _ensureCleanLabel in both .nfx paths; when true, the document is marked dirty
            // after its saved state is reset.
            var isDirty = false;

            if (extension.Equals(".nfx", StringComparison.InvariantCultureIgnoreCase))
            {
                var serializer = new NordenixSerialization(_binder);
                NFXDocument document;

                // Only FileLoadException sends control to the binary fallback below; every other
                // exception thrown in this block, including the explicit format checks, propagates
                // to the caller.
                try
                {
                    var nfxDocumentFile = new XDFFile<NFXDocumentXDFInfo>();
                    // A Result exception from Load is only logged and the code goes on; Wait
                    // blocks until the logger finishes.
                    Result result = nfxDocumentFile.Load(filePath);
                    if (result.Exception != null)
                    {
                        _nordenixLogger?.LogException(result.Exception).Wait();
                    }

                    bool isFloat = true;
                    // The EEG stream is tried as float first, then as double; isFloat then decides
                    // which type is read for the samples and the feedback stream.
                    LSLStream<float, NFXDocumentXDFInfo> eegStream = nfxDocumentFile.GetFloatStreamByStreamId(EEGStreamId);
                    LSLStream<double, NFXDocumentXDFInfo> eegStreamDouble = null;

                    if (eegStream == null)
                    {
                        eegStreamDouble = nfxDocumentFile.GetDoubleStreamByStreamId(EEGStreamId);
                        if (eegStreamDouble == null)
                        {
                            throw new Exception("No EEG stream found in the NFX file.");
                        }

                        isFloat = false;
                    }

                    NFXDocumentXDFInfo eegStreamInfo = isFloat ? eegStream.StreamInfo : eegStreamDouble.StreamInfo;

                    var metaDataDescription = eegStreamInfo.Description;
                    // Files written by _saveXDF always carry this Description, since it holds the
                    // summary, protocol and channel names.
                    if (metaDataDescription == null)
                    {
                        throw new Exception("No NFX description found in the NFX file");
                    }

                    LSLStream<int, NFXDocumentXDFInfo> markersStreamB = nfxDocumentFile.GetIntStreamByStreamId(MarkersStreamId);

                    var markerList = new NFMarker2List();

                    // note: in Markers stream: channel 0: labelIndex; channel 1: Start; channel 2: End
                    if (markersStreamB?.Samples != null && markersStreamB.Samples.Length == 3)
                    {
                        var n = markersStreamB.Samples[0].Count;
                        for (var i = 0; i < n; ++i)
                        {
                            markerList.Add(new NFMarker2()
                            {
                                LabelIndex = markersStreamB.Samples[0][i],
                                Start = markersStreamB.Samples[1][i],
                                End = markersStreamB.Samples[2][i]
                            });
                        }
                    }

                    // JSON markers from stream 4 are appended after any legacy markers in the same
                    // list, so a file holding both streams gets both sets.
                    LSLStream<string, NFXDocumentXDFInfo> markersStreamV2 = nfxDocumentFile.GetStringStreamByStreamId(MarkersV2StreamId);
                    if (markersStreamV2?.Samples != null && markersStreamV2.Samples.Length == 1)
                    {
                        var n = markersStreamV2.Samples[0].Count;
                        for (var i = 0; i < n; ++i)
                        {
                            markerList.Add(JsonConvert.DeserializeObject<NFMarker2>(markersStreamV2.Samples[0][i]));
                        }
                    }

                    // Missing summary or protocol metadata fall back to new default objects rather
                    // than failing the load.
                    var documentSummary = metaDataDescription.NFXDocument?.DocumentSummary ?? new NFSummary(true);

                    var annotations = new NFAnnotations
                    {
                        NFMarkers = markerList,
                    };

                    // Null samples are rejected for whichever type was actually found.
                    if (isFloat && eegStream.Samples == null)
                    {
                        throw new Exception("EEG Stream does not contain any samples.");
                    }

                    if (!isFloat && eegStreamDouble.Samples == null)
                    {
                        throw new Exception("EEG Stream does not contain any samples.");
                    }

                    // The channel count comes from the stream header, while the sample length is
                    // taken from channel 0 of the samples.
                    var channelCount = eegStreamInfo.ChannelCount;

                    var eegStreamData = new List<float[]>(channelCount);

                    int sampleLength = isFloat ? eegStream.Samples[0].Count : eegStreamDouble.Samples[0].Count;

                    for (var i = 0; i < channelCount; ++i)
                    {
                        var samples = new float[sampleLength];
                        for (var j = 0; j < sampleLength; ++j)
                        {
                            // Double streams are narrowed to float, so values beyond float
                            // precision are rounded.
                            samples[j] = isFloat ? eegStream.Samples[i][j] : (float)eegStreamDouble.Samples[i][j];
                        }

                        eegStreamData.Add(samples);
                    }

                    document = new NFXDocument
                    {
                        DocumentSummary = documentSummary,
                        DocumentAnnotations = annotations,
                        NFBProtocol = metaDataDescription.NFXDocument?.NFBProtocol ?? new NFBProtocol(),
                        RecordingData = new LargeFloatFile(eegStreamData, new MultiChannelDataDefinition
                        {
                            SamplingRate = eegStreamInfo.NominalSamplingRate,
                            StartDateTime = File.GetLastWriteTime(filePath),
                            ChannelNames = metaDataDescription.NFXDocument?.EEGChannels
                        })
                    };

                    // Runs before feedback is attached and may rewrite marker label indices; the
                    // result is held back until after the saved-state reset.
                    isDirty = _ensureCleanLabel(document);

                    LSLStream<float, NFXDocumentXDFInfo> feedbackStreamSingle = null;
                    LSLStream<double, NFXDocumentXDFInfo> feedbackStreamDouble = null;

                    // Feedback is looked up in the same numeric type as the EEG stream, so a
                    // feedback stream of the other type at id 3 is not found here.
                    if (isFloat)
                    {
                        feedbackStreamSingle = nfxDocumentFile.GetFloatStreamByStreamId(FeedbackStreamId);
                    }
                    else
                    {
                        feedbackStreamDouble = nfxDocumentFile.GetDoubleStreamByStreamId(FeedbackStreamId);
                    }

                    if (feedbackStreamSingle != null || feedbackStreamDouble != null)
                    {
                        if (isFloat && feedbackStreamSingle.Samples == null)
                        {
                            throw new Exception("Stream does not contain any feedback samples.");
                        }

                        if (!isFloat && feedbackStreamDouble.Samples == null)
                        {
                            throw new Exception("Stream does not contain any feedback samples.");
                        }

                        NFXDocumentXDFInfo feedbackStreamInfo = isFloat ? feedbackStreamSingle.StreamInfo : feedbackStreamDouble.StreamInfo;
                        var feedbackChannelCount = feedbackStreamInfo.ChannelCount;

                        var feedbackData = new List<float[]>(feedbackChannelCount);

                        // Same conversion as the EEG stream: channel count from the header, sample
                        // length from channel 0, and doubles narrowed to float.
                        int feedbackSampleLength = isFloat ? feedbackStreamSingle.Samples[0].Count : feedbackStreamDouble.Samples[0].Count;
                        for (var i = 0; i < feedbackChannelCount; ++i)
                        {
                            var samples = new float[feedbackSampleLength];
                            for (var j = 0; j < feedbackSampleLength; ++j)
                            {
                                samples[j] = isFloat ? feedbackStreamSingle.Samples[i][j] : (float)feedbackStreamDouble.Samples[i][j];
                            }

                            feedbackData.Add(samples);
                        }

                        // Feedback channel names come from the embedded metadata and are null when
                        // _saveXDF had none to write.
                        document.FeedbackStats = new LargeFloatFile(feedbackData, new MultiChannelDataDefinition
                        {
                            SamplingRate = feedbackStreamInfo.NominalSamplingRate,
                            StartDateTime = File.GetLastWriteTime(filePath),
                            ChannelNames = metaDataDescription?.NFXDocument?.FeedbackChannels
                        });
                    }

                    // The reset comes before SetDirty, so a label repair made while loading still
                    // counts as an unsaved change.
                    document.ResetLatestSaves();

                    if (isDirty)
                    {
                        document.SetDirty();
                    }

                    document.SetChannelMapInfo();
                    return document;
                }
                catch (FileLoadException)
                {
                    // Switch to binary deserialization.
                    // This doc is not in XDF format.
                    // Use legacy serializer and deserializer.
                }

                try
                {
                    // Any failure here, including a null result, is rethrown as ArgumentException
                    // with the original exception as inner exception.
                    document = serializer.LoadBinary<NFXDocument>(filePath);
                    isDirty = _ensureCleanLabel(document);
                    if (document == null)
                    {
                        throw new Exception();
                    }
                }
                catch (Exception e)
                {
                    throw new ArgumentException("Unable to open specified file: " + filePath, nameof(filePath), e);
                }

                try
                {
                    // Failures in the reset, SetDirty or channel mapping are wrapped in one
                    // exception that points to channel mapping.
                    document.ResetLatestSaves();

                    if (isDirty)
                    {
                        document.SetDirty();
                    }

                    document.SetChannelMapInfo();
                }
                catch (Exception ex)
                {
                    throw new Exception("Something went wrong during channel mapping. See inner exception.", ex);
                }

                return document;
            }

            // .db and .set files are rejected with format-specific messages; any other extension
            // falls through to the generic exception.
            if (extension.Equals(".db", StringComparison.InvariantCultureIgnoreCase))
            {
                throw new NotSupportedException("*.db files are usually patient database files. They are not EEG recordings. "
                                                            + "If you want to change the path to the patient database, please open NF-EEG from the Nordenix Suite Main Menu and go to Menu->Home->Database " + Path.GetFileName(filePath));
            }

            if (extension.Equals(".set", StringComparison.InvariantCultureIgnoreCase))
            {
                throw new NotSupportedException("*.set files are recordings or cleaned files in EEGLAB format. If you want to open this set file in EEGLAB, " +
                                                "use the Nordenix Suite Main page and launch EEGLAB. " + Path.GetFileName(filePath));
            }

            throw new NotSupportedException("Specified file is not supported. " + Path.GetFileName(filePath));
        }

        /// <summary>
        /// Builds one document from NFBaseline.xdf followed by NFSession.xdf in sessionFolder,
        /// shifting session markers by the baseline length and adding a marker where the session
        /// starts. Returns false when the baseline has no channels; otherwise returns CanSave of
        /// the save status.
        /// </summary>
        public static bool SaveFeedbackFile(NFBProtocol nfbProtocol, string filePathToSave, string sessionFolder, PatientInformation patientInformation)
        {
            // first, get a metadata so that we can get the number of samples in the eeg:
            RecordingChunk baselineChunk = RecordingChunk.FromXDFFile(Path.Combine(sessionFolder, "NFBaseline.xdf"), out RecordingChunkXDFMetaData<LSLStreamInfo> baselineMetaData);
            if (baselineChunk == null || baselineChunk.Channels.Count == 0)
            {
                return false;
            }

            // Channel 0's length is the baseline sample count: 60 s at 256 Hz gives 15360, so a
            // session marker at sample 100 ends up at 15460 in the joined recording.
            int baselineSamples = baselineChunk.Channels[0].Data.Length;

            string sessionFile = Path.Combine(sessionFolder, "NFSession.xdf");
            RecordingChunk sessionChunk = RecordingChunk.FromXDFFile(sessionFile, out RecordingChunkXDFMetaData<LSLStreamInfo> sessionMetaData);
            // Feedback statistics are the first stream named "FeedbackStat" in the session file.
            RecordingChunk sessionStats = RecordingChunk.GetFirstStreamFromXDFFile(sessionFile, "FeedbackStat");
            // Baseline comes first in the merged data, which is why session markers are offset by
            // baselineSamples.
            RecordingChunk concatenatedChunk = RecordingChunk.Merge(baselineChunk, sessionChunk);

            // Labels start from the default list; _mergeMarkers appends any label name it doesn't
            // find there.
            NFMarkerLabelList markerLabels = NFMarkerLabelList.GetDefaultMarkerLabelList();
            var predefinedLabelIndices = new HashSet<int>() { };
            var predefinedMarkers = new List<NFMarker2>();

            var merged = new mergedLabels
            {
                markerLabels = markerLabels,
                predefinedLabelIndices = predefinedLabelIndices,
                predefinedMarkers = predefinedMarkers
            };

            // The baseline is merged before the session, so labels first seen in the baseline get
            // the lower new indices.
            _mergeMarkers(baselineMetaData, 0, ref merged);
            _mergeMarkers(sessionMetaData, baselineSamples, ref merged);

            // if there are any predefined markers, we will update their length if they are the same as they appeared in PredefinedMarkerIntervals
            foreach (int index in predefinedLabelIndices)
            {
                // Every label index that received a marker is checked; a definition found by the
                // label's name is applied to that label.
                var label = markerLabels[index];
                PredefinedLiveMarkerDefinition predefinedLiveMarkerDefinition = PredefinedMarkerIntervals.FindDefinition(label.Name);
                if (predefinedLiveMarkerDefinition != null)
                {
                    PredefinedMarkerIntervals.ApplyDefinition(label, predefinedLiveMarkerDefinition);
                }
            }

            // Added last, so its index is Count - 1; the zero-length marker at baselineSamples
            // marks where the session data begins in the joined recording.
            markerLabels.Add(NFMarkerLabelList.GetDefaultFeedbackSessionMarkerLabel());

            var annotations = new NFAnnotations()
            {
                NFMarkers = new NFMarker2List()
                {
                    new NFMarker2()
                    {
                        Start = baselineSamples,
                        End = baselineSamples,
                        LabelIndex = markerLabels.Count -1
                    }
                }
            };

            foreach (var index in predefinedLabelIndices)
            {
                // For each label, its markers go through IntervalHelper.MergeIntervals as
                // Start/End intervals, and each returned interval becomes one marker.
                var indexSpecificMarkers = predefinedMarkers.Where(m => m.LabelIndex == index);
                var intervals = IntervalHelper.MergeIntervals(indexSpecificMarkers.Select(m => new Interval(m.Start, m.End)).ToArray());
                foreach (var interval in intervals)
                {
                    annotations.NFMarkers.Add(new NFMarker2()
                    {
                        Start = interval.Start,
                        End = interval.End,
                        LabelIndex = index
                    });
                }
            }

            // Channel names come only from the baseline file and are used for the whole joined
            // recording.
            var channelNames = baselineChunk.Channels.GetChannelList();

            // The current time is used for the recording time and for both data start times.
            var date = DateTime.Now;

            var summary = new NFSummary(true)
            {
                RecordingInfo = new RecordingInformation
                {
                    RecordingType = "Neurofeedback",
                    RecordingTime = date,
                    Clinician = "<>",
                    Comments = "Feedback session.",
                    Technician = "<>",
                    DeviceType = "Unknown",
                    DeviceSerialNumber = "Unknown",
                    EyesOpenClosed = "Neurofeedback".ToLower(),
                    Diagnosis = "Other",
                    DiagnosisList = new List<PatientDiagnosisType> { PatientDiagnosisType.Other }
                },
                PatientInfo = patientInformation,
                MarkerLabels = markerLabels,
            };

            var doc = new NFXDocument
            {
                DocumentAnnotations = annotations,
                RecordingData = new LargeFloatFile(concatenatedChunk.GetDataSinglePrecision(), new MultiChannelDataDefinition
                {
                    SamplingRate = (int)baselineMetaData.EEGStreamInfo.NominalSamplingRate,
                    StartDateTime = date,
                    ChannelNames = channelNames
                }),
                DocumentSummary = summary,
                FeedbackStats = new LargeFloatFile(sessionStats.GetDataSinglePrecision(), new MultiChannelDataDefinition
                {
                    SamplingRate = sessionStats.Channels[0].SamplingRate,
                    StartDateTime = date,
                    ChannelNames = sessionStats.Channels.GetChannelList()
                }),
                NFBProtocol = nfbProtocol
            };

            // Both data sets are fully loaded before the document is saved.
            doc.RecordingData.LoadAllData();
            doc.FeedbackStats.LoadAllData();

            return SaveNFXDocument(doc, filePathToSave).CanSave;
        }

        /// <summary>
        /// Carries the merge state for _mergeMarkers. All three fields are references, so
        /// SaveFeedbackFile's own local list and set variables see every addition.
        /// </summary>
        private struct mergedLabels
        {
            public NFMarkerLabelList markerLabels;
            public HashSet<int> predefinedLabelIndices;
            public List<NFMarker2> predefinedMarkers;
        }

        /// <summary>
        /// Appends each non-clean marker from one XDF file's event streams to the merged list,
        /// mapping its label to the merged label list by name and shifting Start and End by
        /// sampleIndexOffset.
        /// </summary>
        private static void _mergeMarkers(RecordingChunkXDFMetaData<LSLStreamInfo> metaData, int sampleIndexOffset, ref mergedLabels a)
        {
            if (metaData.EventsStream == null)
            {
                return;
            }

            NFMarkerPackage package = NFMarkerPackage.FromXDFEventStreams(metaData);
            if (package == null)
            {
                return;
            }

            foreach (var marker in package.Markers)
            {
                // Index 0 is where _ensureCleanLabel keeps the Clean label, so indices below 1 are
                // skipped.
                if (marker.LabelIndex < 1) // ignore clean markers
                {
                    continue;
                }

                // Looked up in the package's own label list, whose order can differ from the
                // merged list.
                NFMarkerLabel packageLabel = package.Labels[marker.LabelIndex];

                // we need to go through the labels of the first part of the chunked file and reformat the labels and analyze the markers:
                var labelIndex = a.markerLabels.FindIndex(l => l.Name == packageLabel.Name);
                if (labelIndex < 0)
                {
                    a.markerLabels.Add(packageLabel);
                    labelIndex = a.markerLabels.Count - 1;
                }

                // The set removes duplicates, and it ends up holding every label index that has a
                // marker, not only predefined ones.
                a.predefinedLabelIndices.Add(labelIndex);
                a.predefinedMarkers.Add(new NFMarker2()
                {
                    Start = sampleIndexOffset + marker.Start,
                    End = sampleIndexOffset + marker.End,
                    LabelIndex = labelIndex
                });
            }
        }

        /// <summary>
        /// Keeps a label named "Clean" at index 0 with the clean color, remapping marker label
        /// indices whenever labels shift. Returns true if anything was changed. It returns false
        /// with no change when the summary, annotations or marker list is null.
        /// </summary>
        private static bool _ensureCleanLabel(NFXDocument nFXDocument)
        {
            NFSummary summary = nFXDocument.DocumentSummary;
            if (summary == null)
            {
                return false;
            }

            NFAnnotations annotations = nFXDocument.DocumentAnnotations;
            if (annotations == null)
            {
                return false;
            }

            NFMarker2List markersV2 = annotations.NFMarkers;
            if (markersV2 == null)
            {
                return false;
            }

            var isDirty = false;
            NFMarkerLabelList labelsList = summary.MarkerLabels;
            if (labelsList == null)
            {
                // A missing label list is replaced by the default list, which is then checked for
                // Clean like any other.
                labelsList = NFMarkerLabelList.GetDefaultMarkerLabelList();
                summary.MarkerLabels = labelsList;
                isDirty = true;
            }

            var cleanIndex = labelsList.FindIndex(l => l.Name == "Clean");
            if (cleanIndex < 0)
            {
                // Inserting at 0 shifts every existing label up by one, so every marker's index is
                // raised by one: a marker at 2 moves to 3.
                labelsList.Insert(0, new NFMarkerLabel
                {
                    Name = "Clean",
                    Abbreviation = "Cl",
                    Type = (int)NFMarkerType.Artifact,
                    Color = MarkerDefaults.CleanColorString
                });

                if (markersV2 != null)
                {
                    foreach (var marker in markersV2)
                    {
                        ++marker.LabelIndex;
                    }
                }

                isDirty = true;
                cleanIndex = 0;
            }

            // Example with Clean at 3: markers at 3 become 0, markers at 0 to 2 move to 1 to 3,
            // and markers above 3 keep their index because labels after position 3 don't move.
            if (cleanIndex > 0) // Clean is not the 0-th marker.
            {
                // Move the clean label to the front.
                var cleanLabel = labelsList[cleanIndex];
                labelsList.RemoveAt(cleanIndex);
                labelsList.Insert(0, cleanLabel);

                if (markersV2 != null)
                {
                    foreach (var marker in markersV2)
                    {
                        if (marker.LabelIndex == cleanIndex)
                        {
                            marker.LabelIndex = 0;
                        }
                        else if (marker.LabelIndex < cleanIndex)
                        {
                            ++marker.LabelIndex;
                        }
                    }
                }

                isDirty = true;
                cleanIndex = 0;
            }

            // The Clean label's color is forced to the default even when its position was already
            // correct.
            NFMarkerLabel cleanLabel2 = labelsList[cleanIndex];
            if (cleanLabel2.Color != MarkerDefaults.CleanColorString)
            {
                cleanLabel2.Color = MarkerDefaults.CleanColorString;
                isDirty = true;
            }
            return isDirty;
        }
    }
}
