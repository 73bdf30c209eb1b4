/*
 * Picks and caches the MATLAB-backed implementations. The static constructor probes once for the
 * 2026A and 2024A runtimes, and 2026A is preferred whenever both are present. GetLib shares one
 * initialization task among all callers under a lock. If initialization fails, the task is cleared
 * so the next call starts over. GetNFBLib caches its instance the same way but without a lock.
 */
namespace NordeNix.Common.ML2Wrapper
{
  using System;
  using System.Threading.Tasks;
  using Zalbezo.Common.Matlab;
  using Nordenix.CoreUtils.DataProcessing;
  using Nordenix.CoreUtils.Neurofeedback;

  public static class NordenixMatlabService
  {
    private static readonly object SyncRoot = new object();
    private static Task<INordenixMatlabLib> _libTask;
    private static INFBCalculation _nfbLib;
    private static readonly bool Ver2026AInstalled;
    private static readonly bool Ver2024AInstalled;

    static NordenixMatlabService()
    {
      Ver2026AInstalled = MatlabRuntimeDetector.FindRuntime2026A() != null;
      Ver2024AInstalled = MatlabRuntimeDetector.FindRuntime2024A() != null;
    }

    public static INFBCalculation GetNFBLib()
    {
      if (_nfbLib != null) return _nfbLib;
      if (Ver2026AInstalled)
        _nfbLib = new Nordenix.Common.MDAWrapper.Neurofeedback.NFMatlabNFBLibDataAPI();
      else if (Ver2024AInstalled)
        _nfbLib = new Neurofeedback.NFMatlabNFBLib();
      else
        throw new InvalidProgramException("Matlab runtime not found");

      return _nfbLib;
    }

    public static Task<INordenixMatlabLib> GetLib()
    {
      // Concurrent first calls receive the same task, so initialization runs once unless it fails.
      lock (SyncRoot)
        return _libTask ?? (_libTask = Task.Run(() => InitializeLibAsync()));
    }

    private static async Task<INordenixMatlabLib> InitializeLibAsync()
    {
      try
      {
  
        if (Ver2026AInstalled)
        {
          var lib = new Nordenix.Common.MDAWrapper.NordenixMatlabLibDataAPI();
          return await lib.Initialize().ConfigureAwait(false)
            ? lib
            : throw new Exception("Failed to initialize NordenixMatlabLibDataAPI");
        }
  
        // Only reached without 2026A. Having neither runtime throws InvalidProgramException, which
        // the catch below rethrows after clearing the cache.
        if (!Ver2024AInstalled)
          throw new InvalidProgramException("Matlab runtime not found");

        var lib2024 = new NordenixMatlabLib();
        if (!await lib2024.Initialize().ConfigureAwait(false))
          throw new Exception("Failed to initialize NordenixMatlabLib");

        return lib2024;
      }
      catch
      {
        // Clearing the cached task lets a later GetLib call retry instead of handing out the same
        // failed task.
        lock (SyncRoot) _libTask = null;
        throw;
      }
    }
  }
}
