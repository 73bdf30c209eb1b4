using System.Collections.Generic;

using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.EEGProcessing.Montage
{
    /// <summary>
    /// Average reference that leaves Fp1, Fp2, O1 and O2 (and Fpz and Oz of CapB) out of the
    /// average. The indices count the AB view's channels, or CapA's on a recording without it.
    /// </summary>
    public class NFLinkedEarsToAverageReference1MontageConverter : NFLinkedEarsToAverageReferenceMontageConverter
    {
        public NFLinkedEarsToAverageReference1MontageConverter(NFChannelMapInfo channelMapInfo) :
            base(channelMapInfo, channelMapInfo?.Map37 == null ? new List<int> { 0, 1, 8, 9 } : new List<int> { 0, 1, 32, 16, 17, 36 }) { }
    }
}
