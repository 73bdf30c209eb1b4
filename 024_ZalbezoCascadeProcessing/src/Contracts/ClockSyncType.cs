namespace Zalbezo.CascadeProcessing.Contracts
{
    /// <summary>
    /// NordenixApiHelper sets one SyncSource and makes every other device a SyncReceiver.
    /// </summary>
    public enum ClockSyncType
    {
        /// <summary>
        /// Setting ADC clock for stand alone headsets 
        /// </summary>
        StandAlone = 0,

        /// <summary>
        /// Setting ADC clock for synchronized device to receive the external clock via clocksync port
        /// </summary>
        SyncReceiver = 1,

        /// <summary>
        /// Setting ADC clock for synchronized device to output the onboard clock to clocksync port
        /// </summary>
        SyncSource = 2,
    }
}
