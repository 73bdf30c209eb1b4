/*
 * Rereferences linked-ears EEG samples to an average reference: each good channel loses the mean
 * of the other good channels, and each excluded channel loses the mean of all good ones. The
 * constructor turns the excluded indices, given in AB-view numbering, into one set per view.
 * ConvertEEGSamples picks the view from the output setting, maps the raw samples into that view
 * through ChannelMapInfo without HR, and rereferences them with that view's set.
 */
using Nordenix.Common.CascadeProcessing;
using Zalbezo.Common.DataTypes.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nordenix.CoreUtils.EEGProcessing.Montage
{
    public class NFLinkedEarsToAverageReferenceMontageConverter : NFLinkedEarsMontageConverterBase
    {
        /// <summary>
        /// Each set holds excluded indices in one view's own numbering and is filled only by the
        /// constructor; as a HashSet, a repeated index counts once in the excluded Count used by
        /// the average.
        /// </summary>
        private HashSet<int> _excludedChannelsABView;
        private HashSet<int> _excludedChannelsAView;
        private HashSet<int> _excludedChannelsBView;
        public NFLinkedEarsToAverageReferenceMontageConverter(NFChannelMapInfo channelMapInfo, List<int> excludedChannels)
            : base(channelMapInfo)
        {
            // The sets are created before the early return, so a null or empty list leaves them
            // empty, not null, and every channel then joins the average.
            _excludedChannelsAView = new HashSet<int>();
            _excludedChannelsBView = new HashSet<int>();
            _excludedChannelsABView = new HashSet<int>();

            // The AB view has lenAB channels, in an order that interleaves the caps (Fp1, Fp2, AF3,
            // AF4, F3, ...), so each excluded channel's index in its own cap is found by its name.
            // A recording without the AB view has CapA alone, and its indices count CapA channels.
            var lenAB = Enum.GetValues(typeof(NordenixChannelOrderViewAB)).Length;
            var namesAB = ChannelMapInfo.Map37 == null ? EEG1020Helper.NordenixChannelNames19 : EEG1020Helper.NordenixChannelNames37;
            var namesA = EEG1020Helper.NordenixChannelNames19;
            var namesB = EEG1020Helper.NordenixChannelNamesGroupB;

            if (excludedChannels == null || !excludedChannels.Any())
                return;

            foreach (var ch in excludedChannels)
            {
                // Indices at or above lenAB are dropped and exclude nothing in any view.
                if (ch < lenAB)
                {
                    _excludedChannelsABView.Add(ch);
                    // Without Map37, namesAB holds only the 19 CapA names, so a higher index stays
                    // excluded in the AB view but has no CapA or CapB counterpart.
                    if (ch >= namesAB.Count)
                        continue;
                    if (namesA.Contains(namesAB[ch]))
                        _excludedChannelsAView.Add(namesA.IndexOf(namesAB[ch]));
                    else
                        _excludedChannelsBView.Add(namesB.IndexOf(namesAB[ch]));
                }
            }
        }

        /// <summary>
        /// converted must be at least as long as data, and each excluded index must lie inside
        /// data. Example: data {1, 2, 3, 10} with channel 3 excluded gives total 6 and numGood 3;
        /// channel 0 becomes 1 − (6 − 1)/2 = −1.5, channel 2 becomes 3 − 1.5 = 1.5, and channel 3
        /// becomes 10 − 6/3 = 8.
        /// </summary>
        private void _applyAverageReference(double[] data, double[] converted, HashSet<int> excludedChannels)
        {
            var excludedCount = excludedChannels.Count;
            var numGood = data.Length - excludedCount;

            var total = data.Sum();
            foreach (var ch in excludedChannels)
                total -= data[ch];

            var avgExc = total/numGood;

            for (int i = 0; i < data.Length; ++i)
            {
                if (excludedChannels.Contains(i))
                {
                    converted[i] = data[i] - avgExc;
                    continue;
                }

                // Removing data[i] keeps a channel out of its own reference; with one good channel
                // the divisor is zero and double division yields NaN or infinity rather than an
                // exception.
                var avg = (total - data[i])/(numGood - 1);
                converted[i] = data[i] - avg;
            }
        }

        private void _montageForABView(double[] originalData, double[] convertedData)
        {
            if (ChannelMapInfo.Map37 == null)
                throw new Exception("recording is not compatible with AB view.");

            var dataAB = ChannelMapInfo.Map(originalData,
                                            new MontageOutputSetting
                                            {
                                                OutputView = ChannelViewType.ViewAAndB,
                                                IncludeHR  = false
                                            });

            _applyAverageReference(dataAB, convertedData, _excludedChannelsABView);
        }


        private void _montageForCapB(double[] originalData, double[] convertedData)
        {
            if (ChannelMapInfo.Map18B == null)
                throw new Exception("recording is not compatible for CapB view.");

            var dataB = ChannelMapInfo.Map(originalData,
                                           new MontageOutputSetting
                                           {
                                               OutputView = ChannelViewType.ViewB,
                                               IncludeHR  = false
                                           });

            _applyAverageReference(dataB, convertedData, _excludedChannelsBView);
        }


        private void _montageForCapA(double[] originalData, double[] convertedData)
        {
            if (ChannelMapInfo.Map19A == null)
                throw new Exception("recording is not compatible with CapA view.");

            var dataA = ChannelMapInfo.Map(originalData,
                                           new MontageOutputSetting
                                           {
                                               OutputView = ChannelViewType.ViewA,
                                               IncludeHR  = false
                                           });

            _applyAverageReference(dataA, convertedData, _excludedChannelsAView);
        }

        /// <summary>
        /// ViewA, ViewB and ViewAAndB each need their own map in ChannelMapInfo and throw a plain
        /// Exception without it; any other view throws ArgumentOutOfRangeException.
        /// </summary>
        protected override void ConvertEEGSamples(double[] originalData, double[] convertedData, MontageOutputSetting outputSetting)
        {
            switch (outputSetting.OutputView)
            {
                case ChannelViewType.ViewA:
                    _montageForCapA(originalData, convertedData);
                    break;
                case ChannelViewType.ViewB:
                    _montageForCapB(originalData, convertedData);
                    break;
                case ChannelViewType.ViewAAndB:
                    _montageForABView(originalData, convertedData);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override Dictionary<int, string> GetEEGLabels(MontageOutputSetting outputSetting)
        {
            var labels = base.GetEEGLabels(outputSetting);

            return AddSuffix2ChannelNames(labels, "Av");
        }
    }
}
