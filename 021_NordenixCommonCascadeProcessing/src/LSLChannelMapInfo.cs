/*
 * Finds, across a set of streams, the channels that make up three predefined name groups, plus a
 * channel whose name contains "HR". The constructor reads each stream's channel names and passes
 * them through ChannelMapHelper. It then asks StringHelper for each group. A group that isn't
 * found leaves its map null, which the Supports properties report. GetMap returns the map for a
 * view, optionally with the HR pair appended. GetNFChannelMapInfo re-expresses the same streams as
 * one flat channel list for NFChannelMapInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;

namespace Nordenix.Common.CascadeProcessing
{
    public class LSLChannelMapInfo
    {
        /// <summary>
        /// A null list returns at once, leaving every map, HRChannelIndex and the stored stream
        /// list null.
        /// </summary>
        public LSLChannelMapInfo(List<LSLStreamInfo> streams)
        {
            if (streams == null)
            {
                return;
            }

            _streams = streams;

            var allNames = new List<string[]>();
            for (int i = 0; i < streams.Count; i++)
            {
                string[] names = streams[i].ChannelNames();
                // The helper is applied to each name array before the group searches.
                // GetNFChannelMapInfo reads ChannelNames() afresh and leaves the replacement to
                // FromChannelNameList, which calls the same helper.
                ChannelMapHelper.ReplaceChannelNames(names);
                allNames.Add(names);
            }

            bool foundMap19A = StringHelper.Contains(allNames, EEG1020Helper.NordenixChannelNames19, out List<Tuple<int, int>> map19A, false);
            bool foundMap18B = StringHelper.Contains(allNames, EEG1020Helper.NordenixChannelNamesGroupB, out List<Tuple<int, int>> map18B, false);
            bool foundMap37 = StringHelper.Contains(allNames, EEG1020Helper.NordenixChannelNames37, out List<Tuple<int, int>> map37, false);

            // This is a case-insensitive substring test, so any name containing "hr" counts. The
            // break leaves only the inner loop. Within a stream the first such channel wins, and a
            // later stream with a match overwrites an earlier one. Example: stream 0 [Fp1, HR] and
            // stream 1 [HRV] give (1, 0).
            Tuple<int, int> hrIndex = null;
            for (int i = 0; i < allNames.Count; i++)
            {
                string[] names = allNames[i];
                // Streams that returned no name array are skipped.
                if (names == null)
                {
                    continue;
                }

                for (int j = 0; j < names.Length; j++)
                {
                    if (names[j].ToLower().Contains("HR".ToLower()))
                    {
                        hrIndex = new Tuple<int, int>(i, j);
                        break;
                    }
                }
            }

            Map19A = foundMap19A ? map19A : null;
            Map18B = foundMap18B ? map18B : null;
            Map37 = foundMap37 ? map37 : null;
            HRChannelIndex = hrIndex;
        }

        /// <summary>
        /// Holds (stream index, channel index) of the HR channel, or null when no name matched.
        /// </summary>
        public Tuple<int, int> HRChannelIndex { get; private set; }

        public bool HRExists => HRChannelIndex != null;

        public List<Tuple<int, int>> Map19A { get; private set; }

        public List<Tuple<int, int>> Map18B { get; private set; }

        public List<Tuple<int, int>> Map37 { get; private set; }

        private List<Tuple<int, int>> _map19AWithHR;
        /// <summary>
        /// Built on first use and then cached: Map19A's pairs followed by HRChannelIndex, so a
        /// 19-pair map yields 20 pairs with the HR pair last. Throws when no HR channel exists. The
        /// cache never goes stale because the maps are set only in the constructor.
        /// </summary>
        private List<Tuple<int, int>> Map19AWithHR
        {
            get
            {
                if (!HRExists)
                {
                    throw new Exception("No HR Channel");
                }

                if (_map19AWithHR != null)
                {
                    return _map19AWithHR;
                }

                _map19AWithHR = new List<Tuple<int, int>>(Map19A.Count + 1);
                _map19AWithHR.AddRange(Map19A);
                _map19AWithHR.Add(HRChannelIndex);

                return _map19AWithHR;
            }
        }

        private List<Tuple<int, int>> _map18BWithHR;
        /// <summary>
        /// Same construction as Map19AWithHR, over Map18B.
        /// </summary>
        private List<Tuple<int, int>> Map18BWithHR
        {
            get
            {
                if (!HRExists)
                {
                    throw new Exception("No HR Channel");
                }

                if (_map18BWithHR != null)
                {
                    return _map18BWithHR;
                }

                _map18BWithHR = new List<Tuple<int, int>>(Map18B.Count + 1);
                _map18BWithHR.AddRange(Map18B);
                _map18BWithHR.Add(HRChannelIndex);

                return _map18BWithHR;
            }
        }

        private List<Tuple<int, int>> _map37WithHR;
        /// <summary>
        /// Same construction as Map19AWithHR, over Map37.
        /// </summary>
        private List<Tuple<int, int>> Map37WithHR
        {
            get
            {
                if (!HRExists)
                {
                    throw new Exception("No HR Channel");
                }

                if (_map37WithHR != null)
                {
                    return _map37WithHR;
                }

                _map37WithHR = new List<Tuple<int, int>>(Map37.Count + 1);
                _map37WithHR.AddRange(Map37);
                _map37WithHR.Add(HRChannelIndex);

                return _map37WithHR;
            }
        }

        /// <summary>
        /// IncludeHR is honoured only when an HR channel exists; otherwise the plain map is
        /// returned, and that map is null for a group that wasn't found. A view value outside the
        /// three cases throws.
        /// </summary>
        private List<Tuple<int, int>> GetMap(MontageOutputSetting outputSetting)
        {
            switch (outputSetting.OutputView)
            {
                case ChannelViewType.ViewA:
                    return outputSetting.IncludeHR && HRExists ? Map19AWithHR : Map19A;
                case ChannelViewType.ViewB:
                    return outputSetting.IncludeHR && HRExists ? Map18BWithHR : Map18B;
                case ChannelViewType.ViewAAndB:
                    return outputSetting.IncludeHR && HRExists ? Map37WithHR : Map37;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Wraps the arguments in a MontageOutputSetting so both entry points share one selection
        /// rule.
        /// </summary>
        public List<Tuple<int, int>> GetMap(ChannelViewType viewType, bool includeHR)
        {
            var setting = new MontageOutputSetting { OutputView = viewType, IncludeHR = includeHR };
            return GetMap(setting);
        }

        public bool SupportsViewA => Map19A != null;

        public bool SupportsViewB => Map18B != null;

        public bool SupportsViewAAndB => Map37 != null;

        /// <summary>
        /// Concatenates every stream's channel names in stream order, so an index in the result is
        /// a position in that combined list. Example: with 20 channels in stream 0, channel 2 of
        /// stream 1 becomes index 22. isDefault is false, so the HR and HRB positions come from the
        /// names.
        /// </summary>
        public NFChannelMapInfo GetNFChannelMapInfo()
        {
            var channels = _streams.SelectMany(stream => stream.ChannelNames()).ToList();
            return NFChannelMapInfo.FromChannelNameList(channels, false);
        }

        /// <summary>
        /// Set only when the constructor receives a non-null list.
        /// </summary>
        private readonly List<LSLStreamInfo> _streams;
    }
}
