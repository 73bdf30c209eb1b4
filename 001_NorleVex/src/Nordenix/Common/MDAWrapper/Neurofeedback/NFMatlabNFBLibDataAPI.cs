/*
 * Wraps a MATLAB runtime session for neurofeedback work, forwarding each operation to a function
 * called dynamically on NorleVex.MATLABFunctions with the shared runtime as the first argument.
 * Wakeup, LoadPreviousSession and LoadMultipleSessions start the runtime if needed, while the
 * other calls use whatever runtime is already stored, so one of those three must run first. Errors
 * come back from MATLAB as strings; some methods throw ApplicationException on a non-empty string,
 * others return it to the caller. Cross-session comparison passes data through binary files: a
 * settings file written to the application data folder and an output file read from the folder
 * given to LoadMultipleSessions.
 */
using MathWorks.MATLAB.Runtime;
using MathWorks.MATLAB.Types;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Matlab;
using NordeNix.Common.ML2Wrapper.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using static Zalbezo.CoreUtils.Helpers.CollectionHelper;

namespace Nordenix.Common.MDAWrapper.Neurofeedback;

/// <summary>
/// Instances keep only the comparison folder; the runtime itself is held statically.
/// </summary>
public class NFMatlabNFBLibDataAPI : INFBCalculation
{
    public NFMatlabNFBLibDataAPI()
    {
    }

    /// <summary>
    /// Shared by every instance; null means the runtime is not started or its initialization
    /// failed.
    /// </summary>
    static object? _matlab;

    /// <summary>
    /// Calls start the runtime and run library initialization until it succeeds; later calls return
    /// at once. There is no locking, so two threads arriving first could both start it.
    /// </summary>
    static void EnsureMatlabInitialized()
    {
        if (_matlab == null)
        {
            // Assigned before initialization so the failure path below can dispose this same
            // runtime.
            _matlab = MATLABRuntime.StartMATLAB(MatlabLibraryFile.GetExistingPath());

            dynamic prj = typeof(NorleVex.MATLABFunctions);
            dynamic matlab = _matlab;
            string error;
            // A non-empty error releases and clears _matlab, so a later call retries
            // initialization.
            prj.NFMatlabLibInitialize(matlab, out error);
            if (!error.IsNullOrEmpty())
            {
                (_matlab as IDisposable)?.Dispose();
                _matlab = null;
                throw new ApplicationException(error);
            }

            return;
        }
    }

    /// <summary>
    /// Set only by LoadMultipleSessions and read by CompareMeasureAcrossSessions, so it stays null
    /// until that load has run.
    /// </summary>
    string _comparisonWorkingFolder;

    public List<string> Wakeup()
    {
        EnsureMatlabInitialized();

        dynamic prj = typeof(NorleVex.MATLABFunctions);
        dynamic matlab = _matlab;
        string error;
        prj.cNFBLAB_WakeUp(matlab, out error);
        if (!error.IsNullOrEmpty()) throw new ApplicationException(error);

        // The labels returned come from NFBWakeOutputData after the MATLAB wake-up call succeeds.
        NFBWakeOutputData wakeOutputData = new();
        wakeOutputData.Read();
        return wakeOutputData.Labels;
    }

    public double[,] SendBaselineData(double[,] eegData)
    {
        dynamic prj = typeof(NorleVex.MATLABFunctions);
        dynamic matlab = _matlab;
        double[,] eegParams;
        // No error string is returned here; the MATLAB output is passed back as is.
        prj.cNFBLAB_SendBaselineData(matlab, eegData, out eegParams);

        return eegParams;
    }

    public string CalculateBaselineParams(string xdfPath, out double[,] stats)
    {
        dynamic prj = typeof(NorleVex.MATLABFunctions);
        dynamic matlab = _matlab;
        string error;
        prj.cNFBLAB_CalculateBaselineParams(matlab, xdfPath, out error, out stats);

        return error;
    }

