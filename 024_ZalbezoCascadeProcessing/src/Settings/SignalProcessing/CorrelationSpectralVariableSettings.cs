/*
 * Describes a block that computes a correlation variable, such as SCC, between every pair of
 * channels for one selected band of the inherited band list, and creates the matching engine.
 * OutputLabels builds a square channel-by-channel layout from the first input port. Validate adds
 * a band index check to the base check that the band list is not empty.
 */
using System;
using System.Linq;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.SignalProcessing;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Settings.SignalProcessing
{
    public class CorrelationSpectralVariableSettings : SpectralVariableSettingsBase
    {
        /// <exclude />
        public override string Description => "Computes a correlation spectral variable (Spectral Correlation or Phase Difference) type from input spectrum data.";

        public CorrelationSpectralVariableType VariableType { get; set; }

        /// <summary>
        ///  Selected Band  Index
        /// </summary>
        public int SelectedBandIndex { get; set; }

        /// <exclude />
        public override ProcessingBlockLabels OutputLabels
        {
            get
            {
                if (!InputLabels.Any())
                    return null;

                // The spectrum input lists the amplitude rows first and then an equal number of
                // phase rows, so half the row count gives the channel count. For example, six
                // input rows give a 3 by 3 output with the same three names on both axes.
                var chLabelCount = InputLabels[0].RowLabels.Length / 2;

                string[] rowLabels = new string[chLabelCount], colLabels = new string[chLabelCount];

                for (var i = 0; i < chLabelCount; i++)
                {
                    rowLabels[i] = InputLabels[0].RowLabels[i];
                    colLabels[i] = InputLabels[0].RowLabels[i];
                }

                return new ProcessingBlockLabels
                {
                    Title = VariableType.GetDescription(),
                    RowTitle = "Channel-1",
                    RowLabels = rowLabels,
                    ColumnTitle = "Channel-2",
                    ColumnLabels = colLabels,
                    DataFormat = BlockOutputDataFormat.EachElementIsAChannel,
                    Unit = MeasurementUnit.MicroVolt
                };
            }
        }

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
            => new CorrelationSpectralVariableEngine(this);

        /// <exclude />
        public override void SetDefaults()
        {
            base.SetDefaults();
            VariableType = CorrelationSpectralVariableType.SCC;
        }

        /// <exclude />
        public override bool Validate(out string msg)
        {
            if (!base.Validate(out msg))
                return false;

            // The base check runs first and returns on a null or empty band list, so Count is only
            // read from a non-empty list. With three bands, indices 0 to 2 pass and 3 fails.
            if (SelectedBandIndex < 0 || SelectedBandIndex > BandDefinitions.Count -1)
            {
                msg = "Band selection is required";
                return false;
            }

            msg = "";
            return true;
        }
    }
}
