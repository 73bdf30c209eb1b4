namespace Zalbezo.CoreUtils.SignalProcessing
{
    /// <summary>
    /// Ordering criteria that can be applied to detected peaks.
    /// </summary>
    public enum PeakOrderBy
    {
        Amplitude,
        DistanceToAnIndex
    }
}
