/*
 * Tests the saving, reading and export of recording documents. Recording builds a document of
 * known sines, with a patient, recording details and one "Eyes" marker. The save tests write NFX
 * files and read them back through the document reader, and check the channels, the samples, the
 * markers, the patient and the save state. The export tests write EDF or XDF files, read them back
 * with the same reader, and check cropping, marker shifts, marker selection with a boundary
 * marker, a bipolar montage, and filtering that leaves the source document unchanged. Each test
 * writes to a unique temporary path and deletes it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.NFFile;
using Xunit;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Enums;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Zalbezo.Common.Services.DSP;

namespace Program.Tests.CoreDomain
{
    public class NFXDocumentTests
    {
        private const int Rate = 256;
        private static readonly List<string> Names = EEG1020Helper.NordenixChannelNames19.ToList();

        /// <summary>4 s (or more) of 19 channels, channel c a sine of (c + 1) Hz and 10 (c + 1) uV, one "Eyes" marker over second 2.</summary>
        internal static NFXDocument Recording(int seconds = 4)
        {
            var data = Names.Select((_, c) => Enumerable.Range(0, seconds * Rate)
                .Select(i => (float)(10 * (c + 1) * Math.Sin(2 * Math.PI * (c + 1) * i / Rate))).ToArray()).ToList();
            var summary = new NFSummary(true)
            {
                PatientInfo = new PatientInformation
                {
                    FirstName = "Ada", LastName = "Byron", PatientId = 42, Gender = "Female",
                    DateOfBirth = new DateTime(1990, 5, 17), Handedness = "Left", Ethnicity = "Unknown"
                },
                RecordingInfo = new RecordingInformation
                {
                    RecordingTime = new DateTime(2024, 3, 1, 9, 30, 0), DeviceType = "Q21", DeviceSerialNumber = "77",
                    EyesOpenClosed = "Eyes Closed", Technician = "Tech", Clinician = "Doc", RecordingType = "EEG"
                }
            };
            // The label list already holds an entry at index 0, which reads back as "Clean", so
            // this label is index 1, the LabelIndex the marker uses.
            summary.MarkerLabels.Add(new NFMarkerLabel { Name = "Eyes", Type = 0, Abbreviation = "Ey", Color = "#000000" });
            var document = new NFXDocument
            {
                DocumentSummary = summary,
                DocumentAnnotations = new NFAnnotations { NFMarkers = new NFMarker2List { new NFMarker2 { LabelIndex = 1, Start = 2 * Rate, End = 3 * Rate - 1 } } },
                RecordingData = new LargeFloatFile(data, new MultiChannelDataDefinition { SamplingRate = Rate, ChannelNames = Names, StartDateTime = DateTime.Now })
            };
            // Fills ChannelMapInfo, whose 19-entry map is checked after reading back.
            document.SetChannelMapInfo(); // as the reader does for every document it opens
            return document;
        }

        /// <summary>
        /// Uses a new GUID per call, so tests never share a file.
        /// </summary>
        private static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);

        [Fact]
        public void NfxDocumentSavedAndReadBackKeepsChannelsMarkersAndPatient()
        {
            var original = Recording();
            var path = TempFile(".nfx");
            try
            {
                Assert.True(NordenixDocumentReader.SaveNFXDocument(original, path).CanSave);
                var read = new NordenixDocumentReader().CreateFromFilePath(path);

                var chunk = read.RecordingData.CurrentChunk;
                Assert.Equal(Names, chunk.Channels.Select(c => c.Name));
                Assert.Equal(Rate, chunk.CommonSamplingRate);
                // NFX keeps the float samples exactly, not just within a tolerance.
                Assert.Equal(original.GetOriginalDataFloat(), read.GetOriginalDataFloat());
                var marker = Assert.Single(read.DocumentAnnotations.NFMarkers);
                Assert.Equal((1, 2 * Rate, 3 * Rate - 1), (marker.LabelIndex, marker.Start, marker.End));
                // The reader keeps label order, so the marker's index 1 still names "Eyes".
                Assert.Equal(new[] { "Clean", "Eyes" }, read.DocumentSummary.MarkerLabels.Select(l => l.Name));
                Assert.True(read.HasMarkerData(new NFMarkerLabel { Name = "Eyes" }));
                Assert.True(original.DocumentSummary.PatientInfo.IsSame(read.DocumentSummary.PatientInfo));
                Assert.Equal(original.DocumentSummary.RecordingInfo.RecordingTime, read.DocumentSummary.RecordingInfo.RecordingTime);
                // The stored "Eyes Closed" text reads back as the EyesClosed condition.
                Assert.Equal(EvaluatedCondition.EyesClosed, read.DocumentSummary.RecordingInfo.ConditionType);
                // A document just read has nothing pending to save.
                Assert.Equal(SaveStatus.DoNotSave, read.AnyChangeToBeSaved());
                Assert.Equal(19, read.ChannelMapInfo.Map19A.Length);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void DocumentWithoutPatientOrConditionIsNotSaved()
        {
            var document = Recording();
            // An empty last name and a missing condition are both reported in the same message,
            // and no file is written.
            document.DocumentSummary.PatientInfo.LastName = "";
            document.DocumentSummary.RecordingInfo.EyesOpenClosed = null;
            var path = TempFile(".nfx");
            var status = NordenixDocumentReader.SaveNFXDocument(document, path);
            Assert.False(status.CanSave);
            Assert.Contains("Last Name", status.Message);
            Assert.Contains("Condition is required", status.Message);
            Assert.False(File.Exists(path));
            // The test assembly's own path has an extension the reader does not take, so it throws
            // NotSupportedException.
            Assert.Throws<NotSupportedException>(() => new NordenixDocumentReader().CreateFromFilePath(typeof(NFXDocumentTests).Assembly.Location));
        }

        /// <summary>Born 1990-05-17, recorded a week before the 34th birthday: 33 for the norms and the export.</summary>
        [Fact]
        public void AgeAtRecordingAWeekBeforeTheBirthdayIsTheCalendarAge()
        {
            var summary = Recording().DocumentSummary;
            summary.RecordingInfo.RecordingTime = new DateTime(2024, 5, 10);
            Assert.Equal((33, 33), (summary.PatientAgeAtRecording, summary.GetXDFSubject().Age));
        }

        [Fact]
        public void RecordingChangeOfADocumentWithoutPatientIsOfferedForSaving()
        {
            var document = Recording();
            // With no patient, ResetLatestSaves makes the current state the baseline, so nothing
            // is pending until the technician changes.
            document.DocumentSummary.PatientInfo = null;
            document.ResetLatestSaves();
            Assert.Equal(SaveStatus.DoNotSave, document.AnyChangeToBeSaved());
            document.DocumentSummary.RecordingInfo.Technician = "Other";
            Assert.Equal(SaveStatus.SaveFile, document.AnyChangeToBeSaved());
        }

        [Fact]
        public void EdfExportReadsBackWithPatientAndMarkers()
        {
            var path = TempFile(".edf");
            try
            {
                // IndexMin of -1 exports the whole recording; no DSP service is needed because no
                // filtering is set.
                var result = Recording().ExportToEDF(new NFXExportSettings { FilePath = path, IndexMin = -1 }, null);
                Assert.True(result.IsSuccessful, result.Exception?.ToString());

                var read = new NordenixDocumentReader().CreateFromFilePath(path);
                var chunk = read.RecordingData.CurrentChunk;
                Assert.Equal(Names, chunk.Channels.Select(c => c.Name));
                // 4 s at 256 Hz is 1024 samples per channel.
                Assert.Equal(4 * Rate, chunk.Channels[0].Data.Length);
                // 16-bit EDF samples over each channel's own range: within 0.1 % of it.
                var expected = Recording().GetUnMontagedData();
                for (var c = 0; c < 19; c++)
                    Assert.All(chunk.Channels[c].Data.Zip(expected[c]), p => Assert.InRange(p.First - p.Second, -0.02 * (c + 1), 0.02 * (c + 1)));
                var patient = read.DocumentSummary.PatientInfo;
                Assert.Equal(("Ada", "Byron", 42, new DateTime(1990, 5, 17)), (patient.FirstName, patient.LastName, patient.PatientId, patient.DateOfBirth));
                var marker = Assert.Single(read.DocumentAnnotations.NFMarkers);
                // The EDF marker is resolved through the label list read back with it.
                Assert.Equal("Eyes", read.DocumentSummary.MarkerLabels[marker.LabelIndex].Name);
                Assert.Equal((2 * Rate, 3 * Rate - 1), (marker.Start, marker.End));
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void CroppedEdfExportShiftsTheMarkersIntoItsWindow()
        {
            var document = Recording(8);
            // 0.5 to 1.5 s, samples 128 to 384, which starts before the export window.
            document.DocumentAnnotations.NFMarkers.Add(new NFMarker2 { LabelIndex = 1, Start = Rate / 2, End = 3 * Rate / 2 });
            // 4.5 to 6 s, samples 1152 to 1536, which ends after the window.
            document.DocumentAnnotations.NFMarkers.Add(new NFMarker2 { LabelIndex = 1, Start = 9 * Rate / 2, End = 6 * Rate });
            var path = TempFile(".edf");
            try
            {
                // Seconds 1 to 5 (one EDF record): markers over 0.5-1.5 s, 2-3 s and 4.5-6 s fall at 0, 1 and 3.5 s of it.
                var result = document.ExportToEDF(new NFXExportSettings { FilePath = path, IndexMin = Rate, IndexMax = 5 * Rate }, null);
                Assert.True(result.IsSuccessful, result.Exception?.ToString());
                var read = new NordenixDocumentReader().CreateFromFilePath(path);
                // IndexMin 256 and IndexMax 1280 give 1024 samples, so IndexMax is not included.
                Assert.Equal(4 * Rate, read.RecordingData.CurrentChunk.Channels[0].Data.Length);
                // The first marker is clipped to the window start at 0; the others move back by
                // 256 samples, for example 1152 to 896.
                Assert.Equal(new[] { 0, Rate, 7 * Rate / 2 }, read.DocumentAnnotations.NFMarkers.Select(m => m.Start).OrderBy(s => s));
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void XdfExportOfSelectedMarkersJoinsTheirSpansWithABoundary()
        {
            var document = Recording();
            // A second label-1 marker over second 0, samples 0 to 255, placed first in the list.
            document.DocumentAnnotations.NFMarkers.Insert(0, new NFMarker2 { LabelIndex = 1, Start = 0, End = Rate - 1 });
            var path = TempFile(".xdf");
            try
            {
                // Only spans of label 1 are exported: seconds 0 and 2, 512 samples in all.
                var result = document.ExportToXDF(new NFXExportSettings { FilePath = path, IndexMin = -1, SelectedMarkerLabels = new List<int> { 1 } }, null);
                Assert.True(result.IsSuccessful, result.Exception?.ToString());
                var read = new NordenixDocumentReader().CreateFromFilePath(path);
                var raw = document.GetUnMontagedData()[0];
                // XDF values are compared within 1e-3.
                Assert.Equal(raw.Take(Rate).Concat(raw.Skip(2 * Rate).Take(Rate)), read.RecordingData.CurrentChunk.Channels[0].Data, (x, y) => Math.Abs(x - y) < 1e-3);
                var boundary = Assert.Single(read.DocumentAnnotations.NFMarkers);
                // The single boundary marker sits at sample 256, where the second span joins the
                // first.
                Assert.Equal(Rate, boundary.Start);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void MontagedXdfExportReadsBackAsBipolarChannels()
        {
            var path = TempFile(".xdf");
            try
            {
                var settings = new NFXExportSettings
                {
                    FilePath = path, IndexMin = -1, MontageType = MontageType.TransverseBipolarMontage,
                    MontageSetting = new MontageOutputSetting { OutputView = ChannelViewType.ViewA }
                };
                var result = Recording().ExportToXDF(settings, null);
                Assert.True(result.IsSuccessful, result.Exception?.ToString());

                var read = new NordenixDocumentReader().CreateFromFilePath(path);
                var chunk = read.RecordingData.CurrentChunk;
                // The transverse bipolar montage on view A gives 17 channels, the first being Fp1
                // minus Fz.
                Assert.Equal(17, chunk.Channels.Count);
                Assert.Equal("Fp1-Fz", chunk.Channels[0].Name);
                var raw = Recording().GetUnMontagedData();
                int fp1 = Names.IndexOf("Fp1"), fz = Names.IndexOf("Fz");
                // Every 37th sample of the first channel must equal raw Fp1 minus raw Fz to three
                // decimals.
                for (var i = 0; i < 4 * Rate; i += 37)
                    Assert.Equal(raw[fp1][i] - raw[fz][i], chunk.Channels[0].Data[i], 3);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void FilteredExportFiltersACopyOfTheRecording()
        {
            var document = Recording(8);
            var path = TempFile(".xdf");
            try
            {
                // A 0.5-5 Hz band pass as the export dialog sets it, through the programs' DSP service.
                var settings = new NFXExportSettings
                {
                    FilePath = path, IndexMin = -1, FilteringSettings = new BasicFilteringOptions(NotchType.None, true, 0.5, 5, false, 1, false),
                    MontageSetting = new MontageOutputSetting { OutputView = ChannelViewType.ViewRaw }
                };
                // Filtering needs the DSP service passed here; the other exports pass null.
                Assert.True(document.ExportToXDF(settings, new ADSPService()).IsSuccessful);
                var filtered = new NordenixDocumentReader().CreateFromFilePath(path).RecordingData.CurrentChunk;
                // Skips the first 1024 samples while the filters settle; a sine of amplitude A has
                // an RMS of A divided by the square root of 2.
                double Rms(double[] v) => Math.Sqrt(v.Skip(4 * Rate).Average(x => x * x)); // after the filters settle
                // Channel 1 is a 2 Hz sine of 20 uV, so its unfiltered RMS is about 14.14 and the
                // ratio must stay between 0.8 and 1.1.
                Assert.InRange(Rms(filtered.Channels[1].Data) / (20 / Math.Sqrt(2)), 0.8, 1.1); // 2 Hz passes
                // Channel 18 is a 19 Hz sine of 190 uV, which must fall below 5 % of its RMS.
                Assert.InRange(Rms(filtered.Channels[18].Data) / (190 / Math.Sqrt(2)), 0, 0.05); // 19 Hz does not
                // The export filters its own data, so the document still matches a freshly built
                // one.
                Assert.Equal(Recording(8).GetOriginalDataFloat(), document.GetOriginalDataFloat());
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void RawXdfExportWithBoundaryMarkerReadsBackItsBoundary()
        {
            var path = TempFile(".xdf");
            try
            {
                // With BoundaryMarkerLabelId 1, the Eyes marker at sample 512 comes back as the
                // only marker, under the boundary label, and the samples are unchanged.
                var result = Recording().RawExportToXDF(new NFXExportSettings { FilePath = path, IndexMin = -1, BoundaryMarkerLabelId = 1 });
                Assert.True(result.IsSuccessful, result.Exception?.ToString());

                var read = new NordenixDocumentReader().CreateFromFilePath(path);
                Assert.Equal(Recording().GetOriginalDataFloat(), read.GetOriginalDataFloat());
                var boundary = Assert.Single(read.DocumentAnnotations.NFMarkers);
                Assert.Equal(2 * Rate, boundary.Start);
                Assert.Equal(MarkerConsts.BoundaryMarkerName, read.DocumentSummary.MarkerLabels[boundary.LabelIndex].Name);
            }
            finally { File.Delete(path); }
        }
    }
}
