/*
 * Corrects outlying z-scores in place for the 19 ViewA channels. The array is indexed by
 * NordenixChannelOrder value. AllData clamps to ±3, marks outliers among all 19 channels at once,
 * and replaces each outlier with the mean of its neighbours that are not outliers.
 * HorizontalVerticalGroups tests each channel against its horizontal and vertical groups, and
 * replaces a flagged channel with the mean of all its neighbours. Neighbors tests only the sign of
 * each channel against its neighbours. In the last two modes, replacements are written at once, so
 * later channels in the same pass see corrected values. Any other method value leaves the array
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nordenix.CoreUtils.ZScoreProcessing;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.Statistic;
using Zalbezo.CoreUtils.HeadMap;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using Nordenix.CoreUtils.EEGProcessing.Montage;

namespace Nordenix.CoreUtils.HeadMap
{
    public static class NFFixZScoreOutliers
    {
        /// <summary>
        /// One statistics instance is shared by every call.
        /// </summary>
        private static readonly IStatistics Statistics = new AccordStatistics();


        public static void Fix(double[] zScores, ZScoreCorrectionMethod correctionMethod)
        {
            // Gathers the group's z-scores, reduced either to +1/-1 by sign or clamped to [-3, 3].
            // It returns true only when ch's position within the group is among the marked
            // outliers. For example, 5.2 becomes 3 when clamped, and -0.4 becomes -1 in binary
            // mode. A null or empty outlier result means false.
            bool CheckAgainstGroup(NordenixChannelOrder ch, List<NordenixChannelOrder> group, bool binary)
            {
                var groupZScore = new double[group.Count];
                for (var i = 0; i < groupZScore.Length; i++)
                {
                    groupZScore[i] = zScores[(int)group[i]];
                    if (binary)
                    {
                        // Zero counts as positive in binary mode, so it maps to +1.
                        if (groupZScore[i] >= 0)
                            groupZScore[i] = 1;
                        if (groupZScore[i] < 0)
                            groupZScore[i] = -1;
                    }
                    else
                    {
                        if (groupZScore[i] > 3)
                            groupZScore[i] = 3;
                        if (groupZScore[i] < -3)
                            groupZScore[i] = -3;
                    }
                }

                var outliers = Statistics.MarkOutliers(groupZScore);

                if (outliers.IsNullOrEmpty())
                    return false;

                var indexOfChRel = group.FindIndex(c => c == ch);
                return outliers.Contains(indexOfChRel);
            }

            if (correctionMethod == ZScoreCorrectionMethod.AllData)
            {
                // Position i of the working array holds the z-score of orderToArrayMap[i]. The
                // outlier positions are mapped back to channel indices through this same table.
                var orderToArrayMap = new[]
                {
                    NordenixChannelOrder.Fp1,
                    NordenixChannelOrder.Fp2,
                    NordenixChannelOrder.F8,
                    NordenixChannelOrder.F4,
                    NordenixChannelOrder.Fz,
                    NordenixChannelOrder.F3,
                    NordenixChannelOrder.F7,
                    NordenixChannelOrder.T3,
                    NordenixChannelOrder.C3,
                    NordenixChannelOrder.Cz,
                    NordenixChannelOrder.C4,
                    NordenixChannelOrder.T4,
                    NordenixChannelOrder.T6,
                    NordenixChannelOrder.P4,
                    NordenixChannelOrder.Pz,
                    NordenixChannelOrder.P3,
                    NordenixChannelOrder.T5,
                    NordenixChannelOrder.O1,
                    NordenixChannelOrder.O2
                };

                // Clamping happens only in this copy. A z-score of 7.5 is marked as 3, while
                // zScores itself keeps 7.5 until it is replaced.
                double[] zScoreByOrderArr = new double[19];
                for (int i = 0; i < 19; i++)
                {
                    zScoreByOrderArr[i] = zScores[(int) orderToArrayMap[i]];
                    if (zScoreByOrderArr[i] > 3)
                        zScoreByOrderArr[i] = 3;
                    if (zScoreByOrderArr[i] < -3)
                        zScoreByOrderArr[i] = -3;
                }

                var outliers = Statistics.MarkOutliers(zScoreByOrderArr);

                var outliersArray = new int[outliers.Length];
                for (int i = 0; i < outliers.Length; i++)
                    outliersArray[i] = (int) orderToArrayMap[outliers[i]];

                // Neighbours that are also outliers are left out of the average. Only non-outlier
                // values are read, so the order of replacement does not matter here. If every
                // neighbour is an outlier, the channel keeps its value.
                for (int i = 0; i < outliersArray.Length; i++)
                {
                    var outliersIndex = outliersArray[i];
                    var neighbors = NFLinkedEarsToLaplacianMontageConverter.GetViewAChannelNeighbors((NordenixChannelOrder) outliersIndex);
                    var zScoresNoOutliers = new List<double>(neighbors.Count);
                    for (int j = 0; j < neighbors.Count; j++)
                    {
                        // A negative index means the neighbour is not in the outlier list.
                        if (VectorHelper.FindIndexOf(outliersArray, (int) neighbors[j]) < 0)
                            zScoresNoOutliers.Add(zScores[(int) neighbors[j]]);
                    }
                    if (zScoresNoOutliers.Count > 0)
                        zScores[outliersIndex] = zScoresNoOutliers.Average();
                }

                return;
            }

            if (correctionMethod == ZScoreCorrectionMethod.HorizontalVerticalGroups)
            {
                // Sets the visiting order: the midline first, then inner, then outer, then pole
                // channels. Replacements are written immediately, so this order decides which
                // corrected values later channels average over.
                var orderToArrayMap = new[]
                {
                    NordenixChannelOrder.Cz,
                    NordenixChannelOrder.Fz,
                    NordenixChannelOrder.Pz,

                    NordenixChannelOrder.C3,
                    NordenixChannelOrder.C4,
                    NordenixChannelOrder.F3,
                    NordenixChannelOrder.F4,
                    NordenixChannelOrder.P3,
                    NordenixChannelOrder.P4,

                    NordenixChannelOrder.T3,
                    NordenixChannelOrder.T4,
                    NordenixChannelOrder.F7,
                    NordenixChannelOrder.F8,
                    NordenixChannelOrder.T5,
                    NordenixChannelOrder.T6,

                    NordenixChannelOrder.Fp1,
                    NordenixChannelOrder.Fp2,
                    NordenixChannelOrder.O1,
                    NordenixChannelOrder.O2
                };

                // iterate through channels
                for (int i = 0; i < orderToArrayMap.Length; i++)
                {
                    var chToCheck = orderToArrayMap[i];
                    var group = NFLinkedEarsToLaplacianMontageConverter.GetViewAChannelHorizontalGroup(chToCheck);
                    bool outlierHor = CheckAgainstGroup(chToCheck, group, false);

                    group = NFLinkedEarsToLaplacianMontageConverter.GetViewAChannelVerticalGroup(chToCheck);
                    bool outlierVert = CheckAgainstGroup(chToCheck, group, false);

                    // A channel is replaced if it stands out in either its horizontal or its
                    // vertical group.
                    if (!outlierHor && !outlierVert) continue;

                    var neighbors = NFLinkedEarsToLaplacianMontageConverter.GetViewAChannelNeighbors(chToCheck);
                    var zScoreNeighbors = new double[neighbors.Count];

                    for (int j = 0; j < zScoreNeighbors.Length; j++)
                    {
                        zScoreNeighbors[j] = zScores[(int) neighbors[j]];
                    }

                    // Averages all neighbours, including any that are outliers themselves or were
                    // already replaced in this pass. Enumerable.Average throws if the neighbour
                    // list is empty.
                    zScores[(int) chToCheck] = zScoreNeighbors.Average();
                }

                return;
            }

            if (correctionMethod == ZScoreCorrectionMethod.Neighbors)
            {
                // iterate through channels
                for (NordenixChannelOrder chToCheck = NordenixChannelOrder.Fp1; chToCheck < NordenixChannelOrder.Pz; chToCheck++)
                {
                    var neighbors = NFLinkedEarsToLaplacianMontageConverter.GetViewAChannelNeighbors(chToCheck);

                    // Works on a copy, so adding the channel itself does not alter the list
                    // returned by the converter.
                    var neighborsCpy = new List<NordenixChannelOrder>(neighbors);

                    // check against all neighbors:
                    neighborsCpy.Add(chToCheck);

                    // Binary mode flags a channel only when its sign differs from the pattern of
                    // its neighbours' signs.
                    if (!CheckAgainstGroup(chToCheck, neighborsCpy, true)) continue;

                    // The replacement averages the neighbours only, leaving out the channel's own
                    // value.
                    var zScoreNeighbors = new double[neighbors.Count];

                    for (int j = 0; j < zScoreNeighbors.Length; j++)
                    {
                        zScoreNeighbors[j] = zScores[(int) neighbors[j]];
                    }

                    zScores[(int) chToCheck] = zScoreNeighbors.Average();
                }
            }
        }
    }
}
