/*
 * Settings for a marker-sending block with no input ports and no output that shows an indicator.
 * The engine is built from this instance, and Validate only requires a non-empty stream name.
 */
using Zalbezo.CascadeProcessing.Engines.SignalManipulation;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Settings.SignalManipulation
{
    public class SimpleMarkerBlockSettings : ProcessingBlockSettingsBase
    {
        public override string Description
        {
            get { return "A simple block to send LSL markers."; }
        }
        public override bool HasIndicator
        {
            get { return true; }
        }
        public override int MaxPortCount
        {
            get { return 0; }
        }
        public override bool HasOutput
        {
            get { return false; }
        }
        public string MarkerStreamName { get; set; }

        public override ProcessingBlockBase FromSettings(Contracts.ICascadeProcessingServices services)
        {
            return new SimpleMarkerEngine(this);
        }

        public override bool Validate(out string msg)
        {
            // An empty name fails, and SetDefaults supplies 'MarkerStream', so a fresh block
            // validates.
            if (CollectionHelper.IsNullOrEmpty(MarkerStreamName))
            {
                msg = "Marker stream name can not be empty.";
                return false;
            }
            msg = "";
            return true;
        }

        public override void SetDefaults()
        {
            MarkerStreamName = "MarkerStream";
        }
    }
}
