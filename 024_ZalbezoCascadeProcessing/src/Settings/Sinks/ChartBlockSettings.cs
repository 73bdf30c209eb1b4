/*
 * Holds the display options of a chart sink with one input port, no output and an indicator, and
 * creates the chart engine from itself. Validate accepts every setting, so any combination of
 * these values is allowed.
 */
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sinks;

namespace Zalbezo.CascadeProcessing.Settings.Sinks
{
    /// <summary>
    /// Displays a series of scalar value on a chart with an X-Scale.
    /// </summary>
    public class ChartBlockSettings : ProcessingBlockSettingsBase
    {
        /// <exclude />
        public override string Description => "Displays a series of scalar value on a chart.\n" +
            "Can be used to display the output of the FFT block.";

        /// <exclude />
        public override bool HasIndicator => true;

        /// <exclude />
        public override int MaxPortCount => 1;

        /// <exclude />
        public override bool HasOutput => false;

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services) => new ChartBlockEngine(this);

        /// <exclude />
        public override void SetDefaults()
        {
            // The defaults are a bar chart facing up with both axis limits set to automatic.
            // Minimum 0 and Maximum 1 are stored alongside the auto flags, and the zoom factor is
            // 1 at position 0.
            ChartType = ChartBlockType.Bar;
            ChartOrientation = ChartBlockOrientation.Up;
            IsMinimumAuto = true;
            Minimum = 0;
            IsMaximumAuto = true;
            Maximum = 1;
            ZoomFactor = 1;
            ZoomPosition = 0;
        }

        /// <exclude />
        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }

        public ChartBlockType ChartType { get; set; }
        public ChartBlockOrientation ChartOrientation { get; set; }
        public bool IsMinimumAuto { get; set; }
        public double Minimum { get; set; }
        public bool IsMaximumAuto { get; set; }
        public double Maximum { get; set; }
        public double ZoomPosition { get; set; }
        public double ZoomFactor { get; set; }
    }
}
