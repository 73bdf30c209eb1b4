using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sinks;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CascadeProcessing.Settings.Sinks
{
    /// <summary>
    /// A block that stores the output of the input in a buffer.
    /// The content of this buffer can be saved into a file.
    /// </summary>
    public class DataSaveBlockSettings : ProcessingBlockSettingsBase
    {
        /// <exclude />
        public override string Description => "When this block is connected to the output of a block, it will save the data to a buffer during playtime.";

        /// <exclude />
        public override bool HasIndicator => false;

        /// <exclude />
        public override int MaxPortCount => 1;

        /// <exclude />
        public override bool HasOutput => false;

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services) => new DataSaveBlockEngine(this);

        /// <exclude />
        public override bool Validate(out string msg)
        {
            // FileName is not checked here and may still be null when the engine is created.
            msg = "";
            return true;
        }

        /// <exclude />
        public override void SetDefaults()
        {
            // Only the format gets a default; FileName is left as it was.
            FileFormat = FileFormat.CSV;
        }

        /// <summary>
        /// File name to store the contents.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// file format to store the contents.
        /// </summary>
        public FileFormat FileFormat { get; set; }


    }
}
