/*
 * Wraps one MATLAB runtime and a compiled MATLAB library behind INordenixMatlabLib, passing the
 * runtime to each analysis call. The runtime handle and init flag are static, so all instances
 * share one runtime and one initialization state. CalcCleanIntervals initializes on demand, while
 * the other calls use the shared runtime as it stands.
 */
using MathWorks.MATLAB.Runtime;
using Nordenix.CoreUtils.DataProcessing;
using Zalbezo.CoreUtils.Helpers;
using NorleVex;

namespace Nordenix.Common.MDAWrapper
{
	public class NordenixMatlabLibDataAPI : INordenixMatlabLib
	{
		private static dynamic? _matlab = null!;
		/// <summary>
		/// Set only by Initialize, and false when the runtime started but library init reported an
		/// error.
		/// </summary>
		private static bool _libInitialized;

		/// <summary>
		/// Initialize the matlab lib and starts new MatlabRuntime.
		/// </summary>
		/// <returns>true on success</returns>
		public async Task<bool> Initialize()
		{
#pragma warning disable CA1303 // Do not pass literals as localized parameters
			string errStr;
			// An initialized runtime is reused, so later calls return true without starting or
			// initializing it again.
			if (_matlab != null && _libInitialized)
			{
				return true;
			}
			// After a failed library init the runtime is kept, so a later call retries only the
			// init step.
			if (_matlab == null)
			{
				_matlab = await MATLABRuntime.StartMATLABAsync(MatlabLibraryFile.GetExistingPath());
			}
			MATLABFunctions.NFMatlabLibInitialize(_matlab, out errStr);
			// A null or empty error string counts as success.
			_libInitialized = errStr.IsNullOrEmpty();
			return _libInitialized;
#pragma warning restore CA1303 // Do not pass literals as localized parameters
		}

		public string RunMatlabProcess()
		{
			string logFile;
			// Each Run method returns the log file value from the MATLAB function's out parameter.
			MATLABFunctions.cNFMatlabProcess(_matlab, out logFile);
			return logFile;
		}

		public string RunHRVProcess(string workingFolder)
		{
			string logFile;
			NorleVex.HRV.MATLABFunctions.NFHRVProcess(_matlab, workingFolder, out logFile);
			return logFile;
		}

		public string RunMagicProfiler()
		{
			string logFile;
			MATLABFunctions.cNFMagicProfiler(_matlab, out logFile);
			return logFile;
		}

		public string RunMagicComparison()
		{
			string logFile;
			MATLABFunctions.cNFMagicComparison(_matlab, out logFile);
			return logFile;
		}

		public string RunPrePostComparison()
		{
			string logFile;
			MATLABFunctions.cNFPrePostComparison(_matlab, out logFile);
			return logFile;
		}
		
		public string RunGroupStudy()
		{
			string logFile;
			MATLABFunctions.cNFGroupStudy(_matlab, out logFile);
			return logFile;
		}

		public void RunEEGLAB()
		{
			MATLABFunctions.NFEEGLab(_matlab);
		}

		public IBlobConnection CreateBlobConnection(string sessionFolder)
		{
			// Checks only that the runtime started, not that library init succeeded.
			if (_matlab == null)
			{
				throw new InvalidOperationException("The MATLAB runtime is not running. Initialize the library first.");
			}

			return new BlobConnectionWrapper(_matlab, sessionFolder);
		}
		
		public IBlobConnection CreateBlobConnection(string comparisonFolder, int setId)
		{
			if (_matlab == null)
			{
				throw new InvalidOperationException("The MATLAB runtime is not running. Initialize the library first.");
			}

			return new BlobConnectionWrapper(_matlab, comparisonFolder, setId);
		}

		public async Task<double[,]> CalcCleanIntervals(string xdfFilePath)
		{
			// A failed init throws instead of returning an empty array.
			if (_matlab == null || !_libInitialized)
			{
				if(!await Initialize())
					throw new InvalidProgramException("Matlab runtime initialization failed");
			}
			
			double[,] cleanIntervals;
			new NorleVex.Common.Processing.CleanInterval(_matlab, xdfFilePath)
				.Find(out cleanIntervals);
			return cleanIntervals;
		}
	}

}
