using System;
using MathWorks.MATLAB.NET.Arrays;
using MathWorks.MATLAB.NET.Utility;
using System.Reflection;
using System.IO;

namespace WelleRia
{
  /// <summary>
  /// The NordenixMatlabLibClass class provides a CLS compliant, MWArray interface to the MATLAB
  /// functions contained in the component.
  /// </summary>
  /// <remarks>
  /// @Version 1.0
  /// </remarks>
  public class NordenixMatlabLibClass : IDisposable
  {
    #region Constructors

    /// <summary internal= "true">
    /// The static constructor instantiates and initializes the MATLAB Compiler Runtime
    /// instance.
    /// </summary>
    static NordenixMatlabLibClass()
    {
      // The runtime is set up once per process, before any instance exists, so every instance
      // shares the single static mcr; a failure here is not thrown from the static constructor but
      // kept in ex_ so each later constructor call can rethrow it instead of the type becoming
      // unusable through a TypeInitializationException.
      if (MWMCR.MCRAppInitialized)
      {
        try
        {
          // The archive is looked for beside this assembly and in its embedded resources, so the
          // path comes from the assembly that contains this class rather than the host executable.
          Assembly assembly= System.Reflection.Assembly.GetExecutingAssembly();
          string ctfFilePath= assembly.Location;
          // Forward slash is tried first and backslash second so the directory is found on both
          // path styles; if neither occurs, lastDelimiter stays -1 and Remove throws, which lands
          // in the catch below.
          int lastDelimiter= ctfFilePath.LastIndexOf(@"/");
          if (lastDelimiter == -1)
          {
            lastDelimiter= ctfFilePath.LastIndexOf(@"\");
          }
          // Cuts the file name off, leaving the directory; for example "C:\app\WelleRia.dll"
          // becomes "C:\app" with no trailing separator.
          ctfFilePath= ctfFilePath.Remove(lastDelimiter, (ctfFilePath.Length - lastDelimiter));
          string ctfFileName = "WelleRia.ctf";
          Stream embeddedCtfStream = null;
          // Resource names are usually prefixed with a namespace, so a substring match is used
          // instead of equality; the first name containing the archive name wins.
          String[] resourceStrings = assembly.GetManifestResourceNames();
          foreach (String name in resourceStrings) {
            if (name.Contains(ctfFileName)) {
              // If no resource matches, embeddedCtfStream stays null and the runtime is given only
              // the directory to search.
              embeddedCtfStream = assembly.GetManifestResourceStream(name);
              break;
            }
          }
          // This one instance serves all calls on every object of this class; the stream passed in
          // is not disposed here.
          mcr= new MWMCR("",
                         ctfFilePath, embeddedCtfStream, true);
        }
        catch(Exception ex)
        {
          // The original failure is kept as the inner exception so callers can see why the runtime
          // did not start.
          ex_= new Exception("MWArray assembly failed to be initialized", ex);
        }
      }
      else
      {
        // Reached when the application-level runtime was not initialized before this type was
        // first touched; mcr stays null in this case too.
        ex_= new ApplicationException("MWArray assembly could not be initialized");
      }
    }


    /// <summary>
    /// Constructs a new instance of the NordenixMatlabLibClass class.
    /// </summary>
    public NordenixMatlabLibClass()
    {
      // The same stored exception object is thrown on every construction attempt, so its stack
      // trace is overwritten each time it is rethrown.
      if(ex_ != null)
      {
        throw ex_;
      }
    }


    #endregion Constructors

    #region Finalize

    /// <summary internal= "true">
    /// Class destructor called by the CLR garbage collector.
    /// </summary>
    ~NordenixMatlabLibClass()
    {
      // Runs only if Dispose was never called, since Dispose suppresses finalization.
      Dispose(false);
    }


    /// <summary>
    /// Frees the native resources associated with this object
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      // Suppressing finalization after disposing keeps the finalizer from running a second pass
      // over the same object.
      GC.SuppressFinalize(this);
    }


    /// <summary internal= "true">
    /// Internal dispose function
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      // Only sets the flag; the shared runtime in mcr belongs to the class, not the instance, so
      // disposing one object leaves it running for the others.
      if (!disposed)
      {
        disposed= true;
      }
    }


    #endregion Finalize

    #region Methods

