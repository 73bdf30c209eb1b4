using System.Collections.Generic;
using Nordenix.CoreUtils.Neurofeedback.Protocol;

namespace Nordenix.CoreUtils.Neurofeedback
{
    /// <summary>
    /// Both baseline methods return a temporary XDF path and pass statistics out through a 2D
    /// array.
    /// </summary>
    public interface INFBCalculation
    {
        /// <summary>
        /// Returns list of messages. Example: "Initialized"
        /// </summary>
        /// <returns></returns>
        List<string> Wakeup();

        /// <summary>
        /// Returns filtered and referenced baseline data
        /// </summary>
        double[,] SendBaselineData(double[,] eegData);

        /// <summary>
        /// Path to the temporarily saved XDF with transformed, averagereferenced data.
        /// </summary>
        /// <returns></returns>
        string CalculateBaselineParams(string xdfPath, out double[,] stats);

        /// <summary>
        /// Path to the temporarily saved XDF with transformed, averagereferenced data.
        /// </summary>
        /// <returns></returns>
        string UpdateSlowActivityBand(double fMin, double fMax, out double[,] stats);
        
        /// <summary>
        /// Returns filtered and referenced data
        /// </summary>
        double[,] SendSessionData(double[,] chunk, out double[,] chunkFilteredReferenced, out double[,] chunkClean);

        /// <summary>
        /// Takes the baseline and session XDF files plus the NFX file they belong to.
        /// </summary>
        void LoadPreviousSession(string baselineXDFPath, string sessionXDFPath, string originalNFXFilePath);
        void LoadMultipleSessions(string workingFolder, string[] originalNFXFilePaths);
        /// <summary>
        /// iFeedback and iMeasure pick the feedback and measure within protocol to compare.
        /// </summary>
        NFBComparisonResult CompareMeasureAcrossSessions(NFBProtocol protocol, int iFeedback, int iMeasure);
    }
}
