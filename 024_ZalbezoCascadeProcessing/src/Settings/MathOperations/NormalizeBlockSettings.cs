/*
 * Settings for a one-input block that maps data onto [0,1], holding the Min and Max bounds that
 * the NormalizeEngine reads from this instance. Validate requires Min to be strictly below Max,
 * and SetDefaults starts at Min 0 and Max 1.
 */
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.MathOperations;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CascadeProcessing.Settings.MathOperations
{
    public class NormalizeBlockSettings : ProcessingBlockSettingsBase
    {
        public override string Description
        {
            get { return "Normalizes the input data to [0,1] range. Min is mapped to 0, and Max is mapped to 1."; }
        }

        public override bool HasIndicator
        {
            get { return false; }
        }
        public override int MaxPortCount
        {
            get { return 1; }
        }
        public override bool HasOutput
        {
            get { return true; }
        }

        public double Min { get; set; }
        public double Max { get; set; }

        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            return new NormalizeEngine(this);
        }

        public override bool Validate(out string message)
        {
            // Equal bounds are rejected as well as reversed ones; for example, Min 5 and Max 5
            // fails the >= test.
            if (Min >= Max)
            {
                message = "Min should be smaller than Max!";
                return false;
            }
            message = "";
            return true;
        }

        public override void SetDefaults()
        {
            Min = 0;
            Max = 1;
        }
    }
}
