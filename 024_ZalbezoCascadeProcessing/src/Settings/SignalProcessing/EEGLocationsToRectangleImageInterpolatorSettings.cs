using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.SignalProcessing;

namespace Zalbezo.CascadeProcessing.Settings.SignalProcessing
{
    /// <summary>
    /// Creates a grid of points for each electrode location and interpolates these points with the electrode data.
    /// Using the grid is a cheap way to estimate the scalp surface between the electrodes.
    /// The grid is applicable for visualization in 2D.
    /// This block takes the EEG electrode locations and converts them into a grid of image data.
    /// The output is the interpolated rectangular image that helps to display the EEG data in rectangles.
    /// </summary>
    public class EEGLocationsToRectangleImageInterpolatorSettings : ProcessingBlockSettingsBase
    {
        /// <exclude />
        public override string Description => "Generates an interpolated rectangle image from the electrode location values.";

        /// <exclude />
        public override bool HasIndicator => false;

        /// <exclude />
        public override int MaxPortCount => 1;

        /// <exclude />
        public override bool HasOutput => true;

        /// <summary>
        /// How many grid of points each dimension of electrode area should occupy.
        /// </summary>
        public int GridSize { get; set; }

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
            => new EEGLocationsToRectangleImageInterpolatorEngine(this, services.CreateGridHelper());

        /// <exclude />
        public override bool Validate(out string msg)
        {
            if (GridSize <= 0)
            {
                msg = "Grid Size must be greater than zero.";
                return false;
            }

            msg = "";
            return true;
        }

        /// <exclude />
        public override void SetDefaults()
        {
            GridSize = 50;
        }
    }
}
