namespace MelroTor.WPF
{
    /// <summary>
    /// Code switching on this enum needs a branch for each mode.
    /// </summary>
    public enum NordenixMode
    {
        ModeLegacy,
        ModeAcquisition,
        Mode8
    }
}
