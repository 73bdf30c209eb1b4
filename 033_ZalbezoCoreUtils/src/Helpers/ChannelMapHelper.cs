/*
 * Classifies channel labels by scalp area and hemisphere, and renames a few labels. On first use
 * of the class, the static constructor loads every known label from a tab-separated channel file.
 * The area tests accept a label only if its lowercase form is in that list, and then decide the
 * area from a prefix or suffix. GetScalpAreaChannels filters by one area and
 * MapChannelsToScalpAreas groups by all of them. Because the prefix tests overlap, one channel can
 * belong to several areas.
 */
using Zalbezo.Common.DataTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class ChannelMapHelper
    {
        /// <summary>
        /// Keys match case-insensitively, so "t7" and "T7" both become "T3"; the replacement keeps
        /// the casing written here.
        /// </summary>
        private static readonly Dictionary<string, string> ChannelMapReplacements = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "T7", "T3" },
            { "T8", "T4" },
            { "P7", "T5" },
            { "P8", "T6" },
        };

        /// <summary>
        /// Runs once, before any member is first used. If the file is missing or unreadable, the
        /// exception surfaces as a TypeInitializationException, and every later access to this
        /// class fails the same way.
        /// </summary>
        static ChannelMapHelper()
        {
            CEDChannels = GetAllPossibleEEGChannels(out var labels);
            CEDLabels = labels;
        }

        /// <summary>
        /// Channels keep their input order. The area check sits inside the loop, so an undefined
        /// ScalpArea value throws only when the list has at least one channel; an empty list just
        /// returns an empty result.
        /// </summary>
        public static List<string> GetScalpAreaChannels(List<string> eegChannels, ScalpArea area)
        {
            var areaChannels = new List<string>(eegChannels.Count);
            foreach (string protocolChannel in eegChannels)
            {
                bool include = area switch
                {
                    ScalpArea.Frontal   => IsFrontal(protocolChannel),
                    ScalpArea.Temporal  => IsTemporal(protocolChannel),
                    ScalpArea.Parietal  => IsParietal(protocolChannel),
                    ScalpArea.Occipital => IsOccipital(protocolChannel),
                    ScalpArea.Central   => IsCentral(protocolChannel),
                    ScalpArea.Midline   => IsMidline(protocolChannel),
                    _                   => throw new ArgumentOutOfRangeException(nameof(area), area, null)
                };

                if (include)
                {
                    areaChannels.Add(protocolChannel);
                }
            }

            return areaChannels;
        }

        public static Dictionary<ScalpArea, List<string>> MapChannelsToScalpAreas(List<string> eegChannels)
        {
            // Only areas that received at least one channel get a key, so callers need ContainsKey
            // or TryGetValue rather than the indexer.
            var areas = new Dictionary<ScalpArea, List<string>>();
            // Each area test runs independently, so "FC3" lands in both Frontal and Central, and
            // "POz" lands in Parietal, Occipital and Midline, provided the label is in the channel
            // file.
            foreach (string protocolChannel in eegChannels)
            {
                if (IsFrontal(protocolChannel))
                {
                    var area = ScalpArea.Frontal;
                    if (areas.ContainsKey(area))
                    {
                        areas[area].Add(protocolChannel);
                    }
                    else
                    {
                        areas.Add(area, new List<string> {protocolChannel});
                    }
                }

                if (IsTemporal(protocolChannel))
                {
                    var area = ScalpArea.Temporal;
                    if (areas.ContainsKey(area))
                    {
                        areas[area].Add(protocolChannel);
                    }
                    else
                    {
                        areas.Add(area, new List<string> { protocolChannel });
                    }
                }

                if (IsCentral(protocolChannel))
                {
                    var area = ScalpArea.Central;
                    if (areas.ContainsKey(area))
                    {
                        areas[area].Add(protocolChannel);
                    }
                    else
                    {
                        areas.Add(area, new List<string> { protocolChannel });
                    }
                }

                if (IsParietal(protocolChannel))
                {
                    var area = ScalpArea.Parietal;
                    if (areas.ContainsKey(area))
                    {
                        areas[area].Add(protocolChannel);
                    }
                    else
                    {
                        areas.Add(area, new List<string> { protocolChannel });
                    }
                }

                if (IsOccipital(protocolChannel))
                {
                    var area = ScalpArea.Occipital;
                    if (areas.ContainsKey(area))
                    {
                        areas[area].Add(protocolChannel);
                    }
                    else
                    {
                        areas.Add(area, new List<string> { protocolChannel });
                    }
                }

                if (IsMidline(protocolChannel))
                {
                    var area = ScalpArea.Midline;
                    if (areas.ContainsKey(area))
                    {
                        areas[area].Add(protocolChannel);
                    }
                    else
                    {
                        areas.Add(area, new List<string> { protocolChannel });
                    }
                }
            }

            return areas;
        }

        /// <summary>
        /// The hemisphere comes from the trailing number: even goes right and odd goes left, so
        /// "F10" is right and "T7" is left. Blank labels and labels without trailing digits, such
        /// as "Cz", go to neither list. Labels are not checked against the channel file.
        /// </summary>
        public static void SplitChannels(List<string> channels, out List<string> rightChannels, out List<string> leftChannels)
        {
            rightChannels = new List<string>();
            leftChannels = new List<string>();
            foreach (string channel in channels)
            {
                if (string.IsNullOrWhiteSpace(channel))
                {
                    continue;
                }

                // Match numeric suffix (e.g. T8 -> "8", F10 -> "10")
                Match match = Regex.Match(channel, @"\d+$");
                // A digit run too long for an int fails TryParse, and that label is skipped too.
                if (!match.Success || !int.TryParse(match.Value, out int number))
                {
                    continue;
                }

                if (number % 2 == 0)
                    rightChannels.Add(channel);
                else
                    leftChannels.Add(channel);
            }
        }

        public static bool IsFrontal(string label)
        {
            // Lowercasing makes the input comparable with the stored labels, which are lowercase
            // with spaces stripped; spaces in the input itself are kept.
            label = label.ToLowerInvariant();
            if (!CEDLabels.Contains(label))
            {
                return false;
            }

            // Any label starting with F counts, so FC, FT and FFC labels are frontal as well as
            // central or temporal.
            if (label.StartsWith("F", StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            if (label.StartsWith("AF", StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }

        public static bool IsTemporal(string label)
        {
            label = label.ToLowerInvariant();
            if (!CEDLabels.Contains(label))
            {
                return false;
            }

            // Either prefix qualifies a label: "FT7" passes through the first check and "T7"
            // through the second.
            if (label.StartsWith("FT", StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            if (label.StartsWith("T", StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }

        public static bool IsParietal(string label)
        {
            label = label.ToLowerInvariant();
            if (!CEDLabels.Contains(label))
            {
                return false;
            }

            // Every label starting with P qualifies, including the PO and PPO labels that
            // IsOccipital also claims.
            if (label.StartsWith("P", StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }

        public static bool IsOccipital(string label)
        {
            label = label.ToLowerInvariant();
            if (!CEDLabels.Contains(label))
            {
                return false;
            }

            // The O, PO and PPO checks are independent and each returns true on its own, so their
            // order does not change the result.
            if (label.StartsWith("O", StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            if (label.StartsWith("PO", StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            if (label.StartsWith("PPO", StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }

        public static bool IsCentral(string label)
        {
            label = label.ToLowerInvariant();
            if (!CEDLabels.Contains(label))
            {
                return false;
            }

            // The comparison ignores case, so "Fc" matches "fc". CP labels pass the C check and so
            // count as central but not parietal.
            if (label.StartsWith("Fc", StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            if (label.StartsWith("ffc", StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            if (label.StartsWith("C", StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }

        public static bool IsMidline(string label)
        {
            label = label.ToLowerInvariant();
            // Midline means a known label ending in "z"; for example, "cz" passes if the file
            // lists it.
            return CEDLabels.Contains(label) && label.EndsWith("z", StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Both lists are filled once in the static constructor. They are mutable, so a caller that
        /// adds or removes labels changes what every area test accepts.
        /// </summary>
        public static List<CEDChannel> CEDChannels { get; }
        public static List<string> CEDLabels { get; }

        private static List<CEDChannel> GetAllPossibleEEGChannels(out List<string> labels)
        {
            // Relative path, so it resolves against the current working directory. The line count
            // is checked only to be greater than one, and every line is parsed with an integer id
            // in its first tab field, except a first line that is a column header.
            string[] cedFile = File.ReadAllLines("standard_1005.ced");
            if (cedFile.Length <= 1)
            {
                throw new Exception("Corrupt Channel file.");
            }

            int len = cedFile.Length;
            // Both lists get one entry per non-header line and stay index-aligned, so CEDLabels[i]
            // equals CEDChannels[i].Label.
            var channels = new List<CEDChannel>(cedFile.Length);
            labels = new List<string>(cedFile.Length);
            for (var i = 0; i < len; i++)
            {
                string[] channelFields = cedFile[i].Split('\t');
                if (i == 0 && !int.TryParse(channelFields[0], out _))
                {
                    continue;
                }

                var id = int.Parse(channelFields[0]);
                // The label is the second tab field, stored with spaces removed and lowercased
                // with the invariant culture, which is the form the area tests look up.
                string label = channelFields[1].Replace(" ", string.Empty).ToLower(global::System.Globalization.CultureInfo.InvariantCulture);

                channels.Add(new CEDChannel { Id = id, Label = label });
                labels.Add(label);
            }

            return channels;
        }

        /// <summary>
        /// Renames matching entries in place and leaves the others unchanged. A null array is
        /// ignored, but a null element throws because dictionary keys cannot be null.
        /// </summary>
        public static void ReplaceChannelNames(string[] streamChannels)
        {
            if (streamChannels == null)
            {
                return;
            }

            for (var i = 0; i < streamChannels.Length; i++)
            {
                if (ChannelMapReplacements.TryGetValue(streamChannels[i], out string replacement))
                {
                    streamChannels[i] = replacement;
                }
            }
        }

        /// <summary>
        /// Performs the same in-place renaming on a list; entries are reassigned by index, so the
        /// list's length and order never change.
        /// </summary>
        public static void ReplaceChannelNames(List<string> streamChannels)
        {
            if (streamChannels == null)
            {
                return;
            }

            for (var i = 0; i < streamChannels.Count; ++i)
            {
                if (ChannelMapReplacements.TryGetValue(streamChannels[i], out string replacement))
                {
                    streamChannels[i] = replacement;
                }
            }
        }
    }
}
