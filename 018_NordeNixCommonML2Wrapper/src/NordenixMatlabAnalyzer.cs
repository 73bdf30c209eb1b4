/*
 * Runs the single-recording analysis through the shared MATLAB library. NFPrepareData writes
 * NFAnalysisSettings.bin into roaming AppData. It holds the input file, working directory, filter
 * cutoffs, four flags, the retained channels and z-score information. RunAlienApplication blocks
 * on RunMatlabProcess. GetNFMatlabResults parses NFAnalysisOutput.bin in the working folder and
 * loads the cleaned double matrix it names. That matrix is saved as an XDF file with LSL stream
 * metadata, both binary files are deleted, and the channel list and sampling rate are returned.
 */
namespace NordeNix.Common.ML2Wrapper
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Threading.Tasks;
  using Zalbezo.CoreUtils.Interfaces;
  using Zalbezo.CoreUtils.Helpers;
  using Zalbezo.CoreUtils.Lsl;
  using Zalbezo.CoreUtils.Lsl.MetaData;
  using Zalbezo.CoreUtils.Matlab;
  using Zalbezo.CoreUtils.XDF;

  /// <summary>
  /// All of these values go into the settings file. InputFile and Channels2Retain must be non-null.
  /// When ZScoresFilePath is null, ZScoreAvailabilityInformation must be non-null instead.
  /// </summary>
  public class NFMatlabAnalysisInputData
  {
    public string InputFile { get; set; }

    public bool ExecuteLORETAAnalysis { get; set; }

    public bool ExecuteSIFTAnalysis { get; set; }

    public bool ExecuteERPAnalysis { get; set; }

    public bool AskUserInput { get; set; }

    public double LowCutoffFrequency { get; set; }

    public double HighCutoffFrequency { get; set; }

    public int[] Channels2Retain { get; set; }

    public string ZScoreAvailabilityInformation { get; set; }
    
    public string ZScoresFilePath { get; set; }
  }

  public class NFMatlabAnalysisOutputData
  {
    public string cleanedBinaryFilePath { get; set; }
    public List<string> ChannelNames { get; set; }
    public double SamplingRate { get; set; }
  }

  public class NFMatlabAnalysisInformationBase
  {
    public string WorkingFolder { get; set; }
  }

  /// <summary>
  /// MetaData may be null. The XDF then gets model "Unknown" and null subject, experiment and NFX
  /// descriptions.
  /// </summary>
  public class NFMatlabAnalysisInformation: NFMatlabAnalysisInformationBase
  {
    public NFX2XDFLink MetaData { get; set; }
  }

  public class NordenixMatlabAnalyzer : NordenixMatlabAnalyzerBase<NFMatlabAnalysisInputData, NFMatlabAnalysisOutputData>
  {
    private readonly NFMatlabAnalysisInformation _analysisInformation;

    public NordenixMatlabAnalyzer(NFMatlabAnalysisInformation information, IZalbezoTimer timer) : base(information, timer)
    {
      this._analysisInformation = information;
    }

    private class OutputFileInfo
    {
      public double[,] Data { get; set; }
      public List<string> ChannelList { get; set; }
      public string CleanedFilePath { get; set; }
      public double SamplingRate { get; set; }
    }

    private async Task<NFMatlabAnalysisOutputData> _getMatlabResultInformation()
    {
      var outputFileInfo = await GetDataAndChannelsFromOutputFile(OutputFilePath);
      var metaData = _analysisInformation.MetaData;
      // Null means the output file named no cleaned file, or that file exists neither at its
      // recorded path nor beside the output file.
      if (outputFileInfo == null)
      {
        throw new Exception("EEGLAB analysis output not found.");
      }

      var streamInfo = LSLStreamInfo.FactoryDefault();

      var channels = EEGChannel.Factory(outputFileInfo.ChannelList);
      streamInfo.ChannelCount = outputFileInfo.ChannelList.Count;
      streamInfo.NominalSamplingRate = outputFileInfo.SamplingRate;
      streamInfo.Name = "Nordenix Cleaned XDF File Export";
      streamInfo.Description.Acquisition.Manufacturer = "Nordenix, INC";
      streamInfo.Description.Acquisition.Model = metaData == null ? "Unknown" : metaData.DeviceType;
      streamInfo.Description.Channels = channels;
      streamInfo.Description.Subject = metaData?.GetXDFSubject();
      streamInfo.Description.Experiment = metaData?.GetXDFExperiment();
      streamInfo.Description.NFX = metaData?.GetXdfnfxMetaData();
      // Path.ChangeExtension places the XDF beside the cleaned binary, for example turning
      // ...\rec_clean.bin into ...\rec_clean.xdf.
      streamInfo.SaveToXDF(outputFileInfo.Data.ToList(), Path.ChangeExtension(outputFileInfo.CleanedFilePath, ".xdf"));
      File.Delete(this.OutputFilePath);
      // CleanedFilePath is always set once outputFileInfo is non-null. The returned
      // cleanedBinaryFilePath therefore still names the .bin path just deleted, and the XDF sits
      // at the same path with .xdf.
      if (outputFileInfo.CleanedFilePath != null)
        File.Delete(outputFileInfo.CleanedFilePath);
      return new NFMatlabAnalysisOutputData() { cleanedBinaryFilePath = outputFileInfo.CleanedFilePath, ChannelNames = outputFileInfo.ChannelList, SamplingRate = outputFileInfo.SamplingRate };
    }

    /// <summary>
    /// The expected layout is an int32 header (9567), an int32 name length, then that many ASCII
    /// bytes. After that come an int32 channel count, one int32 length plus ASCII bytes per label,
    /// and a double sampling rate.
    /// </summary>
    private static async Task<OutputFileInfo> GetDataAndChannelsFromOutputFile(string outputFilePath)
    {
      var result = new OutputFileInfo();
      await using var inputFile = await FileSystemHelper.TryGetFileStreamAsync(outputFilePath);
      using var binaryReader = new BinaryReader(inputFile);

      var fileHeader = binaryReader.ReadInt32();
      if (fileHeader != 9567)
        throw new Exception("Output file not recognized.");

      var cleanedFilenameLength = binaryReader.ReadInt32();
      // With a zero or negative length no name is read. The channels and rate are still consumed,
      // and the method then returns null below.
      if (cleanedFilenameLength > 0)
      {
        byte[] cleanedName = binaryReader.ReadBytes(cleanedFilenameLength);
        result.CleanedFilePath = System.Text.Encoding.ASCII.GetString(cleanedName);
      }

      var numberOfChannels = binaryReader.ReadInt32();
      // A negative channel count makes this List constructor throw ArgumentOutOfRangeException.
      var channelList = new List<string>(numberOfChannels);
      for (var index = 0; index < numberOfChannels; index++)
      {
        var channelLength = binaryReader.ReadInt32();
        var channelByteArr = binaryReader.ReadBytes(channelLength);
        var channelLabel = System.Text.Encoding.ASCII.GetString(channelByteArr);
        channelList.Add(channelLabel);
      }

      result.ChannelList = channelList;
      result.SamplingRate = binaryReader.ReadDouble();

      if (cleanedFilenameLength <= 0) return null;

      // If the recorded absolute path is missing, the same file name is tried in the output file's
      // folder. For example, C:\old\clean.bin with output in D:\work becomes D:\work\clean.bin.
      if (File.Exists(result.CleanedFilePath))
      {
        result.Data = await MatlabHelper.ReadDoubleMatrixFromBinaryFile(result.CleanedFilePath);
        return result;
      }

      var workingDir = Path.GetDirectoryName(outputFilePath);
      var fileName = Path.GetFileName(result.CleanedFilePath);
      var adjustedPath = Path.Combine(workingDir, fileName);
      if (!File.Exists(adjustedPath)) return null;

      result.CleanedFilePath = adjustedPath;
      result.Data = await MatlabHelper.ReadDoubleMatrixFromBinaryFile(adjustedPath);
      return result;
    }

    protected override Task<NFMatlabAnalysisOutputData> GetNFMatlabResults()
    {
      return this._getMatlabResultInformation();
    }

    protected override void NFPrepareData(NFMatlabAnalysisInputData data)
    {
      // The path is fixed, so every run overwrites the previous settings file.
      var settingFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NFAnalysisSettings.bin");
      this._createSettingsFile(settingFilePath, data);
    }

    private void _createSettingsFile(string settingsFilePath, NFMatlabAnalysisInputData settings)
    {
      if (settings == null)
        throw new ArgumentNullException(nameof(settings), @"settings is null.");

      using var fs = new FileStream(settingsFilePath, FileMode.Create);
      using var bw = new BinaryWriter(fs);
      // Each string is written as an int32 char count followed by its characters, and the doubles
      // as 8 bytes each. The order here must match whatever reads the file.
      bw.Write(6749);
      bw.Write(settings.InputFile.Length);
      bw.Write(settings.InputFile.ToCharArray());
      bw.Write(this.WorkingDirectory.Length);
      bw.Write(this.WorkingDirectory.ToCharArray());
      bw.Write(settings.LowCutoffFrequency);
      bw.Write(settings.HighCutoffFrequency);
      // Each bool becomes an int32, 1 or 0.
      bw.Write(settings.ExecuteLORETAAnalysis ? 1 : 0);
      bw.Write(settings.ExecuteSIFTAnalysis ? 1 : 0);
      bw.Write(settings.ExecuteERPAnalysis ? 1 : 0);
      bw.Write(settings.AskUserInput ? 1 : 0);

      //writing channels to retain
      var channelCount = settings.Channels2Retain.Length;
      // The count comes first, then one int32 per retained channel. An empty array writes just 0.
      bw.Write(channelCount);
      for (var index = 0; index < channelCount; index++)
        bw.Write(settings.Channels2Retain[index]);

      // An int32 flag tells which string follows: 1 for the z-scores file path, 0 for the
      // availability text.
      if (settings.ZScoresFilePath != null)
      {
        bw.Write(1);
        bw.Write(settings.ZScoresFilePath.Length);
        bw.Write(settings.ZScoresFilePath.ToCharArray());
      }
      else
      {
        bw.Write(0);
        bw.Write(settings.ZScoreAvailabilityInformation.Length);
        bw.Write(settings.ZScoreAvailabilityInformation.ToCharArray());
      }
    }

    protected override string RunAlienApplication()
    {
      try
      {
        return NordenixMatlabService.GetLib().GetAwaiter().GetResult().RunMatlabProcess();
      }
      catch (InvalidProgramException)
      {
        return "Matlab Runtime not found";
      }
    }

    /// <summary>
    /// Maps a file to a folder of the same name beside it, for example C:\data\rec01.xdf to
    /// C:\data\rec01. With no directory part, only the bare name remains.
    /// </summary>
    public static string GetDefaultMatlabWorkingDirectory(string filePath)
    {
      return Path.Combine(Path.GetDirectoryName(filePath) ?? string.Empty, Path.GetFileNameWithoutExtension(filePath));
    }
  }
}
