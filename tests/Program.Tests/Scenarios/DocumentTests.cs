/*
 * Writes known NFE recordings, opens them through the document adapter, and checks that reading,
 * saving as .nfx and exporting keep the samples and patient data. DocumentKit builds each
 * recording from a per-channel sine generator and opens it with a linked-ears view-A montage.
 * DocumentTests round-trips a saved document through each of four export formats, reads NFE dates
 * back under a day-first culture, and checks the path and error text of the XDF export helper.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using MelroTor.Scenarios.Document;
using MelroTor.Scenarios.Helpers;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.NFFile;
using Program.Tests.Engine;
using Xunit;
using Zalbezo.Common.Services.DSP;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;

namespace Program.Tests.Scenarios
{
    /// <summary>
    /// Known recordings for the document tests: 19 channels at 256 Hz, channel c a sine of 10 Hz and (c + 1) µV.
    /// </summary>
    public static class DocumentKit
    {
        /// <summary>
        /// Every length is seconds times this rate; for example, 20 s gives 5120 samples.
        /// </summary>
        public const int SamplingRate = 256;

        /// <summary>
        /// Sample t lies at t / 256 s, so the output holds exactly frequency × seconds periods.
        /// </summary>
        public static float[] Sine(double frequency, double amplitude, int seconds) =>
            Enumerable.Range(0, SamplingRate * seconds)
                .Select(t => (float)(amplitude * Math.Sin(2 * Math.PI * frequency * t / SamplingRate))).ToArray();

        /// <summary>Writes an NFE file, the plainest recording the document reader opens.</summary>
        public static string WriteNfe(string folder, int seconds, Func<int, float[]> channel)
        {
            var path = Path.Combine(folder, "known.nfe");
            new NfeOrNfbFile
            {
                // The delegate is called with channel indices 0 to 18, one array per channel.
                Data = Enumerable.Range(0, 19).Select(channel).ToList(),
                MetaData = new NfBMetaData { PatientName = "Ada Lovelace", PatientId = 7, Sex = "Female", DOB = new DateTime(1990, 5, 17), RecordingDateTime = new DateTime(2024, 3, 1, 9, 30, 0) }
            }.ToFile(path);
            return path;
        }

        public static NFXDocumentAdapter Open(string path)
        {
            var adapter = new NFXDocumentAdapter(new ADSPService());
            adapter.FromNFXDocumentFilePath(path);
            return adapter;
        }

        /// <summary>
        /// The default filtering is used unless a caller passes its own.
        /// </summary>
        public static SeazonedDataOptions LinkedEarsViewA(BasicFilteringOptions filtering = null) => new SeazonedDataOptions
        {
            MontageSettings = new MontageOptions
            {
                MontageType = MontageType.LinkedEars,
                OutputSetting = new MontageOutputSetting { OutputView = ChannelViewType.ViewA, IncludeHR = false }
            },
            FilteringOptions = filtering ?? new BasicFilteringOptions(NotchType.None, false, 1, 40, false, 3, true)
        };
    }

    public class DocumentTests
    {
        [Fact]
        public void OpensSavesAndExportsADocumentThatReadsBack()
        {
            var folder = EngineKit.TempFolder();
            var adapter = DocumentKit.Open(DocumentKit.WriteNfe(folder, 20, c => DocumentKit.Sine(10, c + 1, 20)));
            Assert.Equal(256, adapter.SamplingRate);
            Assert.Equal(20 * 256, adapter.GetTotalNumberOfSamples());
            Assert.Equal("Ada", adapter.GetPatientInformation().FirstName);

            // Saving asks for a condition; the document is then written as .nfx and opens again with the same samples.
            adapter.SetDefaultsInSummary();
            var nfx = Path.Combine(folder, "saved.nfx");
            // Saving is refused until a condition is set.
            Assert.False(adapter.ToFile(nfx).CanSave);
            adapter.SetCondition(EvaluatedCondition.EyesClosed);
            // On failure the assertion shows CanSave's message.
            Assert.True(adapter.ToFile(nfx).CanSave, adapter.CanSave().Message);
            var saved = DocumentKit.Open(nfx);
            Assert.Equal(EvaluatedCondition.EyesClosed, saved.Condition);
            Assert.Equal("Lovelace", saved.GetPatientInformation().LastName);
            saved.SetSeazonedData(DocumentKit.LinkedEarsViewA());
            var data = saved.GetSeazonedData(false);
            Assert.Equal(19, data.Count);
            // Expects channel 4's raw sine (amplitude 5) at sample 3 to within four decimals after
            // montage and filtering.
            Assert.Equal(5.0 * Math.Sin(2 * Math.PI * 10 * 3 / 256.0), data[4][3], 4);

            // Builds the export settings for one file name, with the same montage and filter as
            // DocumentKit.
            var settings = new Func<string, NFXExportSettings>(name => new NFXExportSettings
            {
                FilePath = Path.Combine(folder, name),
                IndexMin = -1,
                MontageType = MontageType.LinkedEars,
                MontageSetting = new MontageOutputSetting { OutputView = ChannelViewType.ViewA, IncludeHR = false },
                FilteringSettings = new BasicFilteringOptions(NotchType.None, false, 1, 40, false, 3, true)
            });
            foreach (var name in new[] { "export.edf", "export.xdf", "export.nfe", "export.nfb" })
            {
                var export = settings(name);
                // The extension picks the exporter; NFE and NFB share one.
                var result = name.EndsWith(".edf") ? saved.ExportToEDF(export)
                    : name.EndsWith(".xdf") ? saved.ExportToXDF(export)
                    : saved.ExportAsNfeNfb(export);
                Assert.True(result.IsSuccessful, name + ": " + result.Exception);

                var back = DocumentKit.Open(export.FilePath);
                Assert.Equal(20 * 256, back.GetTotalNumberOfSamples());
                back.SetSeazonedData(DocumentKit.LinkedEarsViewA());
                var read = back.GetSeazonedData(false);
                Assert.Equal(19, read.Count);
                // EDF stores 16-bit samples over the channel's range; the others keep floats.
                Assert.Equal(data[4][3], read[4][3], name.EndsWith(".edf") ? 1 : 4);
                // Compares 50 samples of the last channel, starting at 100, with a per-sample
                // tolerance of 0.1 for EDF and 1e-4 otherwise.
                Assert.Equal(data[18].Skip(100).Take(50), read[18].Skip(100).Take(50), (x, y) => Math.Abs(x - y) <= (name.EndsWith(".edf") ? 0.1 : 1e-4));
            }
        }

        [Fact]
        public void NfeSavedOnADayFirstMachineReadsBackItsDates()
        {
            var culture = CultureInfo.CurrentCulture;
            // Under de-DE dates are written day first. Both the day and the month of the DOB are
            // at most 12, so a swapped read would still give a valid but wrong date that the
            // assertion catches.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var path = Path.Combine(EngineKit.TempFolder(), "de.nfe");
                var dates = new NfBMetaData { DOB = new DateTime(1990, 3, 5), RecordingDateTime = new DateTime(2024, 3, 1, 9, 30, 0) };
                new NfeOrNfbFile { Data = Enumerable.Range(0, 19).Select(_ => new float[256]).ToList(), MetaData = dates }.ToFile(path);
                var read = NfeOrNfbFile.FromFile(path).MetaData;
                Assert.Equal((dates.DOB, dates.RecordingDateTime), (read.DOB, read.RecordingDateTime));
            }
            finally
            {
                // Restored in finally, so a failed assertion does not leave later tests running
                // under de-DE.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ExportHelperWritesTheLinkedEarsXdfBesideTheWorkingFolder()
        {
            var folder = EngineKit.TempFolder();
            var adapter = DocumentKit.Open(DocumentKit.WriteNfe(folder, 10, c => DocumentKit.Sine(6, 2, 10)));
            adapter.SetDefaultsInSummary();
            adapter.SetCondition(EvaluatedCondition.EyesOpen);
            var nfx = Path.Combine(folder, "patient.nfx");
            Assert.True(adapter.ToFile(nfx).CanSave);
            var work = Directory.CreateDirectory(Path.Combine(folder, "work")).FullName;

            // The XDF takes the .nfx file's name and goes into the working folder.
            var xdf = ExportHelper.ExportNFXToXDFLinkedEarsMontagedUnfiltered(work, nfx);

            Assert.Equal(Path.Combine(work, "patient.xdf"), xdf);
            var back = DocumentKit.Open(xdf);
            Assert.Equal(10 * 256, back.GetTotalNumberOfSamples());
            // The message starts with the path and one separating character; Substring skips both,
            // leaving the fixed text.
            Assert.Equal("is not a nfx file", Assert.Throws<Exception>(() => ExportHelper.ExportNFXToXDFLinkedEarsMontagedUnfiltered(work, xdf)).Message.Substring(xdf.Length + 1));
        }
    }
}
