/*
 * Settings for the Ralvidor impedance source; it takes the order map from the shared base and
 * labels rows with the shared ViewA names.
 */
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes.Enums;

namespace Nordenix.Common.CascadeProcessing.Settings
{
    /// <summary>
    /// A Ralvidor impedance source. Its 4 ms read interval is the fastest of the impedance blocks.
    /// </summary>
    public class RalvidorImpedanceBlockSettings : Q21RalvidorImpedanceBlockSettingsBase
    {
        public override string Description
        {
            get { return "Source Block for Ralvidor Impedance Measurement Mode"; }
        }

        public override int ReadIntervalms
        {
            get { return 4; }
        }

        /// <summary>
        /// Unlike the Q21 and base versions, DeviceIndex is never consulted, so every device index
        /// gives the same 21 labels.
        /// </summary>
        public override ProcessingBlockLabels OutputLabels
        {
            get
            {
                return new ProcessingBlockLabels()
                {
                    RowTitle = "Channels",
                    RowLabels = ViewAChannels,
                    DataFormat = BlockOutputDataFormat.EachRowIsAChannel
                };
            }
        }
    }
}
