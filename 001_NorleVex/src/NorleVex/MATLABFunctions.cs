/*
 * Exposes MATLAB functions to C# as static methods that pass their arguments unchanged to a
 * MATLABProvider through dynamic dispatch, so each member name is resolved only at run time.
 * Overloads of one function differ only in how many out values they take, and each one passes that
 * count as the first RunOptions argument, so the number of results asked for matches the number
 * read back. A single result is cast directly, and two or three results arrive as a ValueTuple
 * that is deconstructed in order. No state is kept here, so the caller owns the provider and any
 * call order the MATLAB side needs.
 */
using System;
using MathWorks.MATLAB.Types;

namespace NorleVex
{
    /// <summary>
    /// Members are grouped by MATLAB function name, and each group runs from zero outputs up to the
    /// most it reads back.
    /// </summary>
    public static class MATLABFunctions
    {
        /// <summary>
        /// Passing 0 as the output count runs the function for its side effects only, and any
        /// result is discarded.
        /// </summary>
        public static void cNFBLAB_CalculateBaselineParams(MathWorks.MATLAB.Types.MATLABProvider _matlab, System.String fPath) {
            ((dynamic)_matlab).cNFBLAB_CalculateBaselineParams(new RunOptions(0, false), fPath);
        }

        /// <summary>
        /// The output count of 1 matches the single out string. If the returned object is not a
        /// string, the cast fails at run time and res is not assigned.
        /// </summary>
        public static void cNFBLAB_CalculateBaselineParams(MathWorks.MATLAB.Types.MATLABProvider _matlab, System.String fPath, out System.String res) {
            res = (System.String)(((dynamic)_matlab).cNFBLAB_CalculateBaselineParams(new RunOptions(1, false), fPath));
        }

        /// <summary>
        /// With a count of 2, the results come back as one ValueTuple. Item1 goes to res and Item2
        /// to baselineRanges in that order, so swapping the out parameters would break the cast.
        /// </summary>
        public static void cNFBLAB_CalculateBaselineParams(MathWorks.MATLAB.Types.MATLABProvider _matlab, System.String fPath, out System.String res, out System.Double[,] baselineRanges) {
            (res, baselineRanges) = (System.ValueTuple<System.String, System.Double[,]>)(((dynamic)_matlab).cNFBLAB_CalculateBaselineParams(new RunOptions(2, false), fPath));
        }

        /// <summary>
        /// This function takes no arguments besides the options, so the only choice is whether to
        /// read its string result.
        /// </summary>
        public static void cNFBLAB_CompareMeasureAcrossSessions(MathWorks.MATLAB.Types.MATLABProvider _matlab) {
            ((dynamic)_matlab).cNFBLAB_CompareMeasureAcrossSessions(new RunOptions(0, false));
        }

        public static void cNFBLAB_CompareMeasureAcrossSessions(MathWorks.MATLAB.Types.MATLABProvider _matlab, out System.String res) {
            res = (System.String)(((dynamic)_matlab).cNFBLAB_CompareMeasureAcrossSessions(new RunOptions(1, false)));
        }

        /// <summary>
        /// The file paths are typed as object[] and are forwarded as a single argument after
        /// workingFolder.
        /// </summary>
        public static void cNFBLAB_LoadMultipleSessions(MathWorks.MATLAB.Types.MATLABProvider _matlab, System.String workingFolder, System.Object[] orgNFXFilePaths) {
            ((dynamic)_matlab).cNFBLAB_LoadMultipleSessions(new RunOptions(0, false), workingFolder, orgNFXFilePaths);
        }

        public static void cNFBLAB_LoadMultipleSessions(MathWorks.MATLAB.Types.MATLABProvider _matlab, System.String workingFolder, System.Object[] orgNFXFilePaths, out System.String res) {
            res = (System.String)(((dynamic)_matlab).cNFBLAB_LoadMultipleSessions(new RunOptions(1, false), workingFolder, orgNFXFilePaths));
        }

        /// <summary>
        /// The three paths are forwarded positionally, so their order here must match the order the
        /// MATLAB function expects.
        /// </summary>
        public static void cNFBLAB_LoadPreviousSession(MathWorks.MATLAB.Types.MATLABProvider _matlab, System.String baselineXDFPath, System.String sessionXDFPath, System.String orgNFXFilePath) {
            ((dynamic)_matlab).cNFBLAB_LoadPreviousSession(new RunOptions(0, false), baselineXDFPath, sessionXDFPath, orgNFXFilePath);
        }

