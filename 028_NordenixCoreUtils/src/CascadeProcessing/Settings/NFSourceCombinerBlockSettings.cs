/*
 * Settings for a combiner that outputs all channels of its inputs under a fixed channel-label list
 * and builds NFSourceCombinerBlock without a statistics engine.
 */
namespace Nordenix.CoreUtils.CascadeProcessing.Settings
{
    #region using
    using System.Collections.Generic;
    using Zalbezo.CascadeProcessing;
    using Zalbezo.CascadeProcessing.Contracts;
    using Zalbezo.CascadeProcessing.Engines.SignalManipulation;
    using Zalbezo.CascadeProcessing.Settings.SignalManipulation;
    using Nordenix.CoreUtils.CascadeProcessing.Engines;
    #endregion using

    public class NFSourceCombinerBlockSettings : CombinerBlockSettings
    #region class NFSourceCombinerBlockSettings
    {
        public override string Description => "Specialized Combiner for combining two or more Q21 engines";


        private string[] _getNFOutputLabels()
        {
            return GetChannelLabels().ToArray();
        }


        /// <summary>
        /// The labels are fixed and do not follow the connected inputs. Each read builds a new
        /// labels object and a new array.
        /// </summary>
        public override ProcessingBlockLabels OutputLabels => new ProcessingBlockLabels { 
            RowTitle = "Channels", RowLabels = _getNFOutputLabels(), DataFormat = Zalbezo.Common.DataTypes.Enums.BlockOutputDataFormat.EachRowIsAChannel
        };

        public NFSourceCombinerBlockSettings()
        {
            // Set in the constructor so every instance starts with OutputAllChannels.
            base.Scheme = CombineScheme.OutputAllChannels;
        }

        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            // The statistics engine is passed as null.
            return new NFSourceCombinerBlock(this, null);
        }

        public static List<string> GetChannelLabels()
        {
            // Holds 39 entries in a fixed order, which are 38 channel names followed by HR as the
            // last row. Their order is the row order reported downstream.
            return new List<string> {
                    "Fp1", "Fp2", "F3", "F4", "C3","C4","P3","P4","O1","O2",
                    "F7","F8","T3","T4","T5","T6","Fz","Cz","Pz","AF3",
                    "AF4","FC5","FC6","CP5","CP6","CP1","CP2","Oz","CzB","FT9",

                    "FT10", "TP9", "TP10", "PO3", "PO4", "FPZ", "FC1", "FC2", "HR"
                };
        }
    }
    #endregion class NFSourceCombinerBlockSettings
}
