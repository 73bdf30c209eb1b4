/*
 * Converts a linked-ears EEG frame into a closed ring of bipolar differences around the head's
 * outer channels, for cap A, cap B or both caps together. Each output is one mapped channel minus
 * the next one on the ring. The last link returns to the first channel, so, for any frame, all
 * outputs of a view sum to zero. ConvertEEGSamples maps the raw frame once per call through the
 * shared channel map. GetEEGOutputChannelCount, GetEEGLabels and GetSubPlotLocations must keep the
 * same ring order and count: 10 for A, 10 for B and 16 for both.
 */
using System;
using System.Collections.Generic;

using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.EEGProcessing.Montage
{
    public class NFLinkedEarsToCircumferenceBipolarMontageConverter : NFLinkedEarsMontageConverterBase
    {
        public NFLinkedEarsToCircumferenceBipolarMontageConverter(NFChannelMapInfo channelMapInfo) : base(channelMapInfo) { }

        /// <summary>
        /// Each count is the number of ring links ConvertEEGSamples writes. Unknown views throw an
        /// ArgumentException.
        /// </summary>
        public override int GetEEGOutputChannelCount(MontageOutputSetting outputSetting)
        {
            switch (outputSetting.OutputView)
            {
                case ChannelViewType.ViewA:
                    return 10;

                case ChannelViewType.ViewB:
                    return 10;

                case ChannelViewType.ViewAAndB:
                    return 16;

                default:
                    throw new System.ArgumentException();
            }
        }

        /// <summary>
        /// Writes the first GetEEGOutputChannelCount(outputSetting) entries of convertedData. For a
        /// view outside the three cases, nothing is written and the array is left as it was.
        /// </summary>
        protected override void ConvertEEGSamples(double[] originalData, double[] convertedData, MontageOutputSetting outputSetting)
        {
            switch (outputSetting.OutputView)
            {
                case ChannelViewType.ViewA:
                    // Ring A[0]→A[1]→A[11]→A[13]→A[15]→A[9]→A[8]→A[14]→A[12]→A[10]→A[0]. Output 9
                    // closes it, so outputs 0 to 9 telescope to A[0] - A[0] = 0.
                    var originalNsDataOnlyA = this.ChannelMapInfo.Map(originalData, new MontageOutputSetting() { OutputView = ChannelViewType.ViewA, IncludeHR = false });
                    convertedData[0] = originalNsDataOnlyA[0] - originalNsDataOnlyA[1];
                    convertedData[1] = originalNsDataOnlyA[1] - originalNsDataOnlyA[11];
                    convertedData[2] = originalNsDataOnlyA[11] - originalNsDataOnlyA[13];
                    convertedData[3] = originalNsDataOnlyA[13] - originalNsDataOnlyA[15];
                    convertedData[4] = originalNsDataOnlyA[15] - originalNsDataOnlyA[9];
                    convertedData[5] = originalNsDataOnlyA[9] - originalNsDataOnlyA[8];
                    convertedData[6] = originalNsDataOnlyA[8] - originalNsDataOnlyA[14];
                    convertedData[7] = originalNsDataOnlyA[14] - originalNsDataOnlyA[12];
                    convertedData[8] = originalNsDataOnlyA[12] - originalNsDataOnlyA[10];
                    convertedData[9] = originalNsDataOnlyA[10] - originalNsDataOnlyA[0];
                    break;

                case ChannelViewType.ViewB:
                    // Ring B[16]→B[1]→B[13]→B[15]→B[7]→B[17]→B[6]→B[14]→B[12]→B[0]→B[16]. It
                    // starts and ends at B[16].
                    var originalNsDataOnlyB = this.ChannelMapInfo.Map(originalData, new MontageOutputSetting() { OutputView = ChannelViewType.ViewB, IncludeHR = false });
                    convertedData[0] = originalNsDataOnlyB[16] - originalNsDataOnlyB[1];
                    convertedData[1] = originalNsDataOnlyB[1] - originalNsDataOnlyB[13];
                    convertedData[2] = originalNsDataOnlyB[13] - originalNsDataOnlyB[15];
                    convertedData[3] = originalNsDataOnlyB[15] - originalNsDataOnlyB[7];
                    convertedData[4] = originalNsDataOnlyB[7] - originalNsDataOnlyB[17];
                    convertedData[5] = originalNsDataOnlyB[17] - originalNsDataOnlyB[6];
                    convertedData[6] = originalNsDataOnlyB[6] - originalNsDataOnlyB[14];
                    convertedData[7] = originalNsDataOnlyB[14] - originalNsDataOnlyB[12];
                    convertedData[8] = originalNsDataOnlyB[12] - originalNsDataOnlyB[0];
                    convertedData[9] = originalNsDataOnlyB[0] - originalNsDataOnlyB[16];
                    break;

                case ChannelViewType.ViewAAndB:
                    // Uses the combined mapping rather than the two per-cap arrays, so these
                    // indices address the combined channel order and reach up to 36. Sixteen links
                    // start and end at index 32.
                    var originalNsDataOnlyBoth = this.ChannelMapInfo.Map(originalData, new MontageOutputSetting() { OutputView = ChannelViewType.ViewAAndB, IncludeHR = false });
                    convertedData[0] = originalNsDataOnlyBoth[32] - originalNsDataOnlyBoth[1];
                    convertedData[1] = originalNsDataOnlyBoth[1] - originalNsDataOnlyBoth[19];
                    convertedData[2] = originalNsDataOnlyBoth[19] - originalNsDataOnlyBoth[29];
                    convertedData[3] = originalNsDataOnlyBoth[29] - originalNsDataOnlyBoth[23];
                    convertedData[4] = originalNsDataOnlyBoth[23] - originalNsDataOnlyBoth[31];
                    convertedData[5] = originalNsDataOnlyBoth[31] - originalNsDataOnlyBoth[27];
                    convertedData[6] = originalNsDataOnlyBoth[27] - originalNsDataOnlyBoth[17];
                    convertedData[7] = originalNsDataOnlyBoth[17] - originalNsDataOnlyBoth[36];
                    convertedData[8] = originalNsDataOnlyBoth[36] - originalNsDataOnlyBoth[16];
                    convertedData[9] = originalNsDataOnlyBoth[16] - originalNsDataOnlyBoth[26];
                    convertedData[10] = originalNsDataOnlyBoth[26] - originalNsDataOnlyBoth[30];
                    convertedData[11] = originalNsDataOnlyBoth[30] - originalNsDataOnlyBoth[22];
                    convertedData[12] = originalNsDataOnlyBoth[22] - originalNsDataOnlyBoth[28];
                    convertedData[13] = originalNsDataOnlyBoth[28] - originalNsDataOnlyBoth[18];
                    convertedData[14] = originalNsDataOnlyBoth[18] - originalNsDataOnlyBoth[0];
                    convertedData[15] = originalNsDataOnlyBoth[0] - originalNsDataOnlyBoth[32];
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Labels use contiguous keys 0 upward, so key n names output n directly. Any view other
        /// than A or B gets the combined labels.
        /// </summary>
        protected override Dictionary<int, string> GetEEGLabels(MontageOutputSetting outputSetting)
        {
            if (outputSetting.OutputView == ChannelViewType.ViewA)
            {
                return new Dictionary<int, string>
                {
                    { 0, "Fp1-Fp2" },
                    { 1, "Fp2-F8" },
                    { 2, "F8-T4" },
                    { 3, "T4-T6" },
                    { 4, "T6-O2" },
                    { 5, "O2-O1" },
                    { 6, "O1-T5" },
                    { 7, "T5-T3" },
                    { 8, "T3-F7" },
                    { 9, "F7-Fp1" }
                };
            }

            if (outputSetting.OutputView == ChannelViewType.ViewB)
            {
                return new Dictionary<int, string>
                {
                    { 0, "Fpz-AF4" },
                    { 1, "AF4-FT10" },
                    { 2, "FT10-TP10" },
                    { 3, "TP10-PO4" },
                    { 4, "PO4-Oz" },
                    { 5, "Oz-PO3" },
                    { 6, "PO3-TP9" },
                    { 7, "TP9-FT9" },
                    { 8, "FT9-AF3" },
                    { 9, "AF3-Fpz" }
                };
            }

            // Sixteen labels for the combined ring, in the order the ViewAAndB case writes its
            // links.
            return new Dictionary<int, string>
            {
                { 0, "Fpz-Fp2" },
                { 1, "Fp2-F8" },
                { 2, "F8-FT10" },
                { 3, "FT10-T4" },
                { 4, "T4-TP10" },
                { 5, "TP10-T6" },
                { 6, "T6-O2" },
                { 7, "O2-Oz" },
                { 8, "Oz-O1" },
                { 9, "O1-T5" },
                { 10, "T5-TP9" },
                { 11, "TP9-T3" },
                { 12, "T3-FT9" },
                { 13, "FT9-F7" },
                { 14, "F7-Fp1" },
                { 15, "Fp1-Fpz" },
            };
        }

        /// <summary>
        /// Places each ring link in a grid so the ring is drawn as a loop. Each table row belongs
        /// to one output in ring order.
        /// </summary>
        public override MultiGraphSubplotInfo GetSubPlotLocations(ChannelViewType viewType)
        {
            // ViewAAndB has 16 ring links, more than either cap's 10-cell grid holds, so it gets the
            // plain grid with one cell for each link, in output order.
            if (viewType == ChannelViewType.ViewAAndB)
            {
                return MultiGraphSubplotInfo.GetDefault1020SubPlotInfo(viewType, GetEEGOutputChannelCount(new MontageOutputSetting { OutputView = viewType }));
            }

            // [ChannelNumber, subPlotNumberRow, plotNumberCol, startRow, startCol]
            int[,] subPlotLocations;
            int rows;
            int cols;

            if (viewType == ChannelViewType.ViewA)
            {
                // Ten rows for the ten ViewA links. The rows go forward through the first column
                // to 5 and back down to 1, while the third column rises and falls, tracing the
                // loop.
                subPlotLocations = new int[10, 4]
                {
                    { 0, 1, 5, 2 },     // Fp1-Fp2
                    { 1, 1, 6, 2 },     // Fp2-F8
                    { 2, 1, 7, 2 },     // F8-T4
                    { 3, 1, 7, 2 },     // T4-T6
                    { 4, 1, 6, 2 },     // T6-O2
                    { 5, 1, 5, 2 },     // O2-O1
                    { 4, 1, 4, 2 },     // O1-T5
                    { 3, 1, 3, 2 },     // T5-T3
                    { 2, 1, 3, 2 },     // T3-F7
                    { 1, 1, 4, 2 }      // F7-Fp1
                };
                rows = 6; // has to be 1 more than what defined in SubPlotLocations
                cols = 12; // has to be 1 more than what defined in SubPlotLocations
            }
            else
            {
                // Used for ViewB, and for any view other than A or ViewAAndB. Its ten rows follow
                // the ten ViewB links in ring order.
                subPlotLocations = new int[10, 4]
                {
                    { 0, 1, 4, 2 },
                    { 1, 1, 5, 2 },
                    { 2, 1, 6, 2 },
                    { 3, 1, 5, 2 },
                    { 4, 1, 4, 2 },
                    { 4, 1, 2, 2 },
                    { 3, 1, 1, 2 },
                    { 2, 1, 0, 2 },
                    { 1, 1, 1, 2 },
                    { 0, 1, 2, 2 }
                };
                rows = 5; // has to be 1 more than what defined in SubPlotLocations
                cols = 8; // has to be 1 more than what defined in SubPlotLocations
            }

            // The grid size and the coordinate list are built together here. Changing the tables
            // above means checking the row and column counts.
            var subPlotInfo = new MultiGraphSubplotInfo
            {
                NumberOfRows = rows,
                NumberOfColumns = cols,
                SubPlotCoordinates = SubPlotCoordinate.CreateSubplotList(subPlotLocations)
            };
            
            return subPlotInfo;
        }
    }
}
