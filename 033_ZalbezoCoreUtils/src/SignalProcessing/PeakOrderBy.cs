namespace Zalbezo.CoreUtils.SignalProcessing
{
    /// <summary>
    /// Ordering criteria that can be applied to detected peaks.
    /// </summary>
    public enum PeakOrderBy
    {
        Amplitude,
        DistanceToAnIndex,
        /// <summary>
        /// Height above the median of a window of Data (int, bins) centred on the peak.
        /// </summary>
        ProminenceRelativeToLocalMedian
    }
}
