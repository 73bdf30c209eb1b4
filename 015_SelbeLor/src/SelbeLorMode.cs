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

    /// <summary>
    /// The mode this build runs in, as 014's NordenixRuntimeConfiguration: the legacy flow.
    /// </summary>
    public static class RuntimeConfiguration
    {
        public static SelbeLorMode Mode => SelbeLorMode.Legacy;
    }
}
