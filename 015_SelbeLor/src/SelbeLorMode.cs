namespace SelbeLor
{
    /// <summary>
    /// Selects between the legacy flow and the oddball-only task.
    /// </summary>
    public enum SelbeLorMode
    {
        Legacy,
        OddBallOnly
    }

}
