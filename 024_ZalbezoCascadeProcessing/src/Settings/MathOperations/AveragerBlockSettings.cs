/*
 * Settings for a block with up to ten input ports whose output is described as a single scalar.
 * OutputLabels presents that scalar as one 'Average' row and one 'Average' column, both titled
 * with the block's Tag, and takes the unit from the first input.
 */
using System.Linq;
using Zalbezo.CascadeProcessing.Engines.MathOperations;

namespace Zalbezo.CascadeProcessing.Settings.MathOperations
{
    public class AveragerBlockSettings : ProcessingBlockSettingsBase
    {
        public override string Description
        {
            get { return "Averages the inputs connected to it. Generates a scalar value at every cycle.\n" +
                    "If you connect multiple inputs to this block, it average all of them."; }
        }

        public override bool HasIndicator
        {
            get { return false; }
        }
        public override int MaxPortCount
        {
            get { return 10; }
        }
        public override bool HasOutput
        {
            get { return true; }
        }
        public override ProcessingBlockLabels OutputLabels
        {
            get
            {
                // Returns null until at least one input has labels, so downstream blocks see no
                // output shape yet.
                if(!InputLabels.Any())
                    return null;

                ProcessingBlockLabels procPackageInfo = new ProcessingBlockLabels();
                procPackageInfo.RowTitle = Tag;
                procPackageInfo.RowLabels = new[] { "Average" };
                procPackageInfo.ColumnTitle = Tag;
                procPackageInfo.ColumnLabels = new[] { "Average" };
                // Only the first port's unit is read; the units of the other ports are not
                // consulted.
                procPackageInfo.Unit = InputLabels[0].Unit;

                return procPackageInfo;
            }
        }

        public override ProcessingBlockBase FromSettings(Contracts.ICascadeProcessingServices services)
        {
            return new AveragerEngine(this);
        }

        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }
        public override void SetDefaults()
        {
        }
    }
}
