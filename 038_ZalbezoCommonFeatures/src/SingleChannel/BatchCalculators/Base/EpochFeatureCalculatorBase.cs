/*
 * Defines the per-epoch calculator contract and the per-channel-type title lists that describe its
 * output. A calculator turns one epoch's samples into a float array through
 * CalculateEpochFeatures, and GetFeatureTitles names those values, so the two must agree in count
 * and order. FeatureTitlesList groups title lists by channel type and can compare itself with
 * another list to check that two feature layouts match.
 */
using System.Collections.Generic;
using System.Linq;
using Zalbezo.CoreUtils.Recording;

namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.Base
{
    /// <summary>
    /// This class is an abstract base class that is used to calculate features accross a specific channel (specified in the Channel Definition property)
    /// </summary>
    public class EpochFeatureCalculatorBase
    {
        protected ImportedChannelDefinition ChannelDefinition;

        public EpochFeatureCalculatorBase(ImportedChannelDefinition channelDefinition)
        {
            ChannelDefinition = channelDefinition;
        }

        /// <summary>
        /// The default returns only the first sample as a single value; an empty array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public virtual float[] CalculateEpochFeatures(double[] epochData)
        {
            return new[] { (float)epochData[0] };
        }

        public virtual List<string> GetFeatureTitles()
        {
            return new List<string>(1) { "Feature-1"};
        }
    }

    [System.Serializable]
    public class FeatureTitleElement
    {
        public Zalbezo.Common.DataTypes.Enums.ChannelType ChannelType { get; set; }

        public List<string> Titles { get; set; }
    }

    [System.Serializable]
    public class FeatureTitlesList : List<FeatureTitleElement>
    {
        /// <summary>
        /// Positional lookup; an index outside the list throws ArgumentOutOfRangeException.
        /// </summary>
        public List<string> GetTitle(int index)
        {
            return this[index].Titles;
        }

        public List<string> GetTitle(Zalbezo.Common.DataTypes.Enums.ChannelType channelType)
        {
            // Returns the first matching entry's titles, or null when no entry has that channel
            // type.
            return this.Where(list => list.ChannelType == channelType).Select(list => list.Titles).FirstOrDefault();
        }

        public static FeatureTitlesList CreateSample()
        {
            return new FeatureTitlesList
            {    
                new FeatureTitleElement { ChannelType = DataTypes.Enums.ChannelType.EEG, Titles = new List<string>(){ "EEGTitle1", "EEGTitle2", "EEGTitle3" }},
                new FeatureTitleElement { ChannelType = DataTypes.Enums.ChannelType.EMG, Titles = new List<string>(){"EMGTitle1", "EMGTitle2", "EMGTitle3"}}           
            };
        }

        /// <summary>
        /// Requires the same channel types in the same order, the same title counts and ordinally
        /// equal titles at every position; msg names the first difference found and stays empty on
        /// success.
        /// </summary>
        public bool IsSame(FeatureTitlesList titles2, out string msg)
        {
            msg = "";
            if (titles2 == null)
            {
                msg = "Feature Title List is empty";
                return false;
            }
            if (titles2.Count != this.Count)
            {
                msg = "Feature Titles do not have the same number of channel types: " + Count + " versus " + titles2.Count;
                return false;
            }

            for (var i = 0; i < Count; i++)
            {
                if (titles2[i].ChannelType != this[i].ChannelType)
                {
                    msg = "Channel types different or not in the same order";
                    return false;
                }
                if (titles2[i].Titles.Count != this[i].Titles.Count)
                {
                    msg = this[i].ChannelType + " Feature Titles do not have the same number of elements: " + this[i].Titles.Count + " versus " + titles2[i].Titles.Count;
                    return false;
                }

                // Pairs titles by index j; the counts were already checked equal, so
                // titles2[i].Titles[j] stays in range.
                if (this[i].Titles.Where((t, j) => !titles2[i].Titles[j].Equals(t)).Any())
                {
                    msg = this[i].ChannelType + " Feature Titles do not match.";
                    return false;
                }

            }
            return true;
        }
    }
}
