/*
 * Runs two native analyses, a magic comparison and a magic profiler, through a shared analyzer
 * base that exchanges files with the native side. Each analyzer's NFPrepareData writes a header
 * value, a version 1 and the serialized input to a fixed .bin file in the user's application data
 * folder. RunAlienApplication then calls the matching routine of the library from
 * NordenixMatlabService. GetNFMatlabResults reads OutputFilePath, checks a header value and
 * deserializes the output. The input type only serializes and the output type only deserializes.
 * The profiler can also map its output to a LocalProfilerResult and save it into a working folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Consts;
using Nordenix.Common.MDAWrapper;
using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.CoreUtils.Helpers;

namespace NordeNix.Common.ML2Wrapper.MagicProfiler
{ 
    // ReSharper disable InconsistentNaming


    public class MagicComparisonInputData : MagicSettingsBase, IExternalSerializable
    {
        #region Properties

        public string WorkingDirectory { get; init; }
        public string FastDebugDirectory { get; set; }
        public List<string> ECFiles { get; init; } // eyes closed
        public List<string> EOFiles { get; init; } // eyes opened
        public List<string> ERPFiles { get; init; }
        public TaskType ERPTaskType { get; init; }
        
        public ERPTaskScheme ERPTaskScheme { get; init; }
        public int ERPAge { get; init; }
        #endregion Properties

        /// <summary>
        /// Fields are written in a fixed order that the reader of the settings file must follow:
        /// the two strings, the three file lists, the task type and scheme as ints, the age, the
        /// evaluate profile from the base class, and IncludeZScores. Reordering or adding a field
        /// changes the file layout.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.SerializeString(WorkingDirectory);
            writer.SerializeString(FastDebugDirectory);
            BinaryFileHelper.WriteASCIIListOfStrings(writer, ECFiles);
            BinaryFileHelper.WriteASCIIListOfStrings(writer, EOFiles);
            BinaryFileHelper.WriteASCIIListOfStrings(writer, ERPFiles);
            writer.Write((int)ERPTaskType);
            writer.Write((int)ERPTaskScheme);
            writer.Write(ERPAge);
            // EvaluateProfile comes from MagicSettingsBase and has ToArray called on it, so it
            // must be set before Serialize runs or a NullReferenceException follows.
            BinaryFileHelper.Write(writer, EvaluateProfile.ToArray());
            // The bool is stored as a four-byte int, 1 or 0, not as a single byte.
            writer.Write(IncludeZScores ? 1 : 0);
        }

        public void Deserialize(BinaryReader reader)
        {
            // Input data only goes out to the native routine, so reading it back is not supported.
            throw new NotSupportedException();
        }
    }


    public class MagicComparisonOutputData : IExternalSerializable
    {
        #region Properties

        public List<ERPReactionTimeStats> ERPReactionTimeStats { get; set; }
        public List<string> ECCommonChannels { get; set; }
        public List<string> EOCommonChannels { get; set; }
        public List<string> ERPCommonChannels { get; set; }
        public List<ProfileScores> Scores { get; set; }
        #endregion Properties

        #region IExternalSerializable implementation

        /// <summary>
        /// Reads five blocks, each led by an int flag. A flag of zero or less means the block is
        /// absent, and its property keeps its previous value, which is null on a fresh instance.
        /// For example, flags 1, 0, 0, 0, 1 fill only ERPReactionTimeStats and Scores.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            if (reader.ReadInt32() > 0)
            {
                // The element count follows the flag and also sets the list's initial capacity.
                var nERPReactionTimeStats = reader.ReadInt32();
                ERPReactionTimeStats = new List<ERPReactionTimeStats>(nERPReactionTimeStats);
                for (var i = 0; i < nERPReactionTimeStats; i++)
                {
                    ERPReactionTimeStats.Add(reader.Deserialize<ERPReactionTimeStats>());
                }
            }
            if (reader.ReadInt32() > 0)
            {
                ECCommonChannels = reader.DeserializeStringList();
            }
            if (reader.ReadInt32() > 0)
            {
                EOCommonChannels = reader.DeserializeStringList();
            }
            if (reader.ReadInt32() > 0)
            {
                ERPCommonChannels = reader.DeserializeStringList();
            }
            if (reader.ReadInt32() > 0)
            {
                var nProfileScores = reader.ReadInt32();
                Scores = new List<ProfileScores>(nProfileScores);
                for (var i = 0; i < nProfileScores; i++)
                {
                    Scores.Add(reader.Deserialize<ProfileScores>());
                }
            }
        }


        public void Serialize(BinaryWriter writer)
        {
            // Output data is only produced by the native routine, so writing it is not supported.
            throw new NotSupportedException();
        }

        #endregion IExternalSerializable implementation
    }


    public class NordenixMagicComparison : NordenixMatlabAnalyzerBase<MagicComparisonInputData, MagicComparisonOutputData>
    {
        public NordenixMagicComparison(NFMatlabAnalysisInformationBase information, IZalbezoTimer timer) : base(information, timer)
        {
        }

        /// <summary>
        /// The override is synchronous, so it blocks on the async library loader with
        /// GetAwaiter().GetResult(). An InvalidProgramException is not rethrown: it becomes a
        /// message that is returned in place of the routine's own string result.
        /// </summary>
        protected override string RunAlienApplication()
        {
            try
            {
                return NordenixMatlabService.GetLib().GetAwaiter().GetResult().RunMagicComparison();
            }
            catch (InvalidProgramException)
            {
                return "Matlab Runtime not found";
            }
        }

        protected override void NFPrepareData(MagicComparisonInputData data)
        {
            // The file name is fixed under the roaming application data folder, and
            // FileMode.Create overwrites any earlier settings file.
            var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NFMagicComparisonSettings.bin");
            using (var stream = new FileStream(filePath, FileMode.Create))
            using (var writer = new BinaryWriter(stream))
            {
                // A header value and format version 1 come before the payload. The output file is
                // checked against a different header value below.
                writer.Write(6879);
                writer.Write(1);
                data.Serialize(writer);
            }
        }

        protected override async Task<MagicComparisonOutputData> GetNFMatlabResults()
        {
            // await using disposes the stream when the method returns. The reader wraps this
            // stream and is not disposed on its own.
            await using var stream = await FileSystemHelper.TryGetFileStreamAsync(OutputFilePath);
            var reader = new BinaryReader(stream);
            
            var header = reader.ReadInt32();
            // A mismatched header throws before any field is read, so a file with another layout
            // is never deserialized.
            if (header != 6880)
                throw new Exception("magic comparison output file header error.");
            
            return reader.Deserialize<MagicComparisonOutputData>();
        }
    }

    /// <summary>
    /// Holds the settings shared by the comparison input: which profile to evaluate and whether z
    /// scores are included. Both are written last in MagicComparisonInputData.Serialize.
    /// </summary>
    public class MagicSettingsBase
    {
        public EvaluateProfile EvaluateProfile { get; set; }
        public bool IncludeZScores { get; set; }
    }

    public class NordenixMagicProfiler : NordenixMatlabAnalyzerBase<NordenixMagicProfilerInputData, NordenixMagicProfilerOutputData>
    {

        public NordenixMagicProfiler(NFMatlabAnalysisInformationBase information, IZalbezoTimer timer) : base(information, timer)
        {
        }

        /// <summary>
        /// Same blocking call and InvalidProgramException handling as the comparison, but this one
        /// calls the profiler routine.
        /// </summary>
        protected override string RunAlienApplication()
        {
            try
            {
                return NordenixMatlabService.GetLib().GetAwaiter().GetResult().RunMagicProfiler();
            }
            catch (InvalidProgramException)
            {
                return "Matlab Runtime not found";
            }
        }

        protected override void NFPrepareData(NordenixMagicProfilerInputData data)
        {
            var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NFMagicProfilerSettings.bin");

            _createSettingsFile(filePath, data);
        }


        private void _createSettingsFile(string settingsFilePath, NordenixMagicProfilerInputData data)
        {
            using (var stream = new FileStream(settingsFilePath, FileMode.Create))
            using (var writer = new BinaryWriter(stream))
            {
                // Writes the profiler's header value and version 1. The payload layout comes from
                // NordenixMagicProfilerInputData.Serialize.
                writer.Write(6779);
                writer.Write(1);
                data.Serialize(writer);
            }
        }

        protected override async Task<NordenixMagicProfilerOutputData> GetNFMatlabResults()
        {
            await using var stream = await FileSystemHelper.TryGetFileStreamAsync(OutputFilePath);
            var reader = new BinaryReader(stream);

            var header = reader.ReadInt32();
            // The profiler output header differs from the comparison's. A mismatch throws before
            // deserialization.
            if (header != 9577)
                throw new Exception("magic process output file header error.");
            return reader.Deserialize<NordenixMagicProfilerOutputData>();
        }

        /// <summary>
        /// Copies output fields into a LocalProfilerResult, renaming several on the way, e.g.
        /// EyesClosedDynamics becomes ECDynamics and PeakAlpha1 becomes PAF. Output fields not
        /// listed here are not carried over.
        /// </summary>
        public static LocalProfilerResult GenerateLocalProfilerResult(NordenixMagicProfilerOutputData matlabOutputData)
        {
            return new LocalProfilerResult
            {
                Scores = matlabOutputData.Scores,
                ErpPacPlvResult = matlabOutputData.ErpPacPlvResult,
                ERPDynamics = matlabOutputData.ERPDynamics,
                AlphaAsymmetry = matlabOutputData.AlphaAsymmetry,
                ECDynamics = matlabOutputData.EyesClosedDynamics,
                Alpha2 = matlabOutputData.PeakAlpha2,
                EODynamics = matlabOutputData.EyesOpenDynamics,
                PAF = matlabOutputData.PeakAlpha1,
                ECHRVFeatures = matlabOutputData.ECHRVFeatures
            };
        }

        public static void SaveLocalResults(NordenixMagicProfilerOutputData matlabOutputData, string workingFolder)
        {
            // The conversion uses ToLocalProfilerResult, not GenerateLocalProfilerResult above.
            var serialized = matlabOutputData.ToLocalProfilerResult();
            using var stream = new FileStream(Path.Combine(workingFolder, CommonCloudConsts.LocalProfilerMetaDataFileName), FileMode.Create);
            using var writer = new BinaryWriter(stream);
            
            // A header value comes before the serialized result. Unlike the settings files, no
            // version number is written.
            writer.Write(7456);
            ExternalSerializationHelper.Serialize(serialized, writer);
        }
    }
    // ReSharper restore InconsistentNaming
}
