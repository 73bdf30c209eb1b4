/*
 * Holds the settings for a single-port block that classifies incoming data with a model loaded
 * from ModelPath, and creates the classifier engine with a classifier obtained from the services.
 * Its output labels describe one score row in the row-per-channel format. The averaged classifier
 * settings inherit from this class and run these checks and defaults first.
 */
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.SignalProcessing;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CascadeProcessing.Settings.SignalProcessing
{
    /// <summary>
    /// Classifies the input data according to the model.
    /// </summary>
    public class BinaryClassifierBlockSettings : ProcessingBlockSettingsBase
    {
        /// <exclude />
        public override string Description => "Groups the incoming data into chunks and runs a binary classification.\n" +
            "The input model must be compatible with the data rate, channel count of the input block and the band definitions of this block.";

        /// <exclude />
        public override bool HasIndicator => false;

        /// <exclude />
        public override int MaxPortCount => 1;

        /// <exclude />
        public override bool HasOutput => true;

        /// <exclude />
        public override ProcessingBlockLabels OutputLabels => new ProcessingBlockLabels
        {
            DataFormat = BlockOutputDataFormat.EachRowIsAChannel,
            RowTitle = "Score",
            RowLabels = new []{"Score"}
        };
        /// <summary>
        /// The path to the model. Extension is *.zip
        /// </summary>
        [System.ComponentModel.Description("The path to the model. Extension is *.zip")]
        public string ModelPath { get; set; }

        /// <summary>
        /// Epoch Length in seconds
        /// </summary>
        [System.ComponentModel.Description("Epoch Length in seconds")]
        public int EpochLength { get; set; }

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
            => new BinaryClassifierEngine (this, services.CreateBinaryClassifier());

        /// <exclude />
        public override bool Validate(out string msg)
        {
            // Epoch length is checked before the model path, so a block with both problems reports
            // only the epoch message.
            if (EpochLength <= 0)
            {
                msg = "Epoch length can not be less than or equal to zero.";
                return false;
            }

            if (ModelPath.IsNullOrEmpty())
            {
                // In this method only this message is prefixed with the block Tag, which tells the
                // user which block has no model.
                msg = Tag + ": Please select model path";
                return false;
            }

            msg = "";
            return true;
        }

        /// <exclude />
        public override void SetDefaults()
        {
            // These defaults do not pass Validate until a model path is chosen, because ModelPath
            // is left empty.
            EpochLength = 1;
            ModelPath = "";
        }
    }
}
