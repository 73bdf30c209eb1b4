/*
 * Runs MATLAB's HRV.NFHRVProcess on a working folder synchronously through a dynamic call on the
 * provider, either discarding its output or returning one string.
 */
namespace NorleVex.HRV {
    using MathWorks.MATLAB.Types;

    public static class MATLABFunctions {
        public static void NFHRVProcess(MATLABProvider _matlab, string workingFolder) {
            ((dynamic)_matlab).HRV.NFHRVProcess(new RunOptions(
                nargout: 0,
                run_async: false
            ), workingFolder);
        }

        public static void NFHRVProcess(MATLABProvider _matlab, string workingFolder, out string res) {
            // nargout 1 asks MATLAB for one return value, and the dynamic cast to string fails at
            // runtime if that value cannot convert.
            res = (string)((dynamic)_matlab).HRV.NFHRVProcess(new RunOptions(
                nargout: 1,
                run_async: false
            ), workingFolder);
        }
    }
    
}
