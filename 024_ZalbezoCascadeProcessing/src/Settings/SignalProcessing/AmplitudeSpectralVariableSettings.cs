/*
 * Describes a block that turns spectrum input into one amplitude variable per band and channel,
 * chosen by VariableType, and builds the matching engine from these settings. OutputLabels takes
 * its labels from the first input port and the inherited band list, and SetDefaults adds the
 * variable choice after the base defaults have filled in the band list.
 */
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.SignalProcessing;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;
using System.Linq;

namespace Zalbezo.CascadeProcessing.Settings.SignalProcessing
{
    public class AmplitudeSpectralVariableSettings : SpectralVariableSettingsBase
    {
        /// <exclude />
        public override string Description => "Computes an amplitude spectral variable type (Band Total Power, Band Relative Power, or Peak Frequency) from input spectrum data.\n" +
            "Connect this  block to the output of an FFT block.";

        public PowerSpectralVariableType VariableType { get; set; }

        /// <summary>
        /// When false, the input rows are read as the spectrum layout, which lists the amplitude
        /// rows first and then the same number of phase rows. Only the first half of the rows are
        /// channel names.
        /// </summary>
        public bool UseTimeDomainData { get; set; }
        
        /// <exclude />
        public override ProcessingBlockLabels OutputLabels
        {
            get
            {
                if (!InputLabels.Any())
                    return null;

                var bandCount = BandDefinitions.Count;
                // Example: four channels feed the FFT block, which labels eight rows. With
                // UseTimeDomainData false this gives four channel labels; with true it keeps all
                // eight.
                var chLabelCount = UseTimeDomainData ? InputLabels[0].RowLabels.Length : InputLabels[0].RowLabels.Length / 2;

                var rowLabels = new string[bandCount];
                var colLabels = new string[chLabelCount];

                for (var i = 0; i < bandCount; i++)
                    rowLabels[i] = BandDefinitions[i].Label;

                for (var i = 0; i < chLabelCount; i++)
                    colLabels[i] = InputLabels[0].RowLabels[i];

                return new ProcessingBlockLabels
                {
                    Title = VariableType.GetDescription(),
                    RowTitle = "Channel",
                    RowLabels = rowLabels,
                    ColumnTitle = "Band",
                    ColumnLabels = colLabels,
                    DataFormat = BlockOutputDataFormat.EachElementIsAChannel,
                    Unit = MeasurementUnit.MicroVolt
                };
            }
        }

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
            => new AmplitudeSpectralVariableEngine(this);

        /// <exclude />
        public override void SetDefaults()
        {
            base.SetDefaults();
            VariableType = PowerSpectralVariableType.AbsoluteBandPower;
            UseTimeDomainData = false;
        }
    }
}
