namespace Ralvidor.Essentials
{
    /// <summary>
    /// State of electrodes
    /// </summary>
    public enum ElectrodeState
    {
        /// <summary>
        /// Disabled is 0, so a newly created or default ElectrodeState is Disabled.
        /// </summary>
        Enabled = 1,
        Disabled = 0,
        Undetermined = -1
    }
}
