/*
 * Inputs for PowerAnalysis.SetDataAndRunSpectrumAnalysis: the EEG data, sampling rate, epoch
 * length and overlap, the channel view, a cancellation source, and two flags that choose
 * time-domain or FFT routes.
 */
using Nordenix.Common.CascadeProcessing;
using System.Collections.Generic;
using System.Threading;

namespace Nordenix.CoreUtils.PowerProcessing
{
    public class SetDataOptions
    {
        #region Properties

        /// <summary>
        /// Epochs
        /// </summary>
        public List<double[]> EEGData { get; set; }
        
        public int SamplingRate { get; set; }

        public int OverLapPercent { get; set; }
        /// <summary>
        /// Multiplied by SamplingRate to give the value passed to every calculator's
        /// SetSpectrumInfo.
        /// </summary>
        public int EpochLength { get; set; }
        public ChannelViewType ChannelView { get; set; }

        /// <summary>
        /// May be null; it is checked only before progress reports are raised.
        /// </summary>
        public CancellationTokenSource cancellationTokenSource { get; set; }

        /// <summary>
        /// The two flags act together: when exactly one is set, 1 Hz powers are recomputed with a
        /// separate calculator; otherwise they are read from the spectrum.
        /// </summary>
        public bool UseTimeDomainMethodForSpectrum { get; set; }
        public bool UseTimeDomainMethodForPowerCalculation { get; set; }

        #endregion
    }
}
