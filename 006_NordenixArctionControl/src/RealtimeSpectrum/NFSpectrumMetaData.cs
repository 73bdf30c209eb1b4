namespace Nordenix.Arction.Control.RealtimeSpectrum
{
    /// <summary>
    /// Axis settings for the spectrum chart.
    /// </summary>
    public class NFSpectrumMetaData
    {
        /// <summary>
        /// Minimum value of y-axis
        /// </summary>
        public int YMin { get; set; }
        /// <summary>
        /// Max value of y-axis.
        /// </summary>
        public int YMax { get; set; }
        /// <summary>
        /// Minimum value of x-axis
        /// </summary>
        public int XMin { get; set; }
        /// <summary>
        /// Spacing between x-axis points
        /// </summary>
        public double DeltaX { get; set; }
        /// <summary>
        /// Spectrum length
        /// </summary>
        public int SampleLength { get; set; }

        /// <summary>
        /// Unit label for the x-axis.
        /// </summary>
        public string XUnit { get; set; }

        /// <summary>
        /// True will display channel labels in tooltip; false will display channel indices
        /// </summary>
        public bool UseChannelLabels { get; set; }
    }
}
