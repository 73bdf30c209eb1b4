/*
 * Extends the binary classifier settings with averaging over a number of epochs and a switch for
 * artifact tracking, and creates the averaging engine with a classifier from the services.
 * Validation and defaults both run the base version first and then add their own rules, so the
 * base checks on epoch length and model path always apply.
 */
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.SignalProcessing;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CascadeProcessing.Settings.SignalProcessing
{
    /// <summary>
    /// Classifies the input data according to the input model and outputs the result along with the features.
    /// </summary>
    public class AveragedBinaryClassifierSettings : BinaryClassifierBlockSettings
    {
        /// <exclude />
        public override string Description => "Groups the incoming data into chunks and runs a binary classification.\n" +
            "The input model must be compatible with the data rate, channel count of the input block and the band definitions of this block.\n" +
            "Averages the binary classification results and features and generates a label % and feature data at every epoch length * NAverage interval.\n" +
            "Outputs the label% and feature data.";

        /// <exclude />
        public override ProcessingBlockLabels OutputLabels => new ProcessingBlockLabels
        {
            DataFormat = BlockOutputDataFormat.EachElementIsAChannel,
            RowTitle = "Set-1",
            RowLabels = new []{"Set-1"},
            ColumnTitle = "Focus and Features",
            ColumnLabels = new[] { "Channel-1"}
        };

        /// <summary>
        /// Number of Epochs to average the results.
        /// </summary>
        [System.ComponentModel.Description("Number of Epochs to average")]
        public int NEpochs2Average { get; set; }

        /// <summary>
        /// tracks and marks artifacted epochs if checked.
        /// </summary>
        [System.ComponentModel.Description("tracks and marks artifacted epochs if checked.")]
        public bool TrackArtifact { get; set; }

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
            => new AveragedBinaryClassifierEngine(this, services.CreateBinaryClassifier());

        /// <exclude />
        public override bool Validate(out string msg)
        {
            // Base validation fails on a non-positive epoch length or an empty model path, and its
            // message is passed on unchanged.
            if (!base.Validate(out var internalMsg))
            {
                msg = internalMsg;
                return false;
            }

            // Zero or negative counts are rejected; a count of 1 passes.
            if (NEpochs2Average <= 0)
            {
                msg = "Number of Epochs to average must larger than zero.";
                return false;
            }

            msg = "";
            return true;
        }

        /// <exclude />
        public override void SetDefaults()
        {
            // The base call sets EpochLength to 1 and clears ModelPath, so EpochLength has to be
            // overwritten after that call; in the reverse order it would stay at 1. With these
            // defaults, EpochLength * NEpochs2Average is 4 * 15 = 60 seconds.
            base.SetDefaults();
            EpochLength = 4;
            NEpochs2Average = 15;
            TrackArtifact = true;
        }
    }
}
