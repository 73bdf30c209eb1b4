// Stand-in for the MATLAB Compiler SDK runtime instance (MathWorks.MATLAB.NET.Utility.MWMCR): no MATLAB Runtime is
// installed, so the application-level runtime is not initialized and a call into a compiled function fails.
using System;
using System.IO;
using MathWorks.MATLAB.NET.Arrays;

namespace MathWorks.MATLAB.NET.Utility
{
    public class MWMCR
    {
        /// <summary>False: the MATLAB Runtime that would be initialized for the application is not installed.</summary>
        public static bool MCRAppInitialized => false;

        public MWMCR(string componentId, string componentPath, Stream embeddedCtfStream, bool isLibrary)
        {
            throw new DllNotFoundException("MATLAB Runtime is not installed.");
        }

        public MWArray EvaluateFunction(string functionName, params MWArray[] argsIn) => throw NotInstalled(functionName);

        public MWArray[] EvaluateFunction(int numArgsOut, string functionName, params MWArray[] argsIn) => throw NotInstalled(functionName);

        public void EvaluateFunction(string functionName, int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn) => throw NotInstalled(functionName);

        public void WaitForFiguresToDie()
        {
        }

        private static Exception NotInstalled(string functionName) =>
            new DllNotFoundException($"MATLAB Runtime is not installed: '{functionName}' cannot run.");
    }
}
