/*
 * Runs two power analyses of one document and merges their results. The delta-beta analysis
 * supplies most rows, while the gamma analysis replaces band row 10 and the 1 Hz rows 29 through
 * 59. The getters read whatever results the last Analyze call left. Each getter returns deep
 * copies, so callers can change them without altering the stored results.
 */
using System.Linq;
using Zalbezo.CoreUtils.Services.Interfaces;
using MelroTor.Scenarios.Document;

namespace MelroTor.Scenarios.DataProcessing
{
    public class SpectrumsForZScore
    {
        private readonly PowerSpectrumAnalysisForZScoreDeltaBeta _spectrumDeltaBeta;
        private readonly PowerSpectrumAnalysisForZScoreGamma _spectrumGamma;
        /// <summary>
        /// Band row whose absolute and relative power come from the gamma analysis instead of
        /// delta-beta.
        /// </summary>
        private const int GammaBandIndex = 10;

        public SpectrumsForZScore()
        {
            _spectrumDeltaBeta = new PowerSpectrumAnalysisForZScoreDeltaBeta();
            _spectrumGamma = new PowerSpectrumAnalysisForZScoreGamma();
        }
        public void Analyze(NFXDocumentAdapter documentAdapter, ZScorePowerAnalysisSettings settings, IDSPServices dspService)
        {
            _spectrumDeltaBeta.Analyze(documentAdapter, settings, dspService);
            _spectrumGamma.Analyze(documentAdapter, settings);
        }

        public double[][] GetAbsolutePowerForZScores()
        {
            var clonedArray = DeepClone(_spectrumDeltaBeta.AbsolutePower);
            clonedArray[GammaBandIndex] = DeepClone(_spectrumGamma.AbsolutePower[GammaBandIndex]);
            return clonedArray;
        }

        public double[][] GetRelativePowerForZScores()
        {
            var clonedArray = DeepClone(_spectrumDeltaBeta.RelativePower);
            clonedArray[GammaBandIndex] = DeepClone(_spectrumGamma.RelativePower[GammaBandIndex]);
            return clonedArray;
        }

        public double[][] GetAbsolutePower1HzForZScores()
        {
            var clonedArray = DeepClone(_spectrumDeltaBeta.AbsolutePower1Hz);
            // Rows 29 to 59 inclusive are replaced, so both 1 Hz arrays need at least 60 rows.
            for (int i = 29; i < 60; i++)
            {
                clonedArray[i] = DeepClone(_spectrumGamma.AbsolutePower1Hz[i]);
            }
            return clonedArray;
        }

        public double[][] GetPowerRatios()
        {
            // Power ratios come from the delta-beta analysis alone.
            return DeepClone(_spectrumDeltaBeta.PowerRatios);
        }

        /// <summary>
        /// A null outer array gives null, and null rows stay null.
        /// </summary>
        private static double[][] DeepClone(double[][] source)
        {
            return source?.Select(row => DeepClone(row)).ToArray();
        }

        private static double[] DeepClone(double[] source)
        {
            return (double[])source?.Clone();
        }
    }
}
