/*
 * Power ratio measure in the source domain. It reports the SourcePowerRatio type, which makes the
 * inherited availability check look only at the channel count, and it supplies its own explanation
 * text.
 */
using System;
using System.Text;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    [Serializable]
    public class SourcePowerRatio : PowerRatioMeasure
    {
        public override MeasureType Type => MeasureType.SourcePowerRatio;

        /// <summary>
        /// Returns the measure explanation
        /// </summary>
        public override string GetMeasureInfo()
        {
            // Builds a fixed, multi-line explanation; nothing in it depends on the measure's bands
            // or sites, so the text is the same for every instance.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Surface Power Ratio Measure trains on the ratio of two frequency ranges.");
            sb.AppendLine("Set the frequency range of two bands, Uptrain/Down-train selection, and the surface-channels you want to use");
            sb.AppendLine("Technical Specification:");
            // This is text only: the timing, voxel and region figures are not used by any
            // computation in this class.
            sb.AppendLine("Every ~50ms, the latest 2 second data is back-projected to the source domain using LCMV " +
                          "Beamformer method, using the covariance of the baseline data for fast processing. The cortex is " +
                          "modeled using 5003 voxels and 68 brain regions. Then, the primary activity at the selected " +
                          "regions is calculated using singular value decomposition. The activity at the selected regions " +
                          "are passed through a fast Fourier Transform with tapering and the Spectral Power is calculated " +
                          "with 0.5 Hz precision for each ROI. The spectral power is then averaged across the selected " +
                          "ROIs and the selected frequency range for both bands. Then the ratio of band1 to band2 is used as the measure.");

            return sb.ToString();
        }
    }
}