        public static void cNFBLAB_LoadPreviousSession(MathWorks.MATLAB.Types.MATLABProvider _matlab, System.String baselineXDFPath, System.String sessionXDFPath, System.String orgNFXFilePath, out System.String res) {
            res = (System.String)(((dynamic)_matlab).cNFBLAB_LoadPreviousSession(new RunOptions(1, false), baselineXDFPath, sessionXDFPath, orgNFXFilePath));
        }

        /// <summary>
        /// The chunk is forwarded as a two-dimensional double array, and nothing comes back because
        /// the output count is 0.
        /// </summary>
        public static void cNFBLAB_SendBaselineData(MathWorks.MATLAB.Types.MATLABProvider _matlab, System.Double[,] chunk) {
            ((dynamic)_matlab).cNFBLAB_SendBaselineData(new RunOptions(0, false), chunk);
        }

        /// <summary>
        /// One output is requested, and it is cast back to a two-dimensional double array.
        /// </summary>
        public static void cNFBLAB_SendBaselineData(MathWorks.MATLAB.Types.MATLABProvider _matlab, System.Double[,] chunk, out System.Double[,] chunkFiltRef) {
            chunkFiltRef = (System.Double[,])(((dynamic)_matlab).cNFBLAB_SendBaselineData(new RunOptions(1, false), chunk));
        }

        public static void cNFBLAB_SendSessionData(MathWorks.MATLAB.Types.MATLABProvider _matlab, System.Double[,] chunk) {
            ((dynamic)_matlab).cNFBLAB_SendSessionData(new RunOptions(0, false), chunk);
        }

        /// <summary>
        /// Asking for 1, 2 or 3 outputs only changes how many leading results are read.
        /// chunkFiltRef is always the first of them.
        /// </summary>
        public static void cNFBLAB_SendSessionData(MathWorks.MATLAB.Types.MATLABProvider _matlab, System.Double[,] chunk, out System.Double[,] chunkFiltRef) {
            chunkFiltRef = (System.Double[,])(((dynamic)_matlab).cNFBLAB_SendSessionData(new RunOptions(1, false), chunk));
        }

        /// <summary>
        /// The two results are unpacked positionally from a ValueTuple of two double matrices,
        /// filtered first and clean second.
        /// </summary>
        public static void cNFBLAB_SendSessionData(MathWorks.MATLAB.Types.MATLABProvider _matlab, System.Double[,] chunk, out System.Double[,] chunkFiltRef, out System.Double[,] chunkClean) {
            (chunkFiltRef, chunkClean) = (System.ValueTuple<System.Double[,], System.Double[,]>)(((dynamic)_matlab).cNFBLAB_SendSessionData(new RunOptions(2, false), chunk));
        }

        /// <summary>
        /// This is the largest overload, with a count of 3. A ValueTuple of three matrices is
        /// deconstructed into chunkFiltRef, chunkClean and vals in that order.
        /// </summary>
        public static void cNFBLAB_SendSessionData(MathWorks.MATLAB.Types.MATLABProvider _matlab, System.Double[,] chunk, out System.Double[,] chunkFiltRef, out System.Double[,] chunkClean, out System.Double[,] vals) {
            (chunkFiltRef, chunkClean, vals) = (System.ValueTuple<System.Double[,], System.Double[,], System.Double[,]>)(((dynamic)_matlab).cNFBLAB_SendSessionData(new RunOptions(3, false), chunk));
        }

        /// <summary>
        /// The settings are passed as a flat double array, so which value means what is decided by
        /// position on the MATLAB side.
        /// </summary>
        public static void cNFBLAB_UpdateSettings2(MathWorks.MATLAB.Types.MATLABProvider _matlab, System.Double[] arr) {
            ((dynamic)_matlab).cNFBLAB_UpdateSettings2(new RunOptions(0, false), arr);
        }

        public static void cNFBLAB_UpdateSettings2(MathWorks.MATLAB.Types.MATLABProvider _matlab, System.Double[] arr, out System.String res) {
            res = (System.String)(((dynamic)_matlab).cNFBLAB_UpdateSettings2(new RunOptions(1, false), arr));
        }

        /// <summary>
        /// This mirrors the two-output shape of cNFBLAB_CalculateBaselineParams: a string first,
        /// then a matrix, both unpacked from one ValueTuple.
        /// </summary>
        public static void cNFBLAB_UpdateSettings2(MathWorks.MATLAB.Types.MATLABProvider _matlab, System.Double[] arr, out System.String res, out System.Double[,] baselineRanges) {
            (res, baselineRanges) = (System.ValueTuple<System.String, System.Double[,]>)(((dynamic)_matlab).cNFBLAB_UpdateSettings2(new RunOptions(2, false), arr));
        }

