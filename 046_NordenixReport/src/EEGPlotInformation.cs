using Nordenix.CoreUtils.DataProcessing;

namespace Nordenix.Report
{
    /// <summary>
    /// Information related to the EEG Plot image.
    /// </summary>
    public class EEGPlotInformation
    {
        /// <summary>
        /// Path to EEG plot.
        /// </summary>
        public string PlotImagePath { get; set; }

        /// <summary>
        /// Options used to filter the EEG plot
        /// </summary>
        public BasicFilteringOptions FilteringOptions { get; set; }
    }
}
