/*
 * Snapshot of a finished power analysis, holding the spectra with their frequency axis, sampling
 * rate and channel view for display.
 */
using Nordenix.Common.CascadeProcessing;
using System.Collections.Generic;

namespace Nordenix.CoreUtils.PowerProcessing
{
    public class SpectrumData
    {
        #region Properties

        /// <summary>
        /// One spectrum array per input entry; each value lines up with FreqAxis by index.
        /// </summary>
        public List<double[]> Powers { get; set; }
        public double[] FreqAxis { get; set; }

        public int SamplingRate { get; set; }

        public ChannelViewType ChannelView { get; set; }

        #endregion
    }
}
