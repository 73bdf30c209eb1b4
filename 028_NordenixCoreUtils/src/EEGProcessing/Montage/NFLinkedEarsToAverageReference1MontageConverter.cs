using System.Collections.Generic;

using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.EEGProcessing.Montage
{
    /// <summary>
    /// Average reference computed over the source indices listed here, which the base class
    /// receives.
    /// </summary>
    public class NFLinkedEarsToAverageReference1MontageConverter : NFLinkedEarsToAverageReferenceMontageConverter
    {
        public NFLinkedEarsToAverageReference1MontageConverter(NFChannelMapInfo channelMapInfo) :
            base(channelMapInfo, new List<int> { 0, 1, 32, 16, 17, 36 }) { }
    }
}
