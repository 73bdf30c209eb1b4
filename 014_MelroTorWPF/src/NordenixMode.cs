namespace MelroTor.WPF
{
    /// <summary>
    /// Two modes only; code switching on this enum needs a branch for each.
    /// </summary>
    public enum NordenixMode
    {
        ModeLegacy,
        ModeAcquisition
    }
}
