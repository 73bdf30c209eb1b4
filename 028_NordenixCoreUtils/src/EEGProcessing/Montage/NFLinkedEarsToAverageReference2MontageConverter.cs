using System.Collections.Generic;

using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.EEGProcessing.Montage
{
    public class NFLinkedEarsToAverageReference2MontageConverter : NFLinkedEarsToAverageReferenceMontageConverter 
    {
        /// <summary>
        /// Same average reference, but over a different set of nine source indices.
        /// </summary>
        public NFLinkedEarsToAverageReference2MontageConverter(NFChannelMapInfo channelMapInfo) : 
            base(channelMapInfo, new List<int> {  0, 1, 32, 22, 23, 28, 29, 30, 31 } ) { }
    }
}
