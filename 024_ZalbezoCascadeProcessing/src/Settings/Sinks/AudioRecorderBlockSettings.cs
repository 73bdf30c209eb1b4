using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sinks;

namespace Zalbezo.CascadeProcessing.Settings.Sinks
{
    /// <summary>
    /// This block will return raw audio meaning it will open the microphone at the start of the session and record.
    /// This block cannot be used with a Sample Based Source Block.
    /// </summary>
    public class AudioRecorderBlockSettings : ProcessingBlockSettingsBase
    {
        /// <exclude />
        public override string Description => "When this block is put to the diagram, it will try to record audio from the currently selected system microphone.\n" +
            "Connect this block to the source block.";

        /// <exclude />
        public override bool HasIndicator => false;

        /// <exclude />
        public override int MaxPortCount => 1;

        /// <exclude />
        public override bool HasOutput => false;

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
            => new AudioRecorderBlockEngine(this);

        /// <exclude />
        public override bool Validate(out string msg)
        {
            // There are no settings to check; the block only needs its single input port to be
            // connected.
            msg = "";
            return true;
        }

        /// <exclude />
        public override void SetDefaults()
        {
        }
    }
}
