/*
 * MATLAB library contract: async Initialize, named process runs returning strings, an async
 * clean-interval matrix from an XDF file, and blob connections for a session folder or a
 * comparison set.
 */
using System.Threading.Tasks;

namespace Nordenix.CoreUtils.DataProcessing
{
    public interface INordenixMatlabLib
    {
        Task<bool> Initialize();
        string RunMatlabProcess();
        string RunHRVProcess(string workingFolder);
        string RunMagicProfiler();
        string RunMagicComparison();
        string RunPrePostComparison();
        string RunGroupStudy();
        void RunEEGLAB();
        Task<double[,]> CalcCleanIntervals(string xdfFilePath);
        IBlobConnection CreateBlobConnection(string sessionFolder);
        IBlobConnection CreateBlobConnection(string comparisonFolder, int setId);
    }
}
