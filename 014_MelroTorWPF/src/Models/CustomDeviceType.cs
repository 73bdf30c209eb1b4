namespace MelroTor.WPF.Models
{
    /// <summary>
    /// Adds custom device types
    /// </summary>
    public enum CustomDeviceType
    {
        /// <summary>
        /// Explicit values from 161 upward; keep the numbers fixed when adding device types.
        /// </summary>
        EEG20RevA = 161,
        EEG20RevB = 162,
        EEG21 = 163,
        EEG21RevA = 164,
        EEG21RevK = 165,

    }
}