    public string UpdateSlowActivityBand(double fMin, double fMax, out double[,] stats)
    {
        dynamic prj = typeof(NorleVex.MATLABFunctions);
        dynamic matlab = _matlab;
        string error;
        // The band limits travel as one two-element array, e.g. fMin 4 and fMax 8 become [4, 8].
        prj.cNFBLAB_UpdateSettings2(matlab, new[] { fMin, fMax }, out error, out stats);

        return error;
    }

    public double[,] SendSessionData(double[,] chunk, out double[,] chunkFilteredReferenced, out double[,] chunkClean)
    {
        dynamic prj = typeof(NorleVex.MATLABFunctions);
        dynamic matlab = _matlab;
        double[,] status;

        // Besides the returned status, the filtered and referenced chunk and the clean chunk come
        // back through out parameters.
        prj.cNFBLAB_SendSessionData(matlab, chunk, out chunkFilteredReferenced, out chunkClean, out status);

        return status;
    }


    public void LoadPreviousSession(string baselineXDFPath, string sessionXDFPath, string originalNFXFilePath)
    {
        EnsureMatlabInitialized();

        dynamic prj = typeof(NorleVex.MATLABFunctions);
        dynamic matlab = _matlab;
        string error;
        prj.cNFBLAB_LoadPreviousSession(matlab, baselineXDFPath, sessionXDFPath, originalNFXFilePath, out error);
        if (!error.IsNullOrEmpty()) throw new ApplicationException(error);
    }

    public void LoadMultipleSessions(string workingFolder, string[] originalNFXFilePaths)
    {
        EnsureMatlabInitialized();
        _comparisonWorkingFolder = workingFolder;

        dynamic prj = typeof(NorleVex.MATLABFunctions);
        dynamic matlab = _matlab;
        string error;
        // The string paths are turned into an object array for the call, e.g. two paths give an
        // object[2].
        prj.cNFBLAB_LoadMultipleSessions(matlab, workingFolder, originalNFXFilePaths.Cast<object>().ToArray(), out error);
        if (!error.IsNullOrEmpty()) throw new ApplicationException(error);
    }

    public NFBComparisonResult? CompareMeasureAcrossSessions(NFBProtocol protocol, int iFeedback, int iMeasure)
    {
        string error;

        // Write MeasureSetting to the application data folder
        NFBMeasureSetting setting = new()
        {
            Protocol = protocol,
            FeedbackNo = iFeedback + 1,
            MeasureNo = iMeasure + 1
        };
        // The zero-based indices are stored one-based above, so iFeedback 0 becomes FeedbackNo 1.
        // FileMode.Create replaces any earlier file, and two integers precede the serialized
        // setting.
        using (var fs = new FileStream(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MeasureSetting.bin"), FileMode.Create))
        using (var writer = new BinaryWriter(fs))
        {
            writer.Write(7312);
            writer.Write(1);
            setting.Serialize(writer);
        }

        dynamic prj = typeof(NorleVex.MATLABFunctions);
        dynamic matlab = _matlab;
        // Only the runtime is passed; a non-empty error throws before the output file is opened.
        prj.cNFBLAB_CompareMeasureAcrossSessions(matlab, out error);
        if (!error.IsNullOrEmpty()) throw new ApplicationException(error);

        // Path.Combine throws if no working folder was stored by LoadMultipleSessions.
        using var fs2 = new FileStream(Path.Combine(_comparisonWorkingFolder, "NFBComparisonOutput.bin"), FileMode.Open);
        using var reader = new BinaryReader(fs2);
        // Any file whose first integer differs from this fixed value is rejected.
        if (reader.ReadInt32() != 3975) throw new InvalidDataException("Header mismatch");
        var numAvailableMeasures = reader.ReadInt32();
        // A count of zero or less gives null and nothing further is read.
        if (numAvailableMeasures <= 0) return null;

        NFBComparisonResult result = new();
        result.Deserialize(reader);
        return result;
    }
}
