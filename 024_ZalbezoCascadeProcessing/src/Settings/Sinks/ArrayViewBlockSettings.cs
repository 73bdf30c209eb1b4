using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sinks;

namespace Zalbezo.CascadeProcessing.Settings.Sinks
{
    /// <summary>
    /// Represents a multi-channel data set as a 2D plot in where the color of a cell represents the channel value.
    /// The data is interpolated (linear) and can also be up-scaled to display larger datasets.
    /// </summary>
    public class ArrayViewBlockSettings : ProcessingBlockSettingsBase
    {
        /// <exclude />
        public override string Description => "Displays the contents of an array as colored rectangles.";

        /// <exclude />
        public override bool HasIndicator => true;

        /// <exclude />
        public override int MaxPortCount => 1;

        /// <exclude />
        public override bool HasOutput => false;


        /// <summary>
        /// The scale of the output array. If the input data is MChannelCount*N, the output will be MChannelCount*(N*Scale)
        /// </summary>
        public double Scale { get; set; }

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
            => new ArrayViewBlock(this);

        /// <exclude />
        public override bool Validate(out string msg)
        {
            // Scale is not checked here, so zero or negative values reach the engine as they are.
            msg = "";
            return true;
        }

        /// <exclude />
        public override void SetDefaults()
        {
            // A scale of 1 keeps the column count the same as the input.
            Scale = 1;
        }
    }
}
