/*
 * Converts linked-ears-referenced EEG samples into a nearest-neighbour Laplacian montage, in which
 * each output channel is its own value minus the mean of a fixed set of surrounding electrodes.
 * The base converter calls ConvertEEGSamples, which picks one of three view-specific routines from
 * the requested output view. Each routine first asks the shared ChannelMapInfo for the EEG-only
 * values of its channel group, then fills convertedData slot by slot through one of the _average
 * overloads. Public static helpers also expose the View A neighbour table and row and column
 * groupings. GetEEGLabels rewrites the base labels so each shows the channel minus its own primed
 * local average.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.EEGProcessing.Montage
{
    /// <summary>
    /// Holds no state of its own beyond what the base keeps; every conversion reads the input array
    /// and writes the caller's output array, so repeated calls with the same input give the same
    /// output.
    /// </summary>
    public class NFLinkedEarsToLaplacianMontageConverter : NFLinkedEarsMontageConverterBase
    {
        /// <summary>
        /// The channel map goes to the base class, which exposes it as ChannelMapInfo; the view
        /// routines depend on it to pull the group-specific EEG values out of the raw sample array.
        /// </summary>
        public NFLinkedEarsToLaplacianMontageConverter(NFChannelMapInfo channelMapInfo) : base(channelMapInfo) { }

        /// <summary>
        /// Sums data at each listed channel's integer enum value and divides by how many channels
        /// were listed, giving their arithmetic mean. An empty list makes this 0.0 / 0, which is
        /// NaN rather than an exception. A channel whose enum value falls outside data throws.
        /// </summary>
        private double _average(IReadOnlyList<double> data, List<NordenixChannelOrder> channels)
        {
            var neighborsCount = channels.Count;

            double summary = 0;
            foreach (var ch in channels)
                summary = summary + data[(int)ch];

            return summary / neighborsCount;
        }

        /// <summary>
        /// Same mean as the View A overload, but the neighbour indices come from the View B enum,
        /// so they must be valid positions in the array returned for group B.
        /// </summary>
        private double _average(IReadOnlyList<double> data, List<NordenixChannelOrderViewB> channels)
        {
            var neighborsCount = channels.Count;

            double summary = 0;
            foreach (var ch in channels)
                summary = summary + data[(int)ch];

            return summary / neighborsCount;
        }

        /// <summary>
        /// The params form lets the View AB routine pass its neighbour arrays straight in without
        /// wrapping them in a List. Indices are the View AB enum values, which must fit the
        /// combined group array.
        /// </summary>
        private double _average(IReadOnlyList<double> data, params NordenixChannelOrderViewAB[] channels)
        {
            var neighborsCount = channels.Length;

            double summary = 0;
            foreach (var ch in channels)
                summary = summary + data[(int)ch];

            return summary / neighborsCount;
        }


        /// <summary>
        /// Builds one neighbour list per View A channel by walking the enum from Fp1 up to Pz.
        /// Entries appear in that enum order, so position k holds the neighbours of the k-th
        /// channel counted from Fp1. The capacity of 19 is only an initial size; the list grows if
        /// the range is longer.
        /// </summary>
        public static List<List<NordenixChannelOrder>> GetAllViewAChannelNeighbors()
        {
            var res = new List<List<NordenixChannelOrder>>(19);

            // The loop steps through every integer value between Fp1 and Pz inclusive. Any value
            // in that range that has no case in GetViewAChannelNeighbors makes the whole call
            // throw ArgumentOutOfRangeException.
            for (var i = NordenixChannelOrder.Fp1; i <= NordenixChannelOrder.Pz; i++)
                res.Add(GetViewAChannelNeighbors(i));

            return res;
        }

        /// <summary>
        /// Collects the front-to-back chain for each View A channel in enum order. Channels that
        /// share a chain receive separate but equal lists, because each lookup builds a new list.
        /// </summary>
        public static List<List<NordenixChannelOrder>> GetAllViewAChannelVerticalGroups()
        {
            var res = new List<List<NordenixChannelOrder>>(19);

            for (var i = NordenixChannelOrder.Fp1; i <= NordenixChannelOrder.Pz; i++)
                res.Add(GetViewAChannelVerticalGroup(i));

            return res;
        }

        /// <summary>
        /// Collects the left-to-right row for each View A channel in enum order, built the same way
        /// as the vertical groups.
        /// </summary>
        public static List<List<NordenixChannelOrder>> GetAllViewAChannelHorizontalGroups()
        {
            var res = new List<List<NordenixChannelOrder>>(19);

            for (var i = NordenixChannelOrder.Fp1; i <= NordenixChannelOrder.Pz; i++)
                res.Add(GetViewAChannelHorizontalGroup(i));

            return res;
        }


        /// <summary>
        /// Returns the front-to-back chain of five electrodes that the given channel sits on. The
        /// chain always contains the queried channel itself, unlike the neighbour lists. A new list
        /// is returned on every call, so callers may change it freely.
        /// </summary>
        public static List<NordenixChannelOrder> GetViewAChannelVerticalGroup(NordenixChannelOrder ch)
        {
            switch (ch)
            {
                // The three left lateral channels share one chain running Fp1, F7, T3, T5, O1.
                case NordenixChannelOrder.F7:
                case NordenixChannelOrder.T3:
                case NordenixChannelOrder.T5:
                    return new List<NordenixChannelOrder>() { NordenixChannelOrder.Fp1, NordenixChannelOrder.F7, NordenixChannelOrder.T3, NordenixChannelOrder.T5, NordenixChannelOrder.O1 };

                case NordenixChannelOrder.Fp1:
                case NordenixChannelOrder.F3:
                case NordenixChannelOrder.C3:
                case NordenixChannelOrder.P3:
                case NordenixChannelOrder.O1:
                    return new List<NordenixChannelOrder>() { NordenixChannelOrder.Fp1, NordenixChannelOrder.F3, NordenixChannelOrder.C3, NordenixChannelOrder.P3, NordenixChannelOrder.O1 };

                // The midline channels have no midline pole electrodes in this view, so their
                // chain starts at Fp1 and ends at O1, the same end points as the left chains.
                case NordenixChannelOrder.Fz:
                case NordenixChannelOrder.Cz:
                case NordenixChannelOrder.Pz:
                    return new List<NordenixChannelOrder>() { NordenixChannelOrder.Fp1, NordenixChannelOrder.Fz, NordenixChannelOrder.Cz, NordenixChannelOrder.Pz, NordenixChannelOrder.O1 };

                case NordenixChannelOrder.Fp2:
                case NordenixChannelOrder.F4:
                case NordenixChannelOrder.C4:
                case NordenixChannelOrder.P4:
                case NordenixChannelOrder.O2:
                    return new List<NordenixChannelOrder>() { NordenixChannelOrder.Fp2, NordenixChannelOrder.F4, NordenixChannelOrder.C4, NordenixChannelOrder.P4, NordenixChannelOrder.O2 };

                case NordenixChannelOrder.F8:
                case NordenixChannelOrder.T4:
                case NordenixChannelOrder.T6:
                    return new List<NordenixChannelOrder>() { NordenixChannelOrder.Fp2, NordenixChannelOrder.F8, NordenixChannelOrder.T4, NordenixChannelOrder.T6, NordenixChannelOrder.O2 };

                // Any channel outside the nineteen handled here, including values from other views
                // cast into this enum, is rejected instead of getting an empty group.
                default:
                    throw new ArgumentOutOfRangeException(nameof(ch), ch, null);
            }
        }

        /// <summary>
        /// Returns the left-to-right row containing the given channel, ordered from the left
        /// temporal side to the right. As with the vertical chains, the queried channel is always a
        /// member and each call allocates a new list.
        /// </summary>
        public static List<NordenixChannelOrder> GetViewAChannelHorizontalGroup(NordenixChannelOrder ch)
        {
            switch (ch)
            {
                // The frontal-pole row has only two channels of its own, so it is padded with T3,
                // F7 on the left and F8, T4 on the right, giving six entries instead of five.
                case NordenixChannelOrder.Fp1:
                case NordenixChannelOrder.Fp2:
                    return new List<NordenixChannelOrder>() { NordenixChannelOrder.T3, NordenixChannelOrder.F7, NordenixChannelOrder.Fp1, NordenixChannelOrder.Fp2, NordenixChannelOrder.F8, NordenixChannelOrder.T4 };

                case NordenixChannelOrder.F3:
                case NordenixChannelOrder.F4:
                case NordenixChannelOrder.F7:
                case NordenixChannelOrder.F8:
                case NordenixChannelOrder.Fz:
                    return new List<NordenixChannelOrder>() { NordenixChannelOrder.F7, NordenixChannelOrder.F3, NordenixChannelOrder.Fz, NordenixChannelOrder.F4, NordenixChannelOrder.F8 };

                case NordenixChannelOrder.C3:
                case NordenixChannelOrder.C4:
                case NordenixChannelOrder.T3:
                case NordenixChannelOrder.T4:
                case NordenixChannelOrder.Cz:
                    return new List<NordenixChannelOrder>() { NordenixChannelOrder.T3, NordenixChannelOrder.C3, NordenixChannelOrder.Cz, NordenixChannelOrder.C4, NordenixChannelOrder.T4 };

                case NordenixChannelOrder.P3:
                case NordenixChannelOrder.P4:
                case NordenixChannelOrder.T5:
                case NordenixChannelOrder.T6:
                case NordenixChannelOrder.Pz:
                    return new List<NordenixChannelOrder>() { NordenixChannelOrder.T5, NordenixChannelOrder.P3, NordenixChannelOrder.Pz, NordenixChannelOrder.P4, NordenixChannelOrder.T6 };

                // The occipital row likewise borrows T3, T5 and T6, T4 around O1 and O2, giving
                // six entries ordered from the left temporal edge, across the back, to the right.
                case NordenixChannelOrder.O1:
                case NordenixChannelOrder.O2:
                    return new List<NordenixChannelOrder>() { NordenixChannelOrder.T3, NordenixChannelOrder.T5, NordenixChannelOrder.O1, NordenixChannelOrder.O2, NordenixChannelOrder.T6, NordenixChannelOrder.T4 };

                default:
                    throw new ArgumentOutOfRangeException(nameof(ch), ch, null);
            }
        }


        /// <summary>
        /// Lists the electrodes whose mean is subtracted from the given View A channel. The channel
        /// itself is never in its own list. List order does not change the mean beyond
        /// floating-point rounding. Each call allocates a new list.
        /// </summary>
        public static List<NordenixChannelOrder> GetViewAChannelNeighbors(NordenixChannelOrder ch)
        {
            switch (ch)
            {
                // Interior channels get four neighbours, so their Laplacian subtracts a four-point
                // mean.
                case NordenixChannelOrder.Fp1: return new List<NordenixChannelOrder> { NordenixChannelOrder.Fp2, NordenixChannelOrder.F7, NordenixChannelOrder.Fz, NordenixChannelOrder.F3 };
                case NordenixChannelOrder.Fp2: return new List<NordenixChannelOrder> { NordenixChannelOrder.Fp1, NordenixChannelOrder.F8, NordenixChannelOrder.Fz, NordenixChannelOrder.F4 };
                case NordenixChannelOrder.F3: return new List<NordenixChannelOrder> { NordenixChannelOrder.Fp1, NordenixChannelOrder.C3, NordenixChannelOrder.Fz, NordenixChannelOrder.F7 };
                case NordenixChannelOrder.F4: return new List<NordenixChannelOrder> { NordenixChannelOrder.Fp2, NordenixChannelOrder.C4, NordenixChannelOrder.Fz, NordenixChannelOrder.F8 };
                case NordenixChannelOrder.C3: return new List<NordenixChannelOrder> { NordenixChannelOrder.F3, NordenixChannelOrder.P3, NordenixChannelOrder.Cz, NordenixChannelOrder.T3 };
                case NordenixChannelOrder.C4: return new List<NordenixChannelOrder> { NordenixChannelOrder.Cz, NordenixChannelOrder.T4, NordenixChannelOrder.F4, NordenixChannelOrder.P4 };
                case NordenixChannelOrder.P3: return new List<NordenixChannelOrder> { NordenixChannelOrder.C3, NordenixChannelOrder.O1, NordenixChannelOrder.Pz, NordenixChannelOrder.T5 };
                case NordenixChannelOrder.P4: return new List<NordenixChannelOrder> { NordenixChannelOrder.C4, NordenixChannelOrder.O2, NordenixChannelOrder.Pz, NordenixChannelOrder.T6 };
                case NordenixChannelOrder.O1: return new List<NordenixChannelOrder> { NordenixChannelOrder.T5, NordenixChannelOrder.O2, NordenixChannelOrder.P3, NordenixChannelOrder.Pz };
                case NordenixChannelOrder.O2: return new List<NordenixChannelOrder> { NordenixChannelOrder.O1, NordenixChannelOrder.T6, NordenixChannelOrder.Pz, NordenixChannelOrder.P4 };
                // The lateral channels F7, F8 and T3 to T6 sit on the edge of the array and get
                // only three neighbours, so each neighbour weighs one third in the mean instead of
                // one quarter.
                case NordenixChannelOrder.F7: return new List<NordenixChannelOrder> { NordenixChannelOrder.Fp1, NordenixChannelOrder.F3, NordenixChannelOrder.T3 };
                case NordenixChannelOrder.F8: return new List<NordenixChannelOrder> { NordenixChannelOrder.Fp2, NordenixChannelOrder.T4, NordenixChannelOrder.F4 };
                case NordenixChannelOrder.T3: return new List<NordenixChannelOrder> { NordenixChannelOrder.F7, NordenixChannelOrder.C3, NordenixChannelOrder.T5 };
                case NordenixChannelOrder.T4: return new List<NordenixChannelOrder> { NordenixChannelOrder.F8, NordenixChannelOrder.T6, NordenixChannelOrder.C4 };
                case NordenixChannelOrder.T5: return new List<NordenixChannelOrder> { NordenixChannelOrder.T3, NordenixChannelOrder.O1, NordenixChannelOrder.P3 };
                case NordenixChannelOrder.T6: return new List<NordenixChannelOrder> { NordenixChannelOrder.T4, NordenixChannelOrder.O2, NordenixChannelOrder.P4 };

                // Fz and Pz get five neighbours each while Cz gets four, so midline weights
                // differ: 0.2 per neighbour for Fz and Pz, 0.25 for Cz.
                case NordenixChannelOrder.Fz: return new List<NordenixChannelOrder> { NordenixChannelOrder.Fp1, NordenixChannelOrder.Fp2, NordenixChannelOrder.F3, NordenixChannelOrder.F4, NordenixChannelOrder.Cz };
                case NordenixChannelOrder.Cz: return new List<NordenixChannelOrder> { NordenixChannelOrder.Fz, NordenixChannelOrder.Pz, NordenixChannelOrder.C3, NordenixChannelOrder.C4 };
                case NordenixChannelOrder.Pz: return new List<NordenixChannelOrder> { NordenixChannelOrder.Cz, NordenixChannelOrder.P3, NordenixChannelOrder.P4, NordenixChannelOrder.O1, NordenixChannelOrder.O2 };

                // Same rejection rule as the group lookups: only the nineteen listed channels are
                // valid.
                default: throw new ArgumentOutOfRangeException(nameof(ch), ch, null);
            }
        }


        #region View A

        /// <summary>
        /// Computes the View A Laplacian for every channel from Fp1 to Pz. Each output slot uses
        /// the same index as its input slot, so convertedData must be at least as long as Pz's
        /// index plus one, or the write throws.
        /// </summary>
        private void _montageForViewA(double[] originalData, double[] convertedData)
        {
            // Works on the group A EEG values rather than the raw sample array, so the enum
            // indices refer to positions inside that extracted group.
            var viewAData = ChannelMapInfo.GetGroupADataEEGOnly(originalData);

            for (var i = NordenixChannelOrder.Fp1; i <= NordenixChannelOrder.Pz; i++)
                convertedData[(int)i] = viewAData[(int)i] - _average(viewAData, GetViewAChannelNeighbors(i));
        }

        #endregion


        #region View B

        /// <summary>
        /// Computes the View B Laplacian for eighteen fixed slots, 0 to 17, so convertedData must
        /// hold at least eighteen values. Each line pairs a hard-coded centre index with its own
        /// neighbour list.
        /// </summary>
        private void _montageForViewB(double[] originalData, double[] convertedData)
        {
            // Like View A, this reads the group B EEG-only values, and every index below refers to
            // that extracted array, not to the raw input.
            var viewBData = ChannelMapInfo.GetGroupBDataEEGOnly(originalData);
            // The centre is read by its raw integer position while neighbours are read through
            // their View B enum values. Each output lands in the same slot as its centre input, so
            // the output order matches the group B input order.
            convertedData[0] = viewBData[0] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.Fpz, NordenixChannelOrderViewB.FC1, NordenixChannelOrderViewB.FC5 });
            convertedData[1] = viewBData[1] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.Fpz, NordenixChannelOrderViewB.FC2, NordenixChannelOrderViewB.FC6 });
            // Slots 2 to 5 and 8 to 11 use four neighbours each, so each neighbour weighs one
            // quarter.
            convertedData[2] = viewBData[2] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.AF3, NordenixChannelOrderViewB.CP1, NordenixChannelOrderViewB.FC5, NordenixChannelOrderViewB.FC2 });
            convertedData[3] = viewBData[3] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.AF4, NordenixChannelOrderViewB.CP2, NordenixChannelOrderViewB.FC6, NordenixChannelOrderViewB.FC1 });
            convertedData[4] = viewBData[4] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.FC1, NordenixChannelOrderViewB.PO3, NordenixChannelOrderViewB.CP5, NordenixChannelOrderViewB.CP2 });
            convertedData[5] = viewBData[5] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.FC2, NordenixChannelOrderViewB.PO4, NordenixChannelOrderViewB.CP6, NordenixChannelOrderViewB.CP1 });
            // Slots 6 and 7 share Oz as one of their three neighbours, so Oz contributes one third
            // of the mean on both sides.
            convertedData[6] = viewBData[6] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.CP5, NordenixChannelOrderViewB.CP1, NordenixChannelOrderViewB.Oz });
            convertedData[7] = viewBData[7] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.CP6, NordenixChannelOrderViewB.CP2, NordenixChannelOrderViewB.Oz });
            convertedData[8] = viewBData[8] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.AF3, NordenixChannelOrderViewB.CP5, NordenixChannelOrderViewB.FC1, NordenixChannelOrderViewB.FT9 });
            convertedData[9] = viewBData[9] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.AF4, NordenixChannelOrderViewB.CP6, NordenixChannelOrderViewB.FC2, NordenixChannelOrderViewB.FT10 });
            convertedData[10] = viewBData[10] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.FC5, NordenixChannelOrderViewB.PO3, NordenixChannelOrderViewB.CP1, NordenixChannelOrderViewB.TP9 });
            convertedData[11] = viewBData[11] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.FC6, NordenixChannelOrderViewB.PO4, NordenixChannelOrderViewB.CP2, NordenixChannelOrderViewB.TP10 });
            convertedData[12] = viewBData[12] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.FC5, NordenixChannelOrderViewB.CP5, NordenixChannelOrderViewB.TP9 });
            convertedData[13] = viewBData[13] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.FC6, NordenixChannelOrderViewB.CP6, NordenixChannelOrderViewB.TP10 });
            convertedData[14] = viewBData[14] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.FT9, NordenixChannelOrderViewB.FC5, NordenixChannelOrderViewB.CP5 });
            convertedData[15] = viewBData[15] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.FT10, NordenixChannelOrderViewB.FC6, NordenixChannelOrderViewB.CP6 });
            // The last two slots average only two neighbours; with AF3 at 6 and AF4 at 2 the mean
            // is 4, and a centre of 7 gives 3.
            convertedData[16] = viewBData[16] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.AF3, NordenixChannelOrderViewB.AF4 });
            convertedData[17] = viewBData[17] - _average(viewBData, new List<NordenixChannelOrderViewB>() { NordenixChannelOrderViewB.PO3, NordenixChannelOrderViewB.PO4 });
        }

        #endregion

        #region View AB

        /// <summary>
        /// Computes the Laplacian over the combined A and B electrode set, writing thirty-seven
        /// slots, 0 to 36, so convertedData must hold at least that many values.
        /// </summary>
        private void _montageForViewAB(double[] originalData, double[] convertedData)
        {
            // Captured by LaplaceIt below; all centre and neighbour lookups index this combined
            // group array through View AB enum values.
            var connectorABData = ChannelMapInfo.GetGroupABDataEEGOnly(originalData);

            // Subtracts the mean of electrodeList from the centre value, both read from
            // connectorABData through their enum values. The list size varies from three to six,
            // and each neighbour weighs one over that size.
            double LaplaceIt(NordenixChannelOrderViewAB center, NordenixChannelOrderViewAB[] electrodeList)
            {
                return connectorABData[(int)center] - _average(connectorABData, electrodeList);
            }

            // The output slot number is written out explicitly on each line and does not come from
            // the centre's enum value, so the output order is fixed here even if the enum order
            // differs.
            convertedData[0] = LaplaceIt(NordenixChannelOrderViewAB.Fp1, new[] { NordenixChannelOrderViewAB.Fpz, NordenixChannelOrderViewAB.F7, NordenixChannelOrderViewAB.AF3 });
            convertedData[1] = LaplaceIt(NordenixChannelOrderViewAB.Fp2, new[] { NordenixChannelOrderViewAB.Fpz, NordenixChannelOrderViewAB.F8, NordenixChannelOrderViewAB.AF4 });
            convertedData[2] = LaplaceIt(NordenixChannelOrderViewAB.AF3, new[] { NordenixChannelOrderViewAB.Fp1, NordenixChannelOrderViewAB.F3, NordenixChannelOrderViewAB.F7, NordenixChannelOrderViewAB.Fz });
            convertedData[3] = LaplaceIt(NordenixChannelOrderViewAB.AF4, new[] { NordenixChannelOrderViewAB.Fp2, NordenixChannelOrderViewAB.F4, NordenixChannelOrderViewAB.F8, NordenixChannelOrderViewAB.Fz });
            // F3 and F4 use six neighbours; with F3 at 12 and neighbours summing to 30 the mean is
            // 5 and the output is 7.
            convertedData[4] = LaplaceIt(NordenixChannelOrderViewAB.F3, new[] { NordenixChannelOrderViewAB.AF3, NordenixChannelOrderViewAB.C3, NordenixChannelOrderViewAB.F7, NordenixChannelOrderViewAB.Fz, NordenixChannelOrderViewAB.FC1, NordenixChannelOrderViewAB.FC5 });
            convertedData[5] = LaplaceIt(NordenixChannelOrderViewAB.F4, new[] { NordenixChannelOrderViewAB.AF4, NordenixChannelOrderViewAB.C4, NordenixChannelOrderViewAB.F8, NordenixChannelOrderViewAB.Fz, NordenixChannelOrderViewAB.FC2, NordenixChannelOrderViewAB.FC6 });
            convertedData[6] = LaplaceIt(NordenixChannelOrderViewAB.FC1, new[] { NordenixChannelOrderViewAB.Fz, NordenixChannelOrderViewAB.Cz, NordenixChannelOrderViewAB.F3, NordenixChannelOrderViewAB.C3 });
            convertedData[7] = LaplaceIt(NordenixChannelOrderViewAB.FC2, new[] { NordenixChannelOrderViewAB.Fz, NordenixChannelOrderViewAB.Cz, NordenixChannelOrderViewAB.F4, NordenixChannelOrderViewAB.C4 });
            convertedData[8] = LaplaceIt(NordenixChannelOrderViewAB.C3, new[] { NordenixChannelOrderViewAB.FC1, NordenixChannelOrderViewAB.CP1, NordenixChannelOrderViewAB.CP5, NordenixChannelOrderViewAB.FC5 });
            convertedData[9] = LaplaceIt(NordenixChannelOrderViewAB.C4, new[] { NordenixChannelOrderViewAB.FC2, NordenixChannelOrderViewAB.CP2, NordenixChannelOrderViewAB.CP6, NordenixChannelOrderViewAB.FC6 });
            convertedData[10] = LaplaceIt(NordenixChannelOrderViewAB.CP1, new[] { NordenixChannelOrderViewAB.Cz, NordenixChannelOrderViewAB.Pz, NordenixChannelOrderViewAB.C3, NordenixChannelOrderViewAB.P3 });
            convertedData[11] = LaplaceIt(NordenixChannelOrderViewAB.CP2, new[] { NordenixChannelOrderViewAB.Cz, NordenixChannelOrderViewAB.Pz, NordenixChannelOrderViewAB.C4, NordenixChannelOrderViewAB.P4 });
            convertedData[12] = LaplaceIt(NordenixChannelOrderViewAB.P3, new[] { NordenixChannelOrderViewAB.CP1, NordenixChannelOrderViewAB.Pz, NordenixChannelOrderViewAB.PO3, NordenixChannelOrderViewAB.T5, NordenixChannelOrderViewAB.CP5 });
            convertedData[13] = LaplaceIt(NordenixChannelOrderViewAB.P4, new[] { NordenixChannelOrderViewAB.CP2, NordenixChannelOrderViewAB.Pz, NordenixChannelOrderViewAB.PO4, NordenixChannelOrderViewAB.T6, NordenixChannelOrderViewAB.CP6 });
            convertedData[14] = LaplaceIt(NordenixChannelOrderViewAB.PO3, new[] { NordenixChannelOrderViewAB.T5, NordenixChannelOrderViewAB.P3, NordenixChannelOrderViewAB.Pz, NordenixChannelOrderViewAB.O1 });
            convertedData[15] = LaplaceIt(NordenixChannelOrderViewAB.PO4, new[] { NordenixChannelOrderViewAB.T6, NordenixChannelOrderViewAB.P4, NordenixChannelOrderViewAB.Pz, NordenixChannelOrderViewAB.O2 });
            convertedData[16] = LaplaceIt(NordenixChannelOrderViewAB.O1, new[] { NordenixChannelOrderViewAB.T5, NordenixChannelOrderViewAB.PO3, NordenixChannelOrderViewAB.Oz });
            convertedData[17] = LaplaceIt(NordenixChannelOrderViewAB.O2, new[] { NordenixChannelOrderViewAB.T6, NordenixChannelOrderViewAB.PO4, NordenixChannelOrderViewAB.Oz });
            // F7 and F8 draw on five neighbours each, including the FT9 and FT10 electrodes that
            // only the combined view provides.
            convertedData[18] = LaplaceIt(NordenixChannelOrderViewAB.F7, new[] { NordenixChannelOrderViewAB.Fp1, NordenixChannelOrderViewAB.AF3, NordenixChannelOrderViewAB.F3, NordenixChannelOrderViewAB.FC5, NordenixChannelOrderViewAB.FT9 });
            convertedData[19] = LaplaceIt(NordenixChannelOrderViewAB.F8, new[] { NordenixChannelOrderViewAB.Fp2, NordenixChannelOrderViewAB.AF4, NordenixChannelOrderViewAB.F4, NordenixChannelOrderViewAB.FC6, NordenixChannelOrderViewAB.FT10 });
            convertedData[20] = LaplaceIt(NordenixChannelOrderViewAB.FC5, new[] { NordenixChannelOrderViewAB.F7, NordenixChannelOrderViewAB.F3, NordenixChannelOrderViewAB.T3, NordenixChannelOrderViewAB.C3 });
            convertedData[21] = LaplaceIt(NordenixChannelOrderViewAB.FC6, new[] { NordenixChannelOrderViewAB.F8, NordenixChannelOrderViewAB.F4, NordenixChannelOrderViewAB.T4, NordenixChannelOrderViewAB.C4 });
            convertedData[22] = LaplaceIt(NordenixChannelOrderViewAB.T3, new[] { NordenixChannelOrderViewAB.FT9, NordenixChannelOrderViewAB.FC5, NordenixChannelOrderViewAB.TP9, NordenixChannelOrderViewAB.CP5 });
            convertedData[23] = LaplaceIt(NordenixChannelOrderViewAB.T4, new[] { NordenixChannelOrderViewAB.FT10, NordenixChannelOrderViewAB.FC6, NordenixChannelOrderViewAB.TP10, NordenixChannelOrderViewAB.CP6 });
            convertedData[24] = LaplaceIt(NordenixChannelOrderViewAB.CP5, new[] { NordenixChannelOrderViewAB.T3, NordenixChannelOrderViewAB.C3, NordenixChannelOrderViewAB.T5, NordenixChannelOrderViewAB.P3 });
            convertedData[25] = LaplaceIt(NordenixChannelOrderViewAB.CP6, new[] { NordenixChannelOrderViewAB.T4, NordenixChannelOrderViewAB.C4, NordenixChannelOrderViewAB.T6, NordenixChannelOrderViewAB.P4 });
            convertedData[26] = LaplaceIt(NordenixChannelOrderViewAB.T5, new[] { NordenixChannelOrderViewAB.TP9, NordenixChannelOrderViewAB.CP5, NordenixChannelOrderViewAB.P3, NordenixChannelOrderViewAB.PO3, NordenixChannelOrderViewAB.O1 });
            convertedData[27] = LaplaceIt(NordenixChannelOrderViewAB.T6, new[] { NordenixChannelOrderViewAB.TP10, NordenixChannelOrderViewAB.CP6, NordenixChannelOrderViewAB.P4, NordenixChannelOrderViewAB.PO4, NordenixChannelOrderViewAB.O2 });
            convertedData[28] = LaplaceIt(NordenixChannelOrderViewAB.FT9, new[] { NordenixChannelOrderViewAB.F7, NordenixChannelOrderViewAB.FC5, NordenixChannelOrderViewAB.T3, NordenixChannelOrderViewAB.TP9 });
            convertedData[29] = LaplaceIt(NordenixChannelOrderViewAB.FT10, new[] { NordenixChannelOrderViewAB.F8, NordenixChannelOrderViewAB.FC6, NordenixChannelOrderViewAB.T4, NordenixChannelOrderViewAB.TP10 });
            convertedData[30] = LaplaceIt(NordenixChannelOrderViewAB.TP9, new[] { NordenixChannelOrderViewAB.FT9, NordenixChannelOrderViewAB.T3, NordenixChannelOrderViewAB.CP5, NordenixChannelOrderViewAB.T5 });
            convertedData[31] = LaplaceIt(NordenixChannelOrderViewAB.TP10, new[] { NordenixChannelOrderViewAB.FT10, NordenixChannelOrderViewAB.T4, NordenixChannelOrderViewAB.CP6, NordenixChannelOrderViewAB.T6 });
            // Fpz, O1, O2 and Oz use three neighbours, the smallest sets in this view, so each
            // neighbour counts for one third.
            convertedData[32] = LaplaceIt(NordenixChannelOrderViewAB.Fpz, new[] { NordenixChannelOrderViewAB.Fp1, NordenixChannelOrderViewAB.Fp2, NordenixChannelOrderViewAB.Fz });
            convertedData[33] = LaplaceIt(NordenixChannelOrderViewAB.Fz, new[] { NordenixChannelOrderViewAB.Fpz, NordenixChannelOrderViewAB.F3, NordenixChannelOrderViewAB.F4, NordenixChannelOrderViewAB.FC1, NordenixChannelOrderViewAB.FC2 });
            convertedData[34] = LaplaceIt(NordenixChannelOrderViewAB.Cz, new[] { NordenixChannelOrderViewAB.FC1, NordenixChannelOrderViewAB.FC2, NordenixChannelOrderViewAB.CP1, NordenixChannelOrderViewAB.CP2 });
            // Pz includes Oz among five neighbours, while Oz in turn averages Pz, O1 and O2, so
            // these two centres pull on each other.
            convertedData[35] = LaplaceIt(NordenixChannelOrderViewAB.Pz, new[] { NordenixChannelOrderViewAB.CP1, NordenixChannelOrderViewAB.CP2, NordenixChannelOrderViewAB.P3, NordenixChannelOrderViewAB.P4, NordenixChannelOrderViewAB.Oz });
            convertedData[36] = LaplaceIt(NordenixChannelOrderViewAB.Oz, new[] { NordenixChannelOrderViewAB.Pz, NordenixChannelOrderViewAB.O1, NordenixChannelOrderViewAB.O2 });
        }

        #endregion


        /// <summary>
        /// Called by the base converter for each sample frame. It routes to the routine for the
        /// requested output view, and each routine writes into the caller-supplied convertedData
        /// array without allocating a new one.
        /// </summary>
        protected override void ConvertEEGSamples(double[] originalData, double[] convertedData, MontageOutputSetting outputSetting)
        {
            switch (outputSetting.OutputView)
            {
                case ChannelViewType.ViewA:
                    _montageForViewA(originalData, convertedData);
                    return;
                case ChannelViewType.ViewB:
                    _montageForViewB(originalData, convertedData);
                    return;
                case ChannelViewType.ViewAAndB:
                    _montageForViewAB(originalData, convertedData);
                    return;
                default:
                    // Any view type other than A, B or combined A and B throws, so new view types
                    // need their own case here before they can be converted.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds the Laplacian labels from the base class's view-specific labels, keeping each key
        /// and rewriting each value. An empty base dictionary yields an empty result.
        /// </summary>
        protected override Dictionary<int, string> GetEEGLabels(MontageOutputSetting outputSetting)
        {
            // Get view specific channel labels
            var referenceViewSpecificEEGLabels = base.GetEEGLabels(outputSetting);
            var elementCount = referenceViewSpecificEEGLabels.Count;
            var labels = new Dictionary<int, string>();

            // Walks the base entries in their dictionary enumeration order. Because the keys come
            // from a dictionary they are distinct, so the Add calls cannot collide.
            for (var i = 0; i < elementCount; i++)
            {
                var element = referenceViewSpecificEEGLabels.ElementAt(i);
                // A label such as Cz becomes Cz-Cz', marking the channel minus the primed local
                // average of its neighbours.
                labels.Add(element.Key, element.Value + "-" + element.Value + "'");
            }

            return labels;
        }
    }
}
