using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sinks;

namespace Zalbezo.CascadeProcessing.Settings.Sinks
{
    /// <summary>
    /// Publishes the input stream over LSL.
    /// </summary>
    public class NetworkPublisherBlockSettings : ProcessingBlockSettingsBase
    {
        /// <exclude />
        public override string Description => "Publishes the input over the network.";

        /// <exclude />
        public override bool HasIndicator => false;

        /// <exclude />
        public override int MaxPortCount => 1;

        /// <exclude />
        public override bool HasOutput => false;

        /// <summary>
        /// Name of the stream that will be published over the network.
        /// </summary>
        public string StreamName { get; set; }
        /// <summary>
        /// Data format of the published stream.
        /// </summary>
        public NetworkPublishDataFormat DataFormat { get; set; }

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
            => new NetworkPublisherBlock(this, services.CreateNetworkPublisher());

        /// <exclude />
        public override bool Validate(out string msg)
        {
            // Checks for both null and empty, so a cleared name is caught before the publisher is
            // created.
            if (StreamName.IsNullOrEmpty())
            {
                msg = "Stream name cannot be empty.";
                return false;
            }
            msg = "";
            return true;
        }

        /// <exclude />
        public override void SetDefaults()
        {
            // The default name gives Validate a non-empty value; samples are published as 64-bit
            // doubles.
            StreamName = "MelroTor";
            DataFormat = NetworkPublishDataFormat.Double64;
        }
        
    }
}
