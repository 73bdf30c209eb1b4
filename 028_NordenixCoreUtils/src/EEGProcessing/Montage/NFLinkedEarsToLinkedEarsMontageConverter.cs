/*
 * Keeps the base conversion, count and layout unchanged and only appends "-LE" to each base EEG
 * label, so each output equals its mapped input channel.
 */
using System.Collections.Generic;

using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.EEGProcessing.Montage
{
    public class NFLinkedEarsToLinkedEarsMontageConverter : NFLinkedEarsMontageConverterBase
    {
        public NFLinkedEarsToLinkedEarsMontageConverter(NFChannelMapInfo channelMapInfo) : base(channelMapInfo)
        {
        }

        protected override Dictionary<int, string> GetEEGLabels(MontageOutputSetting outputSetting)
        {
            var d = base.GetEEGLabels(outputSetting);

            return AddSuffix2ChannelNames(d, "LE");
        }
    }
}
