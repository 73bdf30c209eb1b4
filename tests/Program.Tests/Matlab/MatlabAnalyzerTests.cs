/*
 * Runs each MATLAB-backed analyzer far enough to write its binary settings file, then reads that
 * file back field by field to pin down its exact layout. Each analyzer is built with a fresh
 * working folder and a timer, given an input, and run through RunProcess. The run is expected to
 * fail once it looks for the runtime, and AssertRuntimeMissing checks that failure for each
 * platform. Most settings files land in the user's application-data folder under a fixed name,
 * while the HRV input goes into the working folder. Every read sequence ends by checking that the
 * stream is fully consumed, so an extra or missing field fails the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Nordenix.Common.Cloud;
using NordeNix.Common.ML2Wrapper;
using NordeNix.Common.ML2Wrapper.HRV;
using NordeNix.Common.ML2Wrapper.MagicProfiler;
using Xunit;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;

namespace Program.Tests.Matlab
{
    /// <summary>
    /// The analyzers write the settings file that the compiled MATLAB routine reads, then ask NordenixMatlabService
    /// for the library. No MATLAB Runtime is installed here, so each run ends without results.
    /// </summary>
    public class MatlabAnalyzerTests
    {
        /// <summary>
        /// Settings files are read back from this folder, so the tests expect the analyzers to
        /// write to this same application-data location.
        /// </summary>
        private static readonly string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        public MatlabAnalyzerTests()
        {
            // Created up front so that a missing folder on a fresh machine or build agent cannot
            // be what stops the run before the runtime lookup these tests wait for.
            Directory.CreateDirectory(AppData);
        }

        /// <summary>
        /// Each call names a new, unique folder under the temp path. Only the path is set and the
        /// folder itself is not created here; tests compare this path with the one written into the
        /// settings.
        /// </summary>
        private static NFMatlabAnalysisInformation Information() =>
            new() { WorkingFolder = Path.Combine(Path.GetTempPath(), "MatlabAnalyzerTests-" + Guid.NewGuid()) };

        /// <summary>
        /// Where the runtime detector knows the platform (Windows, macOS) and finds no runtime, the analyzer ends
        /// in the "Matlab Runtime not found" message; on any other platform the detector refuses to search.
        /// </summary>
        private static void AssertRuntimeMissing(Exception error)
        {
            // A run that finished without throwing would mean a runtime was found, which these
            // tests do not expect.
            Assert.NotNull(error);
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS())
                Assert.Equal("Matlab Runtime not found", error.Message);
            else
                Assert.IsType<PlatformNotSupportedException>(error.InnerException);
        }

        /// <summary>
        /// The reader owns the file stream and closes it when it is disposed.
        /// </summary>
        private static BinaryReader OpenSettings(string path) => new(File.OpenRead(path));

        /// <summary>
        /// Strings in the older settings layouts are an Int32 count followed by that many
        /// characters, decoded with BinaryReader's default UTF-8. For example, "/data/rec.xdf"
        /// reads as 13 followed by its 13 characters.
        /// </summary>
        private static string ReadChars(BinaryReader reader) => new(reader.ReadChars(reader.ReadInt32()));

        [Fact]
        public async Task GetLibAndGetNFBLibFindNoRuntime()
        {
            // GetLib is awaited and GetNFBLib is called directly. Both failures are recorded
            // instead of thrown, so the platform-specific checks below can compare them.
            var libError = await Record.ExceptionAsync(() => NordenixMatlabService.GetLib());
            var nfbError = Record.Exception(() => NordenixMatlabService.GetNFBLib());

            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS())
            {
                Assert.IsType<InvalidProgramException>(libError);
                Assert.IsType<InvalidProgramException>(nfbError);
            }
            else
            {
                // Outside Windows and macOS the failure arrives wrapped, with the platform refusal
                // as its inner exception, so only that inner type is checked.
                Assert.IsType<PlatformNotSupportedException>(libError.InnerException);
                Assert.IsType<PlatformNotSupportedException>(nfbError.InnerException);
            }
        }

        [Fact]
        public void AnalyzerWritesItsSettingsThenFindsNoRuntime()
        {
            var information = Information();
            var analyzer = new NordenixMatlabAnalyzer(information, new BasicTimer());
            var input = new NFMatlabAnalysisInputData
            {
                InputFile = "/data/rec.xdf",
                LowCutoffFrequency = 1,
                HighCutoffFrequency = 40,
                ExecuteLORETAAnalysis = true,
                ExecuteERPAnalysis = true,
                Channels2Retain = new[] { 1, 3 },
                ZScoreAvailabilityInformation = "unavailable"
            };

            // RunProcess is handed null as its first argument, and the settings file must already
            // be on disk by the time the run fails.
            AssertRuntimeMissing(Record.Exception(() => analyzer.RunProcess(null, input)));

            using var reader = OpenSettings(Path.Combine(AppData, "NFAnalysisSettings.bin"));
            // The file starts with a fixed integer header, then holds the input path and the
            // working folder as length-prefixed strings.
            Assert.Equal(6749, reader.ReadInt32());
            Assert.Equal("/data/rec.xdf", ReadChars(reader));
            Assert.Equal(information.WorkingFolder, ReadChars(reader));
            // The low and high cutoffs are written as doubles, in that order.
            Assert.Equal(new[] { 1.0, 40.0 }, new[] { reader.ReadDouble(), reader.ReadDouble() });
            // Four Int32 flags follow; with both analyses requested here, the first and third are
            // 1.
            Assert.Equal(new[] { 1, 0, 1, 0 }, new[] { reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32() });
            // The channels to retain are written as a count followed by one Int32 per channel: 2,
            // then 1 and 3.
            Assert.Equal(2, reader.ReadInt32());
            Assert.Equal(new[] { 1, 3 }, new[] { reader.ReadInt32(), reader.ReadInt32() });
            // A further Int32, 0 for this input, comes before the z-score availability text.
            Assert.Equal(0, reader.ReadInt32());
            Assert.Equal("unavailable", ReadChars(reader));
            // The position equalling the length proves that nothing is written after the last
            // field.
            Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
        }

        [Fact]
        public void MagicProfilerWritesItsSettingsThenFindsNoRuntime()
        {
            var information = Information();
            var profiler = new NordenixMagicProfiler(information, new BasicTimer());
            var input = new NordenixMagicProfilerInputData
            {
                EyesClosedFilePath = "ec.xdf",
                EyesOpenFilePath = "eo.xdf",
                ERPAudioTaskFilePath = "audio.xdf",
                AudioTaskScheme = 2,
                ERPAge = 41,
                WorkingDirectory = information.WorkingFolder,
                DumpPlots = true,
                EvaluateProfile = new EvaluateProfile { TBI = true, EEGBasedAge = true },
                IncludeZScores = true,
                Diagnoses = new List<string> { "ADHD", "PTSD" },
                TBIPhase = TBIPhase.SubAcute
            };

            AssertRuntimeMissing(Record.Exception(() => profiler.RunProcess(null, input)));

            using var reader = OpenSettings(Path.Combine(AppData, "NFMagicProfilerSettings.bin"));
            // The newer layouts open with two integers, a header and a 1, and write their strings
            // through ExternalSerializationHelper instead of as raw counted characters.
            Assert.Equal(new[] { 6779, 1 }, new[] { reader.ReadInt32(), reader.ReadInt32() });
            Assert.Equal("ec.xdf", ExternalSerializationHelper.DeserializeString(reader));
            Assert.Equal("eo.xdf", ExternalSerializationHelper.DeserializeString(reader));
            Assert.Equal("audio.xdf", ExternalSerializationHelper.DeserializeString(reader));
            Assert.Equal(2, reader.ReadInt32());
            // Fields the input leaves unset come back as null strings, so the layout keeps a slot
            // for each of them.
            Assert.Null(ExternalSerializationHelper.DeserializeString(reader));
            Assert.Equal(0, reader.ReadInt32());
            Assert.Null(ExternalSerializationHelper.DeserializeString(reader));
            Assert.Equal(new[] { 0, 41 }, new[] { reader.ReadInt32(), reader.ReadInt32() });
            Assert.Equal(information.WorkingFolder, ExternalSerializationHelper.DeserializeString(reader));
            Assert.Null(ExternalSerializationHelper.DeserializeString(reader));
            Assert.Equal(1, reader.ReadInt32());
            // The evaluate-profile flags take nine Int32 slots; with two flags set on the input,
            // exactly two slots read 1.
            var profile = new int[9];
            for (var i = 0; i < 9; i++) profile[i] = reader.ReadInt32();
            Assert.Equal(new[] { 0, 1, 0, 0, 0, 0, 0, 0, 1 }, profile);
            Assert.Equal(1, reader.ReadInt32());
            // The diagnoses follow as an ASCII string list and read back in their original order.
            Assert.Equal(new List<string> { "ADHD", "PTSD" }, reader.ReadASCIIListOfStrings());
            Assert.Equal(new[] { 0, 1 }, new[] { reader.ReadInt32(), reader.ReadInt32() });
            Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
        }

        [Fact]
        public void MagicComparisonWritesItsSettingsThenFindsNoRuntime()
        {
            var information = Information();
            var comparison = new NordenixMagicComparison(information, new BasicTimer());
            var input = new MagicComparisonInputData
            {
                WorkingDirectory = information.WorkingFolder,
                ECFiles = new List<string> { "ec1.xdf", "ec2.xdf" },
                ERPFiles = new List<string> { "erp1.xdf" },
                ERPTaskType = TaskType.Mixed,
                ERPAge = 30,
                EvaluateProfile = EvaluateProfile.FactoryAll()
            };

            AssertRuntimeMissing(Record.Exception(() => comparison.RunProcess(null, input)));

            using var reader = OpenSettings(Path.Combine(AppData, "NFMagicComparisonSettings.bin"));
            // This file has the same two-integer opening as the profiler, with a different header
            // value.
            Assert.Equal(new[] { 6879, 1 }, new[] { reader.ReadInt32(), reader.ReadInt32() });
            Assert.Equal(information.WorkingFolder, ExternalSerializationHelper.DeserializeString(reader));
            Assert.Null(ExternalSerializationHelper.DeserializeString(reader));
            Assert.Equal(new List<string> { "ec1.xdf", "ec2.xdf" }, reader.ReadASCIIListOfStrings());
            // An unset list reads back as null and still keeps its position in the layout; here
            // the middle list slot holds no list.
            Assert.Null(reader.ReadASCIIListOfStrings());
            Assert.Equal(new List<string> { "erp1.xdf" }, reader.ReadASCIIListOfStrings());
            Assert.Equal((int)TaskType.Mixed, reader.ReadInt32());
            Assert.Equal(new[] { 0, 30 }, new[] { reader.ReadInt32(), reader.ReadInt32() });
            var profile = new int[9];
            for (var i = 0; i < 9; i++) profile[i] = reader.ReadInt32();
            // EvaluateProfile.FactoryAll sets the first eight profile slots to 1 and leaves the
            // ninth at 0.
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 1, 1, 0 }, profile);
            Assert.Equal(0, reader.ReadInt32());
            Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
        }

        [Fact]
        public void HRVProcessWritesItsInputIntoTheWorkingFolderThenFindsNoRuntime()
        {
            var information = Information();
            var process = new HRVProcess(information, new BasicTimer());
            var input = new HRVAnalyzerInputData { SamplingRate = 256, Ecg = new[] { 0.5, -1.25, 2 } };

            AssertRuntimeMissing(Record.Exception(() => process.RunProcess(null, input)));

            // Unlike the other analyzers, HRV input is written into the analysis working folder,
            // so its path comes from the information object.
            using var reader = OpenSettings(Path.Combine(information.WorkingFolder, "NFHRVProcessInputData.bin"));
            Assert.Equal(new[] { 0xfe9a, 1 }, new[] { reader.ReadInt32(), reader.ReadInt32() });
            // The sampling rate is stored as a single-precision float.
            Assert.Equal(256f, reader.ReadSingle());
            // The ECG samples are stored as floats and come back as doubles. Because 0.5, -1.25
            // and 2 are exact in single precision, the comparison can be exact.
            Assert.Equal(new[] { 0.5, -1.25, 2 }, ArrayHelpers.GetVectorStoredAsFloatArrFromBinaryReader(reader));
            Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
        }

        [Fact]
        public void PrePostComparisonWritesItsSettingsThenFindsNoRuntime()
        {
            var information = Information();
            var comparison = new NordenixPrePostComparison(information, new BasicTimer());
            var input = new NordenixPrePostComparisonInputData
            {
                CleanSetPaths = new List<string> { "pre.set", "post.set" },
                AnalysisType = NFStudyAnalysisType.ERP
            };

            AssertRuntimeMissing(Record.Exception(() => comparison.RunProcess(null, input)));

            using var reader = OpenSettings(Path.Combine(AppData, "NFPrePostSettings.bin"));
            // The second integer is 2, matching the two clean-set paths that follow as counted
            // strings.
            Assert.Equal(new[] { 6750, 2 }, new[] { reader.ReadInt32(), reader.ReadInt32() });
            Assert.Equal("pre.set", ReadChars(reader));
            Assert.Equal("post.set", ReadChars(reader));
            Assert.Equal(information.WorkingFolder, ReadChars(reader));
            Assert.Equal((int)NFStudyAnalysisType.ERP, reader.ReadInt32());
            Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
        }

        [Fact]
        public void GroupStudyWritesItsSettingsThenFindsNoRuntime()
        {
            var study = new NordenixGroupStudy(Information(), new BasicTimer());
            var input = new NordenixGroupStudyInputData { SourceFolder = "/studies/group1", AnalysisType = NFStudyAnalysisType.EEG };

            AssertRuntimeMissing(Record.Exception(() => study.RunProcess(null, input)));

            using var reader = OpenSettings(Path.Combine(AppData, "NFGroupStudySettings.bin"));
            // Group study settings hold only the header, the source folder and the analysis type
            // as its enum value.
            Assert.Equal(6751, reader.ReadInt32());
            Assert.Equal("/studies/group1", ReadChars(reader));
            Assert.Equal((int)NFStudyAnalysisType.EEG, reader.ReadInt32());
            Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
        }
    }
}
