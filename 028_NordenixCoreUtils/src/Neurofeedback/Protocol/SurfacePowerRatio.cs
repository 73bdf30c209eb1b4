/*
 * Power ratio measure on surface channels. Reporting the SurfacePowerRatio type makes the
 * inherited availability check require every selected site to be among the input channel names.
 */
using System;
using System.Text;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    [Serializable]
    public class SurfacePowerRatio : PowerRatioMeasure
    {
        public override MeasureType Type => MeasureType.SurfacePowerRatio;
        /// <summary>
        /// Returns the measure explanation
        /// </summary>
        public override string GetMeasureInfo()
        {
            // Returns the same fixed explanation for every instance, whatever the configured bands
            // and sites; its figures describe processing done elsewhere and do not affect this
            // class.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Surface Power Ratio Measure trains on the ratio of two frequency ranges.");
            sb.AppendLine("Set the frequency range of two bands, Uptrain/Down-train selection, and the surface-channels you want to use");
            sb.AppendLine("Technical Specification:");
            sb.AppendLine("Every ~50ms, the latest 2 second data is passed through a fast Fourier "
                          +"Transform with tapering and the Spectral Power is calculated with 0.5 Hz precision."
                          +" The spectral power is then averaged across the selected channels and the selected "
                          +"frequency range for both bands. Then the ratio of band1 to band2 is used as the measure.");

            return sb.ToString();
        }
    }
}