    /// <summary>
    /// Provides a single output, 0-input interface to the NFMatlabLibInitialize MATLAB function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFMatlabLibInitialize()
    {
      // Every wrapper below calls through the static mcr; if initialization failed no instance can
      // exist, because the constructor throws first.
      return mcr.EvaluateFunction("NFMatlabLibInitialize", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 0-input interface to the NFMatlabLibInitialize MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFMatlabLibInitialize(int numArgsOut)
    {
      // numArgsOut sets how many outputs are requested from the function, and the returned array
      // has that many entries.
      return mcr.EvaluateFunction(numArgsOut, "NFMatlabLibInitialize", new MWArray[]{});
    }


    /// <summary>
    /// Provides an interface for the NFMatlabLibInitialize function in which the input and output
    /// arguments are specified as an array of MWArrays.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return</param>
    /// <param name= "argsOut">Array of MWArray output arguments</param>
    /// <param name= "argsIn">Array of MWArray input arguments</param>
    ///
    public void NFMatlabLibInitialize(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsOut is passed by reference so the runtime can fill or replace it with the outputs.
      mcr.EvaluateFunction("NFMatlabLibInitialize", numArgsOut, ref argsOut, argsIn);
    }




    /// <summary>
    /// Provides a single output, 0-input interface to the NFMatlabProcess MATLAB function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFMatlabProcess()
    {
      return mcr.EvaluateFunction("NFMatlabProcess", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 0-input interface to the NFMatlabProcess MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFMatlabProcess(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFMatlabProcess", new MWArray[]{});
    }


    /// <summary>
    /// Provides an interface for the NFMatlabProcess function in which the input and output
    /// arguments are specified as an array of MWArrays.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return</param>
    /// <param name= "argsOut">Array of MWArray output arguments</param>
    /// <param name= "argsIn">Array of MWArray input arguments</param>
    ///
    public void NFMatlabProcess(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      mcr.EvaluateFunction("NFMatlabProcess", numArgsOut, ref argsOut, argsIn);
    }




    /// <summary>
    /// Provides the standard 0-output, 0-input interface to the NFEEGLab MATLAB function.
    /// </summary>
    ///
    public void NFEEGLab()
    {
      // Zero outputs are requested, so any return value from the function is discarded.
      mcr.EvaluateFunction(0, "NFEEGLab", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 0-output, 0-input interface to the NFEEGLab MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFEEGLab(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFEEGLab", new MWArray[]{});
    }




    /// <summary>
    /// Provides a single output, 0-input interface to the NFPrePostComparison MATLAB function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFPrePostComparison()
    {
      return mcr.EvaluateFunction("NFPrePostComparison", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 0-input interface to the NFPrePostComparison MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFPrePostComparison(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFPrePostComparison", new MWArray[]{});
    }


    /// <summary>
    /// Provides an interface for the NFPrePostComparison function in which the input and output
    /// arguments are specified as an array of MWArrays.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return</param>
    /// <param name= "argsOut">Array of MWArray output arguments</param>
    /// <param name= "argsIn">Array of MWArray input arguments</param>
    ///
    public void NFPrePostComparison(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      mcr.EvaluateFunction("NFPrePostComparison", numArgsOut, ref argsOut, argsIn);
    }




    /// <summary>
    /// Provides a single output, 0-input interface to the NFGroupStudy MATLAB function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFGroupStudy()
    {
      return mcr.EvaluateFunction("NFGroupStudy", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 0-input interface to the NFGroupStudy MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFGroupStudy(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFGroupStudy", new MWArray[]{});
    }


    /// <summary>
    /// Provides an interface for the NFGroupStudy function in which the input and output
    /// arguments are specified as an array of MWArrays.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return</param>
    /// <param name= "argsOut">Array of MWArray output arguments</param>
    /// <param name= "argsIn">Array of MWArray input arguments</param>
    ///
    public void NFGroupStudy(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      mcr.EvaluateFunction("NFGroupStudy", numArgsOut, ref argsOut, argsIn);
    }




    /// <summary>
    /// Provides a single output, 0-input interface to the NFMagicProfiler MATLAB function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFMagicProfiler()
    {
      return mcr.EvaluateFunction("NFMagicProfiler", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 0-input interface to the NFMagicProfiler MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFMagicProfiler(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFMagicProfiler", new MWArray[]{});
    }


    /// <summary>
    /// Provides an interface for the NFMagicProfiler function in which the input and output
    /// arguments are specified as an array of MWArrays.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return</param>
    /// <param name= "argsOut">Array of MWArray output arguments</param>
    /// <param name= "argsIn">Array of MWArray input arguments</param>
    ///
    public void NFMagicProfiler(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      mcr.EvaluateFunction("NFMagicProfiler", numArgsOut, ref argsOut, argsIn);
    }




    /// <summary>
    /// Provides a single output, 0-input interface to the NFMagicComparison MATLAB function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFMagicComparison()
    {
      return mcr.EvaluateFunction("NFMagicComparison", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 0-input interface to the NFMagicComparison MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFMagicComparison(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFMagicComparison", new MWArray[]{});
    }


    /// <summary>
    /// Provides an interface for the NFMagicComparison function in which the input and output
    /// arguments are specified as an array of MWArrays.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return</param>
    /// <param name= "argsOut">Array of MWArray output arguments</param>
    /// <param name= "argsIn">Array of MWArray input arguments</param>
    ///
    public void NFMagicComparison(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      mcr.EvaluateFunction("NFMagicComparison", numArgsOut, ref argsOut, argsIn);
    }




    /// <summary>
    /// Provides a single output, 0-input interface to the NFBLAB_WakeUp MATLAB function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFBLAB_WakeUp()
    {
      return mcr.EvaluateFunction("NFBLAB_WakeUp", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 0-input interface to the NFBLAB_WakeUp MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFBLAB_WakeUp(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFBLAB_WakeUp", new MWArray[]{});
    }


    /// <summary>
    /// Provides an interface for the NFBLAB_WakeUp function in which the input and output
    /// arguments are specified as an array of MWArrays.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return</param>
    /// <param name= "argsOut">Array of MWArray output arguments</param>
    /// <param name= "argsIn">Array of MWArray input arguments</param>
    ///
    public void NFBLAB_WakeUp(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      mcr.EvaluateFunction("NFBLAB_WakeUp", numArgsOut, ref argsOut, argsIn);
    }




    /// <summary>
    ///Provides a single output, 0-input interface to the
    /// NFBLAB_CalculateBaselineParams MATLAB function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFBLAB_CalculateBaselineParams()
    {
      return mcr.EvaluateFunction("NFBLAB_CalculateBaselineParams", new MWArray[]{});
    }


    /// <summary>
    ///Provides a single output, 1-input interface to the
    /// NFBLAB_CalculateBaselineParams MATLAB function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFBLAB_CalculateBaselineParams(MWArray fPath)
    {
      // The single argument is passed as the first input; passing nothing uses the zero-input
      // overload above.
      return mcr.EvaluateFunction("NFBLAB_CalculateBaselineParams", fPath);
    }


    /// <summary>
    /// Provides the standard 0-input interface to the NFBLAB_CalculateBaselineParams MATLAB
    /// function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFBLAB_CalculateBaselineParams(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFBLAB_CalculateBaselineParams", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input interface to the NFBLAB_CalculateBaselineParams MATLAB
    /// function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFBLAB_CalculateBaselineParams(int numArgsOut, MWArray fPath)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFBLAB_CalculateBaselineParams", fPath);
    }


    /// <summary>
    /// Provides an interface for the NFBLAB_CalculateBaselineParams function in which the input
    /// and output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return</param>
    /// <param name= "argsOut">Array of MWArray output arguments</param>
    /// <param name= "argsIn">Array of MWArray input arguments</param>
    ///
    public void NFBLAB_CalculateBaselineParams(int numArgsOut, ref MWArray[] argsOut,
                                               MWArray[] argsIn)
    {
      mcr.EvaluateFunction("NFBLAB_CalculateBaselineParams", numArgsOut, ref argsOut, argsIn);
    }




    /// <summary>
    /// Provides a single output, 0-input interface to the NFBLAB_SendSessionData MATLAB function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFBLAB_SendSessionData()
    {
      return mcr.EvaluateFunction("NFBLAB_SendSessionData", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input interface to the NFBLAB_SendSessionData MATLAB function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFBLAB_SendSessionData(MWArray chunk)
    {
      // Each call sends one chunk as the first input; the order of chunks is the order of calls.
      return mcr.EvaluateFunction("NFBLAB_SendSessionData", chunk);
    }


    /// <summary>
    /// Provides the standard 0-input interface to the NFBLAB_SendSessionData MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFBLAB_SendSessionData(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFBLAB_SendSessionData", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input interface to the NFBLAB_SendSessionData MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFBLAB_SendSessionData(int numArgsOut, MWArray chunk)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFBLAB_SendSessionData", chunk);
    }


    /// <summary>
    /// Provides an interface for the NFBLAB_SendSessionData function in which the input and
    /// output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return</param>
    /// <param name= "argsOut">Array of MWArray output arguments</param>
    /// <param name= "argsIn">Array of MWArray input arguments</param>
    ///
    public void NFBLAB_SendSessionData(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      mcr.EvaluateFunction("NFBLAB_SendSessionData", numArgsOut, ref argsOut, argsIn);
    }




    /// <summary>
    /// Provides a single output, 0-input interface to the NFBLAB_SendBaselineData MATLAB
    /// function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFBLAB_SendBaselineData()
    {
      return mcr.EvaluateFunction("NFBLAB_SendBaselineData", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input interface to the NFBLAB_SendBaselineData MATLAB function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFBLAB_SendBaselineData(MWArray chunk)
    {
      return mcr.EvaluateFunction("NFBLAB_SendBaselineData", chunk);
    }


    /// <summary>
    /// Provides the standard 0-input interface to the NFBLAB_SendBaselineData MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFBLAB_SendBaselineData(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFBLAB_SendBaselineData", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input interface to the NFBLAB_SendBaselineData MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFBLAB_SendBaselineData(int numArgsOut, MWArray chunk)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFBLAB_SendBaselineData", chunk);
    }


    /// <summary>
    /// Provides an interface for the NFBLAB_SendBaselineData function in which the input and
    /// output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return</param>
    /// <param name= "argsOut">Array of MWArray output arguments</param>
    /// <param name= "argsIn">Array of MWArray input arguments</param>
    ///
    public void NFBLAB_SendBaselineData(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      mcr.EvaluateFunction("NFBLAB_SendBaselineData", numArgsOut, ref argsOut, argsIn);
    }




    /// <summary>
    /// Provides a single output, 0-input interface to the NFBLAB_LoadPreviousSession MATLAB
    /// function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFBLAB_LoadPreviousSession()
    {
      return mcr.EvaluateFunction("NFBLAB_LoadPreviousSession", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input interface to the NFBLAB_LoadPreviousSession MATLAB
    /// function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFBLAB_LoadPreviousSession(MWArray baselineXDFPath)
    {
      return mcr.EvaluateFunction("NFBLAB_LoadPreviousSession", baselineXDFPath);
    }


    /// <summary>
    /// Provides a single output, 2-input interface to the NFBLAB_LoadPreviousSession MATLAB
    /// function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFBLAB_LoadPreviousSession(MWArray baselineXDFPath, MWArray sessionXDFPath)
    {
      // Arguments go to the function in the order given, so the baseline path must come before the
      // session path.
      return mcr.EvaluateFunction("NFBLAB_LoadPreviousSession", baselineXDFPath, sessionXDFPath);
    }


    /// <summary>
    /// Provides a single output, 3-input interface to the NFBLAB_LoadPreviousSession MATLAB
    /// function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFBLAB_LoadPreviousSession(MWArray baselineXDFPath, MWArray sessionXDFPath,
                                              MWArray orgNFXFilePath)
    {
      // All three inputs are positional; omitting later ones selects a shorter overload rather
      // than sending nulls.
      return mcr.EvaluateFunction("NFBLAB_LoadPreviousSession", baselineXDFPath, sessionXDFPath,
                                  orgNFXFilePath);
    }


    /// <summary>
    /// Provides the standard 0-input interface to the NFBLAB_LoadPreviousSession MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFBLAB_LoadPreviousSession(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFBLAB_LoadPreviousSession", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input interface to the NFBLAB_LoadPreviousSession MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFBLAB_LoadPreviousSession(int numArgsOut, MWArray baselineXDFPath)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFBLAB_LoadPreviousSession", baselineXDFPath);
    }


    /// <summary>
    /// Provides the standard 2-input interface to the NFBLAB_LoadPreviousSession MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFBLAB_LoadPreviousSession(int numArgsOut, MWArray baselineXDFPath,
                                                MWArray sessionXDFPath)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFBLAB_LoadPreviousSession", baselineXDFPath,
                                  sessionXDFPath);
    }


    /// <summary>
    /// Provides the standard 3-input interface to the NFBLAB_LoadPreviousSession MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFBLAB_LoadPreviousSession(int numArgsOut, MWArray baselineXDFPath,
                                                MWArray sessionXDFPath, MWArray orgNFXFilePath)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFBLAB_LoadPreviousSession", baselineXDFPath,
                                  sessionXDFPath, orgNFXFilePath);
    }


    /// <summary>
    /// Provides an interface for the NFBLAB_LoadPreviousSession function in which the input and
    /// output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return</param>
    /// <param name= "argsOut">Array of MWArray output arguments</param>
    /// <param name= "argsIn">Array of MWArray input arguments</param>
    ///
    public void NFBLAB_LoadPreviousSession(int numArgsOut, ref MWArray[] argsOut,
                                           MWArray[] argsIn)
    {
      mcr.EvaluateFunction("NFBLAB_LoadPreviousSession", numArgsOut, ref argsOut, argsIn);
    }




    /// <summary>
    /// Provides a single output, 0-input interface to the NFBLAB_UpdateSettings2 MATLAB function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFBLAB_UpdateSettings2()
    {
      return mcr.EvaluateFunction("NFBLAB_UpdateSettings2", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input interface to the NFBLAB_UpdateSettings2 MATLAB function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFBLAB_UpdateSettings2(MWArray arr)
    {
      return mcr.EvaluateFunction("NFBLAB_UpdateSettings2", arr);
    }


    /// <summary>
    /// Provides the standard 0-input interface to the NFBLAB_UpdateSettings2 MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFBLAB_UpdateSettings2(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFBLAB_UpdateSettings2", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input interface to the NFBLAB_UpdateSettings2 MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFBLAB_UpdateSettings2(int numArgsOut, MWArray arr)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFBLAB_UpdateSettings2", arr);
    }


    /// <summary>
    /// Provides an interface for the NFBLAB_UpdateSettings2 function in which the input and
    /// output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return</param>
    /// <param name= "argsOut">Array of MWArray output arguments</param>
    /// <param name= "argsIn">Array of MWArray input arguments</param>
    ///
    public void NFBLAB_UpdateSettings2(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      mcr.EvaluateFunction("NFBLAB_UpdateSettings2", numArgsOut, ref argsOut, argsIn);
    }




    /// <summary>
    /// Provides a single output, 0-input interface to the NFBLAB_LoadMultipleSessions MATLAB
    /// function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFBLAB_LoadMultipleSessions()
    {
      return mcr.EvaluateFunction("NFBLAB_LoadMultipleSessions", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input interface to the NFBLAB_LoadMultipleSessions MATLAB
    /// function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFBLAB_LoadMultipleSessions(MWArray workingFolder)
    {
      return mcr.EvaluateFunction("NFBLAB_LoadMultipleSessions", workingFolder);
    }


    /// <summary>
    /// Provides a single output, 2-input interface to the NFBLAB_LoadMultipleSessions MATLAB
    /// function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFBLAB_LoadMultipleSessions(MWArray workingFolder, MWArray orgNFXFilePaths)
    {
      // The folder is always the first input and the file paths the second.
      return mcr.EvaluateFunction("NFBLAB_LoadMultipleSessions", workingFolder, orgNFXFilePaths);
    }


    /// <summary>
    /// Provides the standard 0-input interface to the NFBLAB_LoadMultipleSessions MATLAB
    /// function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFBLAB_LoadMultipleSessions(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFBLAB_LoadMultipleSessions", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input interface to the NFBLAB_LoadMultipleSessions MATLAB
    /// function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFBLAB_LoadMultipleSessions(int numArgsOut, MWArray workingFolder)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFBLAB_LoadMultipleSessions", workingFolder);
    }


    /// <summary>
    /// Provides the standard 2-input interface to the NFBLAB_LoadMultipleSessions MATLAB
    /// function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFBLAB_LoadMultipleSessions(int numArgsOut, MWArray workingFolder,
                                                 MWArray orgNFXFilePaths)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFBLAB_LoadMultipleSessions", workingFolder,
                                  orgNFXFilePaths);
    }


    /// <summary>
    /// Provides an interface for the NFBLAB_LoadMultipleSessions function in which the input and
    /// output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return</param>
    /// <param name= "argsOut">Array of MWArray output arguments</param>
    /// <param name= "argsIn">Array of MWArray input arguments</param>
    ///
    public void NFBLAB_LoadMultipleSessions(int numArgsOut, ref MWArray[] argsOut,
                                            MWArray[] argsIn)
    {
      mcr.EvaluateFunction("NFBLAB_LoadMultipleSessions", numArgsOut, ref argsOut, argsIn);
    }




    /// <summary>
    /// Provides a single output, 0-input interface to the NFBLAB_CompareMeasureAcrossSessions
    /// MATLAB function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray NFBLAB_CompareMeasureAcrossSessions()
    {
      return mcr.EvaluateFunction("NFBLAB_CompareMeasureAcrossSessions", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 0-input interface to the NFBLAB_CompareMeasureAcrossSessions MATLAB
    /// function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] NFBLAB_CompareMeasureAcrossSessions(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "NFBLAB_CompareMeasureAcrossSessions",
                                  new MWArray[]{});
    }


    /// <summary>
    /// Provides an interface for the NFBLAB_CompareMeasureAcrossSessions function in which the
    /// input and output arguments are specified as an array of MWArrays.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return</param>
    /// <param name= "argsOut">Array of MWArray output arguments</param>
    /// <param name= "argsIn">Array of MWArray input arguments</param>
    ///
    public void NFBLAB_CompareMeasureAcrossSessions(int numArgsOut, ref MWArray[] argsOut,
                                                    MWArray[] argsIn)
    {
      mcr.EvaluateFunction("NFBLAB_CompareMeasureAcrossSessions", numArgsOut, ref argsOut, argsIn);
    }




    /// <summary>
    /// Provides a single output, 0-input interface to the HRV_NFHRVProcess MATLAB function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray HRV_NFHRVProcess()
    {
      // The HRV_ prefix on these members stands for the package-qualified name "HRV.NFHRVProcess",
      // since a dot is not allowed in a C# method name.
      return mcr.EvaluateFunction("HRV.NFHRVProcess", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input interface to the HRV_NFHRVProcess MATLAB function.
    /// </summary>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray HRV_NFHRVProcess(MWArray workingFolder)
    {
      return mcr.EvaluateFunction("HRV.NFHRVProcess", workingFolder);
    }


    /// <summary>
    /// Provides the standard 0-input interface to the HRV_NFHRVProcess MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] HRV_NFHRVProcess(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "HRV.NFHRVProcess", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input interface to the HRV_NFHRVProcess MATLAB function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>Array of MWArray containing the function outputs</returns>
    ///
    public MWArray[] HRV_NFHRVProcess(int numArgsOut, MWArray workingFolder)
    {
      return mcr.EvaluateFunction(numArgsOut, "HRV.NFHRVProcess", workingFolder);
    }


    /// <summary>
    /// Provides an interface for the HRV_NFHRVProcess function in which the input and output
    /// arguments are specified as an array of MWArrays.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return</param>
    /// <param name= "argsOut">Array of MWArray output arguments</param>
    /// <param name= "argsIn">Array of MWArray input arguments</param>
    ///
    public void HRV_NFHRVProcess(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      mcr.EvaluateFunction("HRV.NFHRVProcess", numArgsOut, ref argsOut, argsIn);
    }




    /// <summary>
    /// This method will cause a MATLAB figure window to behave as a modal dialog box.
    /// The method will not return until all the figure windows associated with this
    /// component have been closed.
    /// </summary>
    /// <remarks>
    /// An example of when this method is needed is:
    /// <list type="bullet">
    /// <item>
    /// Writing a standalone application where redistribution of the Matlab
    /// Compiler Runtime (MCR) is not desired.
    /// </item>
    /// <item>
    /// Your application executes a function from the library, then calls
    /// WaitForFiguresToDie, then exits.
    /// </item>
    /// </list>
    ///
    /// In this case, WaitForFiguresToDie must be called to allow time for
    /// Matlab graphics, user interface controls, etc. to update themselves.
    /// Failure to call WaitForFiguresToDie before exiting your application
    /// may result in unexpected crashes.
    /// </remarks>
    ///
    public void WaitForFiguresToDie()
    {
      // Blocks the calling thread until every figure opened through this runtime is closed.
      mcr.WaitForFiguresToDie();
    }



    #endregion Methods

    #region Class Members

    /// <summary>
    /// Static, so it is shared by all instances and stays null when initialization fails or is
    /// skipped.
    /// </summary>
    private static MWMCR mcr= null;

    /// <summary>
    /// Holds the initialization failure, if any, for the instance constructor to rethrow; null
    /// means setup succeeded.
    /// </summary>
    private static Exception ex_= null;

    /// <summary>
    /// Per-instance flag so repeated Dispose calls, or the finalizer after Dispose, do nothing
    /// more.
    /// </summary>
    private bool disposed= false;

    #endregion Class Members
  }
}
