namespace NordeNix.Common.ML2Wrapper
{
  using System;
  using System.Threading;
  using System.Threading.Tasks;
  using MathWorks.MATLAB.NET.Arrays;
  using WelleRia;
  using Nordenix.CoreUtils.DataProcessing;

  public class NordenixMatlabLib: INordenixMatlabLib
   {
      private static NordenixMatlabLibClass MlObj;
   /// <summary>
   /// This named semaphore is visible across processes, so it serializes analyses machine-wide, not
   /// just within this process.
   /// </summary>
   private static Semaphore MatlabRuntimeSemaphore;

    /// <summary>
    /// Acts as the MCR handler. This method will create an instance of the MCR handler
    /// and has to be run once before using the MCR.
    /// </summary>
    /// <returns></returns>
    public async Task<bool> Initialize()
    {
      try
      {
        await Task.Factory.StartNew(() =>
        {
          MlObj = new NordenixMatlabLibClass(); 
        });
      }
      catch (Exception ex)
      {
        throw new Exception("MCR initialize failed.\nPlease make sure that Matlab Runtime R2024a(24.1) 64-bit is installed.",ex);
      }

      try
      {
        //the reason for using the semaphores in .Net is that matlab doesnt seem to protect its "per process" shared variables when master process switches from one
        // thread to another (e.g. recon3 and kr4 running on the same computer).
        MatlabRuntimeSemaphore = Semaphore.OpenExisting("MatlabRuntimeSemaphore");
      }
      catch (WaitHandleCannotBeOpenedException)
      {
        // OpenExisting and this constructor can race between processes; if both miss, the named
        // constructor still opens the same kernel object.
        MatlabRuntimeSemaphore = new Semaphore(1, 1, "MatlabRuntimeSemaphore");
      }
      return true;
    }

    /// <summary>
    /// Fails fast rather than queueing: WaitOne(0) returns at once if another analysis holds the
    /// slot.
    /// </summary>
    private string SafeMatlabCall(Func<MWArray> func)
    {
      //if other instance is running do not perform the analysis at this time
      if (!MatlabRuntimeSemaphore.WaitOne(0))
      {
        return "Only one Analysis Instance allowed. Please wait for the other to finish";
      }

      MWArray result;
      try
      {
        result = func.Invoke();
      }
      finally
      {
        // The slot is released even if the MATLAB call throws. Converting the result happens
        // outside the lock.
        MatlabRuntimeSemaphore.Release();
      }
      if (result is MWCharArray array)
        return array.ToString();
      else if (result is MWStringArray)
        return result.ToString();
      return result.ToString();
    }

    public string RunMatlabProcess()
   {
     return SafeMatlabCall(MlObj.NFMatlabProcess);
   }

    public string RunHRVProcess(string workingFolder)
   {
     return SafeMatlabCall(()=>MlObj.HRV_NFHRVProcess(workingFolder));
   }

    public string RunMagicProfiler()
   {
     return SafeMatlabCall(MlObj.NFMagicProfiler);
    }

    public string RunMagicComparison()
    {
      return SafeMatlabCall(MlObj.NFMagicComparison);
    }

    public string RunPrePostComparison()
   {
      return SafeMatlabCall(MlObj.NFPrePostComparison);
   }

    public string RunGroupStudy()
   {
      return SafeMatlabCall(MlObj.NFGroupStudy);
    }

    public void RunEEGLAB()
    {
      // This call skips the semaphore, so it can run at the same time as another analysis.
      MlObj.NFEEGLab();
    }


   public Task<double[,]> CalcCleanIntervals(string xdfFilePath)
    {
      throw new NotImplementedException();
    }

    public IBlobConnection CreateBlobConnection(string sessionFolder)
    {
      throw new NotImplementedException();
    }

    public IBlobConnection CreateBlobConnection(string comparisonFolder, int setId)
    {
      throw new NotImplementedException();
    }
  }
}
