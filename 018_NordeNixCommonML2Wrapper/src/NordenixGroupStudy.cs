/*
 * Sets up and runs a group study. NFPrepareData writes NFGroupStudySettings.bin to roaming AppData
 * with the source folder and analysis type. RunAlienApplication then starts the group-study
 * routine of the shared MATLAB library and returns its text message. No result data is read back
 * from a file.
 */
namespace NordeNix.Common.ML2Wrapper
{
  using System;
  using System.IO;
  using System.Threading.Tasks;
  using Zalbezo.CoreUtils.Interfaces;
  using Nordenix.CoreUtils.DataProcessing;

  public class NordenixGroupStudyInputData
  {  
    public string SourceFolder { get; set; }

    public NFStudyAnalysisType AnalysisType { get; set; }
  }

  public class NordenixGroupStudy : NordenixMatlabAnalyzerBase<NordenixGroupStudyInputData, string>
  {
    public NordenixGroupStudy(NFMatlabAnalysisInformationBase information, IZalbezoTimer timer) : base(information, timer) { }

    protected override string RunAlienApplication()
    {
      try
      {
        // This blocks until the library task finishes. GetLib's task throws
        // InvalidProgramException when no supported runtime is detected, and that case becomes a
        // plain message here.
        return NordenixMatlabService.GetLib().GetAwaiter().GetResult().RunGroupStudy();
      }
      catch (InvalidProgramException)
      {
        return "Matlab Runtime not found";
      }
    }

    protected override void NFPrepareData(NordenixGroupStudyInputData data)
    {
      var settingFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NFGroupStudySettings.bin");
      this._createSettingsFile(settingFilePath, data);
    }

    private void _createSettingsFile(string settingsFilePath, NordenixGroupStudyInputData inputData)
    {
      using (var fs = new FileStream(settingsFilePath, FileMode.Create))
      using (var bw = new BinaryWriter(fs))
      {
        // A fixed int32 comes first, followed by the char count and characters of SourceFolder,
        // and then the analysis type as an int32.
        bw.Write(6751);
        // This is a char count, while Write(char[]) encodes with the writer's default UTF-8. Any
        // non-ASCII character therefore takes more bytes than the count says.
        bw.Write(inputData.SourceFolder.Length);
        bw.Write(inputData.SourceFolder.ToCharArray());
        bw.Write((int)inputData.AnalysisType);
      }
    }

    /// <summary>
    /// No output file is parsed for a group study, so the result is always an empty string.
    /// </summary>
    protected override async Task<string> GetNFMatlabResults()
    {
      return "";
    }
  }
}
