/*
 * Decides which displays are offered for a montage type in a given channel view, and holds the
 * montage choice itself. Each check first rules out views by ChannelViewType, then tests
 * membership in a fixed list of montage types. MontageSetting carries the montage type, view, HR
 * flag and excluded channels that montage converters are built from.
 */
using System.Collections.Generic;
using System.Linq;
using Nordenix.Common.CascadeProcessing;

namespace Nordenix.Common.CascadeProcessing.Settings
{
    public static class MontageHelper
    {
        /// <summary>
        /// The brain-map montages plus LaplacianMontage.
        /// </summary>
        static readonly  List<MontageType> HeadMapAvailableTypes = new List<MontageType>()
        {
            MontageType.LinkedEars,
            MontageType.AverageReference,
            MontageType.AverageReference1,
            MontageType.AverageReference2,
            MontageType.LaplacianMontage
        };
        static readonly List<MontageType> BrainAvailableTypes = new List<MontageType>()
        {
            MontageType.LinkedEars,
            MontageType.AverageReference,
            MontageType.AverageReference1,
            MontageType.AverageReference2,
        };
        public static readonly List<MontageType> ZScoreAvailableMontages= new List<MontageType>()
        {
            MontageType.LinkedEars,
            MontageType.AverageReference,
            MontageType.LaplacianMontage
        };
        public static readonly List<MontageType> ViewRawAvailableMontages = new List<MontageType>()
        {
            MontageType.LinkedEars
        };


        /// <summary>
        /// (ViewA, LaplacianMontage) gives true, but (ViewRaw, LinkedEars) gives false because the
        /// raw view is rejected before the list is checked.
        /// </summary>
        public static bool IsAvailableHeadMap(ChannelViewType channelViewType , MontageType type)
        {
            if (channelViewType == ChannelViewType.ViewRaw)
                return false;
            return (HeadMapAvailableTypes.Any(x => x == type));
        }

        public static bool IsZScoresAvailableForThisMontage(ChannelViewType channelViewType, MontageType type)
        {
            if (channelViewType == ChannelViewType.ViewRaw)
                return false;
            return (ZScoreAvailableMontages.Any(x => x == type));
        }

        /// <summary>
        /// Stricter than the head-map check: only ViewA passes, and LaplacianMontage is absent, so
        /// (ViewA, LaplacianMontage) gives false.
        /// </summary>
        public static bool IsAvailableBrainMap(ChannelViewType channelViewType, MontageType type) 
        {
            if (channelViewType != ChannelViewType.ViewA)
                return false;
            return (BrainAvailableTypes.Any(x => x == type)); 
        }

        /// <summary>
        /// Extension method; with the list as shown only LinkedEars returns true.
        /// </summary>
        public static bool IsViewRawAvailable(this MontageType type)
        {
            return (ViewRawAvailableMontages.Any(x => x == type));
        }
    }
    #region Settings

    public class MontageSetting
    {
        public MontageType MontageType { get; set; }        
        public bool IncludeHR { get; set; }
        public ChannelViewType OutputView { get; set; }
        /// <summary>
        /// Passed to the converter factory together with the montage type.
        /// </summary>
        public List<int> AverageReferenceExcludedChannels { get; set; }
    }

    #endregion 
}