        /// <summary>
        /// Takes no arguments. It can be called with 0 or 1 outputs, and the latter returns a
        /// string.
        /// </summary>
        public static void cNFBLAB_WakeUp(MathWorks.MATLAB.Types.MATLABProvider _matlab) {
            ((dynamic)_matlab).cNFBLAB_WakeUp(new RunOptions(0, false));
        }

        public static void cNFBLAB_WakeUp(MathWorks.MATLAB.Types.MATLABProvider _matlab, out System.String res) {
            res = (System.String)(((dynamic)_matlab).cNFBLAB_WakeUp(new RunOptions(1, false)));
        }

        /// <summary>
        /// This and the functions that follow share one pattern: a no-output call and a
        /// one-string-output call, each with no arguments besides the options.
        /// </summary>
        public static void cNFGroupStudy(MathWorks.MATLAB.Types.MATLABProvider _matlab) {
            ((dynamic)_matlab).cNFGroupStudy(new RunOptions(0, false));
        }

        public static void cNFGroupStudy(MathWorks.MATLAB.Types.MATLABProvider _matlab, out System.String res) {
            res = (System.String)(((dynamic)_matlab).cNFGroupStudy(new RunOptions(1, false)));
        }

        public static void cNFMagicComparison(MathWorks.MATLAB.Types.MATLABProvider _matlab) {
            ((dynamic)_matlab).cNFMagicComparison(new RunOptions(0, false));
        }

        public static void cNFMagicComparison(MathWorks.MATLAB.Types.MATLABProvider _matlab, out System.String res) {
            res = (System.String)(((dynamic)_matlab).cNFMagicComparison(new RunOptions(1, false)));
        }

        public static void cNFMagicProfiler(MathWorks.MATLAB.Types.MATLABProvider _matlab) {
            ((dynamic)_matlab).cNFMagicProfiler(new RunOptions(0, false));
        }

        public static void cNFMagicProfiler(MathWorks.MATLAB.Types.MATLABProvider _matlab, out System.String res) {
            res = (System.String)(((dynamic)_matlab).cNFMagicProfiler(new RunOptions(1, false)));
        }

        /// <summary>
        /// The output count is the only difference between the two overloads below.
        /// </summary>
        public static void cNFMatlabProcess(MathWorks.MATLAB.Types.MATLABProvider _matlab) {
            ((dynamic)_matlab).cNFMatlabProcess(new RunOptions(0, false));
        }

        public static void cNFMatlabProcess(MathWorks.MATLAB.Types.MATLABProvider _matlab, out System.String res) {
            res = (System.String)(((dynamic)_matlab).cNFMatlabProcess(new RunOptions(1, false)));
        }

        public static void cNFPrePostComparison(MathWorks.MATLAB.Types.MATLABProvider _matlab) {
            ((dynamic)_matlab).cNFPrePostComparison(new RunOptions(0, false));
        }

        public static void cNFPrePostComparison(MathWorks.MATLAB.Types.MATLABProvider _matlab, out System.String res) {
            res = (System.String)(((dynamic)_matlab).cNFPrePostComparison(new RunOptions(1, false)));
        }

        /// <summary>
        /// Only a zero-output form exists for this function, so any result it returns is not read.
        /// </summary>
        public static void NFEEGLab(MathWorks.MATLAB.Types.MATLABProvider _matlab) {
            ((dynamic)_matlab).NFEEGLab(new RunOptions(0, false));
        }

        /// <summary>
        /// Runs the function and ignores whatever string it returns.
        /// </summary>
        public static void NFMatlabLibInitialize(MathWorks.MATLAB.Types.MATLABProvider _matlab) {
            ((dynamic)_matlab).NFMatlabLibInitialize(new RunOptions(0, false));
        }

        /// <summary>
        /// Requests one output and casts it to a string named errStr. The caller must inspect it,
        /// because the wrapper does not act on its content.
        /// </summary>
        public static void NFMatlabLibInitialize(MathWorks.MATLAB.Types.MATLABProvider _matlab, out System.String errStr) {
            errStr = (System.String)(((dynamic)_matlab).NFMatlabLibInitialize(new RunOptions(1, false)));
        }
    }
}
