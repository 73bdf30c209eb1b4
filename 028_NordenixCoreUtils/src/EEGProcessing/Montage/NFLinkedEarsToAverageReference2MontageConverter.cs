using System.Collections.Generic;

using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.EEGProcessing.Montage
{
    public class NFLinkedEarsToAverageReference2MontageConverter : NFLinkedEarsToAverageReferenceMontageConverter 
    {
        /// <summary>
        /// Same average reference, but leaving Fp1, Fp2, T3 and T4 (and Fpz, FT9, FT10, TP9 and TP10
        /// of CapB) out, counted the same way.
        /// </summary>
        public NFLinkedEarsToAverageReference2MontageConverter(NFChannelMapInfo channelMapInfo) : 
            base(channelMapInfo, channelMapInfo?.Map37 == null ? new List<int> { 0, 1, 12, 13 } : new List<int> {  0, 1, 32, 22, 23, 28, 29, 30, 31 } ) { }
    }
}
