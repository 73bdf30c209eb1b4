/*
 * Holds montage settings: the montage type, the channels left out of the average reference, and
 * the output view settings. It gives value-based copying and comparison. The default is a
 * source-based montage with view B and heart rate included, and it has no exclusion list.
 */
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nordenix.CoreUtils.DataProcessing
{
    public class MontageOptions: IEquatable<MontageOptions>
    {

        public MontageType MontageType { get; set; }
        public List<int> AverageReferenceExcludedChannels { get; set; }

        public MontageOutputSetting OutputSetting { get; set; }

        /// <summary>
        /// A null OutputSetting gives, for example, "SourceBased, " with nothing after the comma.
        /// </summary>
        public override string ToString()
        {
            return MontageType.ToString() + ", " + OutputSetting?.ToString();
        }
        public static MontageOptions GetDefaultOptions()
        {
            return new MontageOptions
            {
                MontageType = MontageType.SourceBased,
                OutputSetting = new MontageOutputSetting
                {
                    OutputView = ChannelViewType.ViewB,
                    IncludeHR = true
                }
            };
        }

        /// <summary>
        /// The copy always gets its own list, which is empty when this instance has none, and a
        /// deep copy of OutputSetting when there is one, so editing the copy leaves this instance
        /// unchanged.
        /// </summary>
        public MontageOptions DeepCopy()
        {
            MontageOptions copy = new MontageOptions
            {
                MontageType = MontageType,
                AverageReferenceExcludedChannels = new List<int>(),
                OutputSetting = OutputSetting?.DeepCopy()
            };
            if (AverageReferenceExcludedChannels != null)
            {
                copy.AverageReferenceExcludedChannels.AddRange(AverageReferenceExcludedChannels);
            }
            return copy;
        }

        // Equatable
        public bool Equals(MontageOptions other)
        {
            if (other == null)
            {
                return false;
            }
            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            bool intListEqual;
            // Exactly one side null counts as unequal and both null counts as equal. Otherwise
            // order matters, so [3, 7] and [7, 3] differ.
            if ((AverageReferenceExcludedChannels == null && other.AverageReferenceExcludedChannels != null) || (AverageReferenceExcludedChannels != null && other.AverageReferenceExcludedChannels == null))
            {
                intListEqual = false;
            }
            else if (AverageReferenceExcludedChannels != null && other.AverageReferenceExcludedChannels != null)
            {
                intListEqual = AverageReferenceExcludedChannels.SequenceEqual(other.AverageReferenceExcludedChannels);
            }
            else
            {
                intListEqual = true;
            }
            // OutputSetting must be non-null on this instance for this call to return.
            return MontageType.Equals(other.MontageType) && OutputSetting.Equals(other.OutputSetting) && intListEqual;
        }

        // Built from the values that Equals compares, so equal options hash alike.
        public override int GetHashCode() => HashCode.Combine(MontageType, OutputSetting?.OutputView, OutputSetting?.IncludeHR, AverageReferenceExcludedChannels?.Count);
    }
}
