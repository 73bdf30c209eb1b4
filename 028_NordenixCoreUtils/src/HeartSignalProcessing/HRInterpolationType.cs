namespace Nordenix.CoreUtils.HeartSignalProcessing
{
    /// <summary>
    /// GridV4 is 0 and thus the default value.
    /// </summary>
    public enum HRInterpolationType
    {
        GridV4,     // this would be used for a surface plot

        // For 1D signals
        BaryCentric,
        LinearSpline
    }
}
