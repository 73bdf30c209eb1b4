using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sinks;
using Zalbezo.Common.DataTypes.Enums;
using System.Linq;

namespace Zalbezo.CascadeProcessing.Settings.Sinks
{
    /// <summary>
    /// Shows a time domain data in a multi channel time plot.
    /// </summary>
    public class PolyGraphBlockSettings : ProcessingBlockSettingsBase
    {
        /// <exclude />
        public override string Description => "Shows a time domain data in a multi channel time plot.";

        /// <exclude />
        public override bool HasIndicator => true;

        /// <exclude />
        public override int MaxPortCount => 1;

        /// <exclude />
        public override bool HasOutput => false;

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
            => new PolyGraphEngine(this);

        /// <exclude />
        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }

        /// <exclude />
        public override void SetDefaults()
        {
            // Defaults show the axes, 8 seconds of history and a 100% y scale.
            DisplayAdorner = true;
            TimeLength = 8;
            ScaleValue = 100;
        }

        /// <summary>
        /// The y axis scale value in percentages.
        /// </summary>
        public int ScaleValue { get; set; }

        /// <summary>
        /// Flag to show X and Y axes on the control.
        /// </summary>
        public bool DisplayAdorner { get; set; }

        /// <summary>
        /// History of data (in seconds) that will be visible in the display.
        /// </summary>
        public int TimeLength { get; set; }

        /// <exclude />
        public override ProcessingBlockLabels OutputLabels => InputLabels.Any() 
            ? InputLabels[0].DataFormat == BlockOutputDataFormat.EachRowIsAChannel 
                ? base.OutputLabels 
                : ProcessingBlockLabels.ConvertFromPage2RowChannel(InputLabels[0]) : null;

        /// <exclude />
        public override CascadeConnectionError CheckConnectionValidity(ProcessingBlockSettingsBase fromBlock)
        {
            // Connection is only checked here; Validate accepts any settings.
            bool isAnyError = false;
            var message = "";

            // A null label set means the upstream block has no output description yet, for example
            // a spectral block that has no inputs.
            var labels = fromBlock.OutputLabels;
            if (labels == null)
            {
                isAnyError = true;
                message = "This connection is not valid - incoming block is not ready for connection";
            }
            else if (labels.DataFormat == BlockOutputDataFormat.EachElementIsAChannel
                     && labels.ColumnLabels == null)
            {
                isAnyError = true;
                message = "Can not connect a block that outputs pages and has not column labels";
            }

            // AnyError is false and Message is empty when no problem was found.
            return new CascadeConnectionError
            {
                AnyError = isAnyError,
                Message = message
            };
        }
    }
}
