/*
 * Shared base for the MATLAB analyses. It fixes the output file at NFAnalysisOutput.bin inside the
 * working folder and deletes any stale copy before the subclass writes its settings. After the
 * subclass has read its results, the output file is deleted again.
 */
namespace NordeNix.Common.ML2Wrapper
{
  using System;
  using System.IO;
  using System.Threading.Tasks;
  using Zalbezo.CoreUtils;
  using Zalbezo.CoreUtils.Interfaces;

  public abstract class NordenixMatlabAnalyzerBase<T1, T2>: ExternalLongProcessTracker<T1, T2> where T2 : class
  {
    private const string NfAnalysisOutputFileName = "NFAnalysisOutput.bin";
    public const string LogFileName = "Analysis_Log.txt";

    protected readonly string OutputFilePath;

    protected NordenixMatlabAnalyzerBase(NFMatlabAnalysisInformationBase information, IZalbezoTimer timer) : base(information.WorkingFolder, timer)
    {
      // Subclasses read their results from this path.
      OutputFilePath = Path.Combine(information.WorkingFolder, NfAnalysisOutputFileName);
    }

    protected abstract void NFPrepareData(T1 data);

    protected override void PrepareData(T1 data)
    {
      try
      {
        File.Delete(this.OutputFilePath);
      }
      catch (Exception error)
      {
        // FileNotFoundException derives from IOException, so any IOException is swallowed here.
        // Other errors, such as access denial, propagate before NFPrepareData runs.
        if (error is FileNotFoundException or IOException)
        {
        }
        else
          throw;
      }

      // Call to the actual implementation class to prepare data.
      this.NFPrepareData(data);
    }

    protected abstract Task<T2> GetNFMatlabResults();

    protected override async Task<T2> GetResults()
    {
      // Call to the actual implementation class to get the matlab results
      T2 results = await GetNFMatlabResults();
      try
      {
        // Any failure to delete is ignored, so results already read are still returned.
        File.Delete(OutputFilePath);
      }
      catch (Exception)
      {
        // ignored
      }

      return results;
    }
  }
}
