/*
 * Settings for a marker publisher block with no input ports, no output and no indicator;
 * FromSettings builds the engine from these settings alone and does not use the services.
 */
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Nordenix.Common.CascadeProcessing.Engines;

namespace Nordenix.Common.CascadeProcessing.Settings
{
    public class MarkerPublisherBlockSettings : ProcessingBlockSettingsBase
    {
        public override string Description
        {
            get { return "Publishes the markers over the network."; }
        }

        public override bool HasIndicator
        {
            get { return false; }
        }

        public override int MaxPortCount
        {
            get { return 0; }
        }

        public override bool HasOutput
        {
            get { return false; }
        }

        /// <summary>
        /// Null until SetDefaults or a caller assigns it.
        /// </summary>
        public string StreamName { get; set; }



        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            var engine =  new MarkerPublisherBlock(this);
            
            return engine;
        }

        /// <summary>
        /// Always succeeds, whatever StreamName holds, including null or empty.
        /// </summary>
        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }

        public override void SetDefaults()
        {
            StreamName = "MarkerPublisher";
        }
    }
}
