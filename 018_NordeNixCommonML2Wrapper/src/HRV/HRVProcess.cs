/*
 * Runs the HRV analysis through the base analyzer. The input is written to a binary file in the
 * working directory and the external library runs on that directory. The output file is then
 * checked for its header before it is decoded.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;

namespace NordeNix.Common.ML2Wrapper.HRV
{

    public class HRVProcess : NordenixMatlabAnalyzerBase<HRVAnalyzerInputData, HRVAnalyzerOutputData>
    {
        public HRVProcess(NFMatlabAnalysisInformationBase information, IZalbezoTimer timer) : base(information, timer)
        {
        }

        protected override string RunAlienApplication()
        {
            try
            {
                var lib = NordenixMatlabService.GetLib();
                // Blocks synchronously on loading the library, because this override returns a
                // string rather than a task.
                return lib.GetAwaiter().GetResult().RunHRVProcess(WorkingDirectory);
            }
            catch (InvalidProgramException)
            {
                // A missing runtime shows up as InvalidProgramException and is returned as a
                // message instead of being thrown.
                return "Matlab Runtime not found";
            }
        }


        protected override void NFPrepareData(HRVAnalyzerInputData data)
        {
            using (var stream = new FileStream(Path.Combine(WorkingDirectory,
                        "NFHRVProcessInputData.bin"),
                    FileMode.Create))
            {
                using (var writer = new BinaryWriter(stream))
                {
                    // A marker and the value 1 come before the input; the output file is checked
                    // against a different marker.
                    writer.Write(0xfe9a);
                    writer.Write(1);
                    data.Serialize(writer);
                }
            }
        }

        protected override async Task<HRVAnalyzerOutputData> GetNFMatlabResults()
        {
            await using var fs = await FileSystemHelper.TryGetFileStreamAsync(OutputFilePath);

            var reader = new BinaryReader(fs);
            if (reader.ReadInt32() != 0xfe9b)
                throw new Exception("HRV process output file header error.");

            return ExternalSerializationHelper.Deserialize<HRVAnalyzerOutputData>(reader);
        }
    }
}
