/*
 * Compares several cleaned recordings. NFPrepareData writes NFPrePostSettings.bin to roaming
 * AppData with the clean set paths, the working directory and the analysis type.
 * RunAlienApplication runs the pre/post routine of the shared MATLAB library and returns its
 * message. GetNFMatlabResults then reads NFAnalysisOutput.bin, checks header 6365 and deserializes
 * it into NordenixPrePostComparisonOutputData. That holds band powers, optional z-scores, an ERP
 * flag, a clinician name and per-recording details. The output types are read-only: Serialize
 * throws, and Deserialize must consume fields in exactly the order the file holds them.
 */
namespace NordeNix.Common.ML2Wrapper
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Threading.Tasks;
  using Zalbezo.CoreUtils.Interfaces;
  using Zalbezo.CoreUtils.Helpers;
  using Nordenix.CoreUtils.DataProcessing;

  public class NordenixPrePostComparisonInputData
  {
    /// <summary>
    /// Must be non-null, since each entry is written to the settings file.
    /// </summary>
    public List<string> CleanSetPaths { get; set; }

    public NFStudyAnalysisType AnalysisType { get; set; }
  }

  public class NordenixPrePostComparisonRecordingDetails : IExternalSerializable
  {
    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string DOB { get; set; }

    public string Ethnicity { get; set; }

    public string Id { get; set; }

    public string Gender { get; set; }

    public string Handedness { get; set; }
    public string Condition { get; set; }
    public string TimeCroppingType { get; set; }
    public string Group { get; set; }

    public void Serialize(BinaryWriter writer) { throw new NotImplementedException(); }

    /// <summary>
    /// These ten strings are read back to back. Their order must match the file, or every later
    /// field shifts.
    /// </summary>
    public void Deserialize(BinaryReader reader)
    {
      FirstName = ExternalSerializationHelper.DeserializeString(reader);
      LastName = ExternalSerializationHelper.DeserializeString(reader);
      DOB = ExternalSerializationHelper.DeserializeString(reader);
      Ethnicity = ExternalSerializationHelper.DeserializeString(reader);
      Id = ExternalSerializationHelper.DeserializeString(reader);
      Gender = ExternalSerializationHelper.DeserializeString(reader);
      Handedness = ExternalSerializationHelper.DeserializeString(reader);
      Condition = ExternalSerializationHelper.DeserializeString(reader);
      TimeCroppingType = ExternalSerializationHelper.DeserializeString(reader);
      Group = ExternalSerializationHelper.DeserializeString(reader);
    }
  }

  public class NordenixPrePostComparison : NordenixMatlabAnalyzerBase<NordenixPrePostComparisonInputData, NordenixPrePostComparisonOutputData>
  {
    public NordenixPrePostComparison(NFMatlabAnalysisInformationBase analysisInformation, IZalbezoTimer timer) : base(analysisInformation, timer) { }

    protected override void NFPrepareData(NordenixPrePostComparisonInputData data)
    {
      var settingFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NFPrePostSettings.bin");
      this._createSettingsFile(settingFilePath, data);
    }

    private void _createSettingsFile(string settingsFilePath, NordenixPrePostComparisonInputData inputData)
    {
      using (var fs = new FileStream(settingsFilePath, FileMode.Create))
      using (var bw = new BinaryWriter(fs))
      {
        // The layout is an int32 marker, then the path count, each path as char count plus
        // characters, the working directory the same way, and the analysis type as an int32.
        bw.Write(6750);
        bw.Write(inputData.CleanSetPaths.Count);
        foreach (var cleanSetPath in inputData.CleanSetPaths)
        {
          bw.Write(cleanSetPath.Length);
          bw.Write(cleanSetPath.ToCharArray());
        }
        bw.Write(this.WorkingDirectory.Length);
        bw.Write(this.WorkingDirectory.ToCharArray());
        bw.Write((int)inputData.AnalysisType);
      }
    }

    protected override string RunAlienApplication()
    {
      try
      {
        // This blocks until the library is ready. A missing runtime becomes a message string
        // instead of an exception.
        return NordenixMatlabService.GetLib().GetAwaiter().GetResult().RunPrePostComparison();
      }
      catch (InvalidProgramException)
      {
        return "Matlab Runtime not found";
      }
    }

    protected override Task<NordenixPrePostComparisonOutputData> GetNFMatlabResults() => _getMatlabResultInformation();

    private async Task<NordenixPrePostComparisonOutputData> _getMatlabResultInformation()
    {
      await using var inputFile = await FileSystemHelper.TryGetFileStreamAsync(this.OutputFilePath);
      using (var binaryReader = new BinaryReader(inputFile))
      {
        var fileHeader = binaryReader.ReadInt32();
        // Any other leading int32 means the file is not this analysis's output, and reading stops.
        if (fileHeader != 6365)
          throw new Exception("file header error.");
        var outputData = ExternalSerializationHelper.Deserialize<NordenixPrePostComparisonOutputData>(binaryReader);

        return outputData;
      }
    }
  }

  public class NordenixPrePostComparisonOutputData: IExternalSerializable
  {
    public string Clinician { get; set; }
    public List<NordenixPrePostComparisonRecordingDetails> RecordingDetails { get; set; }
    public string ZScoreAvailability { get; set; }
    /// <summary>
    /// True only for the exact, case-sensitive text "available" together with loaded ZScores. A
    /// null ZScoreAvailability throws NullReferenceException here.
    /// </summary>
    public bool ZScoresAvailable => ZScoreAvailability.Equals("available") && ZScores != null;
    /// <summary>
    /// Z-scores are left out whenever ERP data is present, even if they are available.
    /// </summary>
    public bool IncludeZScores => ZScoresAvailable && !ERPAvailable;
    public List<List<double[]>> BandPowers { get; set; }
    public List<double[,]> BandPowers2 { get; set; }
    /// <summary>
    /// A null label list counts as zero channels.
    /// </summary>
    public int NumberOfChannels => ChannelLabels?.Count ?? 0;
    public List<string> ChannelLabels { get; set; }
    public List<List<double[]>> ZScores { get; set; }
    public List<double[,]> ZScores2 { get; set; }
    public bool ERPAvailable { get; set; }

    public void Serialize(BinaryWriter writer) { throw new NotImplementedException(); }

    /// <summary>
    /// The layout is band count, column count, channel labels, then one 2D matrix per band. Next
    /// come the availability string, an int32 z-score flag with optional matrices, an int32 ERP
    /// flag, the clinician and bandCount detail records.
    /// </summary>
    public void Deserialize(BinaryReader reader)
    {
      var bandCount = reader.ReadInt32();
      var colCount = reader.ReadInt32();
      var chLabels = ExternalSerializationHelper.DeserializeStringList(reader);
      this.ChannelLabels = chLabels;
      BandPowers2 = new List<double[,]>(bandCount);
      for (var i = 0; i < bandCount; i++)
        BandPowers2.Add(reader.FromBinaryReader2D());

      // Each band matrix is also split into colCount arrays via GetColumn. For example, bandCount
      // 5 and colCount 19 give 5 lists of 19 arrays each.
      BandPowers = new List<List<double[]>>(bandCount);
      for (var i = 0; i < bandCount; i++)
      {
        var colList = new List<double[]>(colCount);
        for (var ch = 0; ch < colCount; ch++)
        {
          colList.Add(BandPowers2[i].GetColumn(ch));
        }

        BandPowers.Add(colList);
      }

      ZScoreAvailability = ExternalSerializationHelper.DeserializeString(reader);
      // When the flag is zero, no z-score matrices are read and ZScores stays null, so
      // ZScoresAvailable is false.
      var isZscoresAvailable = reader.ReadInt32() > 0;
      if (isZscoresAvailable)
      {
        ZScores2 = new List<double[,]>(bandCount);
        for (var i = 0; i < bandCount; i++)
          ZScores2.Add(reader.FromBinaryReader2D());

        ZScores = new List<List<double[]>>(bandCount);
        for (var i = 0; i < bandCount; i++)
        {
          var colList = new List<double[]>(colCount);
          for (var ch = 0; ch < colCount; ch++)
          {
            colList.Add(ZScores2[i].GetColumn(ch));
          }

          ZScores.Add(colList);
        }
      }
      ERPAvailable = reader.ReadInt32() > 0;
      Clinician = ExternalSerializationHelper.DeserializeString(reader);

      // Exactly bandCount detail records are read, one per band matrix, so the file must contain
      // that many.
      RecordingDetails = new List<NordenixPrePostComparisonRecordingDetails>(bandCount);
      for (var i = 0; i < bandCount; i++)
        RecordingDetails.Add(ExternalSerializationHelper.Deserialize<NordenixPrePostComparisonRecordingDetails>(reader));
    }
  }
}
