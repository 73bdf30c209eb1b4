/*
 * Settings for a one-input spectrum display with an indicator and no output, whose only option is
 * AutoScale. OutputLabels keeps the input's row title, passes on the first half of its row labels
 * and names the columns as frequency bins.
 */
using System.Linq;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.Common.CascadeProcessing.Engines;

namespace Nordenix.Common.CascadeProcessing.Settings
{
    public class SpectrumViewBlockSettings : ProcessingBlockSettingsBase
    {
        public override string Description
        {
            get { return "Customized multi channel spectrum view with auto-scale capability."; }
        }

        public override bool HasIndicator
        {
            get { return true; }
        }

        public override int MaxPortCount
        {
            get { return 1; }
        }

        public override bool HasOutput
        {
            get { return false; }
        }

        public bool AutoScale { get; set; }

        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            // The services are not used; the engine gets only these settings.
            var engine = new SpectrumViewBlockEngine(this);
            return engine;
        }

        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }

        public override void SetDefaults()
        {
            AutoScale = false;
        }

        public override ProcessingBlockLabels OutputLabels
        {
            get
            {
                // Before an input is connected there are no labels, so null is returned rather
                // than an empty label set.
                if (!InputLabels.Any())
                    return null;

                // Integer division drops the remainder: 42 input labels give 21 output labels, and
                // 21 give 10, those at indices 0 to 9.
                var realInputLabelCount = InputLabels[0].RowLabels.Length / 2;
                var outputLabels = new string[realInputLabelCount];
                for (var i = 0; i < realInputLabelCount; i++)
                    outputLabels[i] = InputLabels[0].RowLabels[i];

                return new ProcessingBlockLabels()
                {
                    DataFormat = BlockOutputDataFormat.EachRowIsAChannel,
                    RowTitle = InputLabels[0].RowTitle,
                    RowLabels = outputLabels,
                    ColumnTitle = "Frequency Bins"
                };
            }
        }
    }
}
