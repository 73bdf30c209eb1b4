namespace Nordenix.Common.CascadeProcessing.Settings{

    /// <summary>
    /// This shared base uses the same ViewA label order and channel map for Q21 and Ralvidor.
    /// </summary>
    public abstract class Q21RalvidorImpedanceBlockSettingsBase : NordenixImpedanceBlockSettings
    {
        /// <summary>
        /// The array is static and not readonly. It is also handed out directly as RowLabels, so
        /// any change to it affects every block.
        /// </summary>
        protected static string[] ViewAChannels = new[]
        {
            "F8",
            "T3",
            "T4",
            "T5",
            "T6",
            "Cz",
            "Fz",
            "Pz",
            "F3",
            "C4",
            "C3",
            "P4",
            "P3",
            "O1",
            "O2",
            "F7",
            "F4",
            "Fp1",
            "Fp2",
            "GND",
            "REF2"
        };

        public override int[] ChannelMap
        {
            get { return Q21RalvidorChannelOrderMap; }
        }
    }
}
