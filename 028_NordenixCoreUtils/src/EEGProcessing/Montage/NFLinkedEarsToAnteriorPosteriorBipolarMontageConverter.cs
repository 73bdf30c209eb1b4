/*
 * Converts each linked-ears EEG sample frame into bipolar chains, where every output is one mapped
 * channel minus its neighbour in the chain, and supplies the matching labels and plot grid. It
 * covers cap A, cap B or both caps together. ConvertEEGSamples first maps the raw frame into
 * per-cap arrays through the shared ChannelMapInfo, then writes the differences into the caller's
 * convertedData array. GetEEGOutputChannelCount, ConvertEEGSamples, GetEEGLabels and
 * GetSubPlotLocations must agree on count and order for each view: 18 outputs for A, 22 for B and
 * 38 for both. Changing one chain means changing all four in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.EEGProcessing.Montage
{
    /// <summary>
    /// Uses the channel map held by the linked-ears base class to pick channels out of the raw
    /// frame. The chain layout itself is hard-coded per view in the methods below.
    /// </summary>
    public class NFLinkedEarsToAnteriorPosteriorBipolarMontageConverter : NFLinkedEarsMontageConverterBase
    {
        public NFLinkedEarsToAnteriorPosteriorBipolarMontageConverter(NFChannelMapInfo channelMapInfo) : base(channelMapInfo) { }

        /// <summary>
        /// Each count is the number of outputs that ConvertEEGSamples writes for that view. Any
        /// view other than A, B or ViewAAndB is rejected with an ArgumentException.
        /// </summary>
        public override int GetEEGOutputChannelCount(MontageOutputSetting outputSetting)
        {
            switch (outputSetting.OutputView)
            {
                case ChannelViewType.ViewA:
                    return 18;

                case ChannelViewType.ViewB:
                    return 22;

                case ChannelViewType.ViewAAndB:
                    return 38;

                default:
                    throw new System.ArgumentException();
            }
        }

        /// <summary>
        /// Writes exactly GetEEGOutputChannelCount(outputSetting) values into convertedData,
        /// starting at index 0, so the array must be at least that long. Each value depends only on
        /// the current frame, which keeps the conversion stateless between calls.
        /// </summary>
        protected override void ConvertEEGSamples(double[] originalData, double[] convertedData, MontageOutputSetting outputSetting)
        {
            // Mapped before the switch because the ViewB and combined cases also read cap A
            // indices 16, 17 and 18 for their midline chain. It is requested without HR so only
            // EEG values come back.
            var originalNsDataOnlyA = this.ChannelMapInfo.Map(originalData, new MontageOutputSetting() { OutputView = ChannelViewType.ViewA, IncludeHR = false });
            switch (outputSetting.OutputView)
            {
                case ChannelViewType.ViewA:
                    // Links in a chain telescope. For example, outputs 0 to 3 sum to A[0] - A[8],
                    // the first chain value minus the last.
                    convertedData[0] = originalNsDataOnlyA[0] - originalNsDataOnlyA[10];
                    convertedData[1] = originalNsDataOnlyA[10] - originalNsDataOnlyA[12];
                    convertedData[2] = originalNsDataOnlyA[12] - originalNsDataOnlyA[14];
                    convertedData[3] = originalNsDataOnlyA[14] - originalNsDataOnlyA[8];
                    // The second chain starts from the same value A[0] as the first and ends at
                    // the same A[8], so the two chains run in parallel between shared end points.
                    convertedData[4] = originalNsDataOnlyA[0] - originalNsDataOnlyA[2];
                    convertedData[5] = originalNsDataOnlyA[2] - originalNsDataOnlyA[4];
                    convertedData[6] = originalNsDataOnlyA[4] - originalNsDataOnlyA[6];
                    convertedData[7] = originalNsDataOnlyA[6] - originalNsDataOnlyA[8];
                    // The midline chain has only two links, A[16]→A[17]→A[18]. This is why ViewA
                    // has 18 outputs rather than a multiple of four.
                    convertedData[8] = originalNsDataOnlyA[16] - originalNsDataOnlyA[17];
                    convertedData[9] = originalNsDataOnlyA[17] - originalNsDataOnlyA[18];
                    // Outputs 10 to 17 mirror outputs 0 to 7 on the other side: they start at A[1]
                    // and end at A[9].
                    convertedData[10] = originalNsDataOnlyA[1] - originalNsDataOnlyA[3];
                    convertedData[11] = originalNsDataOnlyA[3] - originalNsDataOnlyA[5];
                    convertedData[12] = originalNsDataOnlyA[5] - originalNsDataOnlyA[7];
                    convertedData[13] = originalNsDataOnlyA[7] - originalNsDataOnlyA[9];
                    convertedData[14] = originalNsDataOnlyA[1] - originalNsDataOnlyA[11];
                    convertedData[15] = originalNsDataOnlyA[11] - originalNsDataOnlyA[13];
                    convertedData[16] = originalNsDataOnlyA[13] - originalNsDataOnlyA[15];
                    convertedData[17] = originalNsDataOnlyA[15] - originalNsDataOnlyA[9];
                    break;

                case ChannelViewType.ViewB:
                    // The cap B mapping is only needed in this case and in the combined case, so
                    // ViewA never pays for it.
                    var originalNsDataOnlyB = this.ChannelMapInfo.Map(originalData, new MontageOutputSetting() { OutputView = ChannelViewType.ViewB, IncludeHR = false });
                    // Outputs 0 and 21 are single links with no neighbours in a chain: B[12] -
                    // B[14] and B[13] - B[15].
                    convertedData[0] = originalNsDataOnlyB[12] - originalNsDataOnlyB[14];
                    convertedData[1] = originalNsDataOnlyB[16] - originalNsDataOnlyB[0];
                    convertedData[2] = originalNsDataOnlyB[0] - originalNsDataOnlyB[8];
                    convertedData[3] = originalNsDataOnlyB[8] - originalNsDataOnlyB[10];
                    convertedData[4] = originalNsDataOnlyB[10] - originalNsDataOnlyB[6];
                    convertedData[5] = originalNsDataOnlyB[6] - originalNsDataOnlyB[17];
                    convertedData[6] = originalNsDataOnlyB[0] - originalNsDataOnlyB[2];
                    convertedData[7] = originalNsDataOnlyB[2] - originalNsDataOnlyB[4];
                    convertedData[8] = originalNsDataOnlyB[4] - originalNsDataOnlyB[6];
                    // The cap B midline chain runs through cap A's midline values. Output 9 is
                    // B[16] - A[16], outputs 10 and 11 are the cap A links, and output 12 is A[18]
                    // - B[17]. Together, outputs 9 to 12 sum to B[16] - B[17].
                    convertedData[9] = originalNsDataOnlyB[16] - originalNsDataOnlyA[16];
                    convertedData[10] = originalNsDataOnlyA[16] - originalNsDataOnlyA[17];
                    convertedData[11] = originalNsDataOnlyA[17] - originalNsDataOnlyA[18];
                    convertedData[12] = originalNsDataOnlyA[18] - originalNsDataOnlyB[17];
                    convertedData[13] = originalNsDataOnlyB[1] - originalNsDataOnlyB[3];
                    convertedData[14] = originalNsDataOnlyB[3] - originalNsDataOnlyB[5];
                    convertedData[15] = originalNsDataOnlyB[5] - originalNsDataOnlyB[7];
                    convertedData[16] = originalNsDataOnlyB[16] - originalNsDataOnlyB[1];
                    convertedData[17] = originalNsDataOnlyB[1] - originalNsDataOnlyB[9];
                    convertedData[18] = originalNsDataOnlyB[9] - originalNsDataOnlyB[11];
                    convertedData[19] = originalNsDataOnlyB[11] - originalNsDataOnlyB[7];
                    convertedData[20] = originalNsDataOnlyB[7] - originalNsDataOnlyB[17];
                    convertedData[21] = originalNsDataOnlyB[13] - originalNsDataOnlyB[15];
                    break;

                case ChannelViewType.ViewAAndB:
                // Any view other than A or B falls through to the combined layout.
                // GetEEGOutputChannelCount throws for such values first, so in practice this only
                // runs for ViewAAndB.
                default:
                    // The combined case needs the cap B mapping too. It repeats the ViewB case's
                    // call because that variable is scoped to its own case.
                    var originalDataSetB = this.ChannelMapInfo.Map(originalData, new MontageOutputSetting() { OutputView = ChannelViewType.ViewB, IncludeHR = false });
                    // The combined order interleaves cap A and cap B chains and must stay in step
                    // with the ViewAAndB label table. The single cap B chains from outputs 9 to 12
                    // appear here as outputs 17 to 20.
                    convertedData[0] = originalDataSetB[12] - originalDataSetB[14];
                    // Each block here copies a chain from the single-cap cases unchanged. Outputs
                    // 1 to 4 equal ViewA outputs 0 to 3, and outputs 33 to 36 equal ViewA outputs
                    // 14 to 17.
                    convertedData[1] = originalNsDataOnlyA[0] - originalNsDataOnlyA[10];
                    convertedData[2] = originalNsDataOnlyA[10] - originalNsDataOnlyA[12];
                    convertedData[3] = originalNsDataOnlyA[12] - originalNsDataOnlyA[14];
                    convertedData[4] = originalNsDataOnlyA[14] - originalNsDataOnlyA[8];
                    convertedData[5] = originalDataSetB[16] - originalDataSetB[0];
                    convertedData[6] = originalDataSetB[0] - originalDataSetB[8];
                    convertedData[7] = originalDataSetB[8] - originalDataSetB[10];
                    convertedData[8] = originalDataSetB[10] - originalDataSetB[6];
                    convertedData[9] = originalDataSetB[6] - originalDataSetB[17];
                    convertedData[10] = originalNsDataOnlyA[0] - originalNsDataOnlyA[2];
                    convertedData[11] = originalNsDataOnlyA[2] - originalNsDataOnlyA[4];
                    convertedData[12] = originalNsDataOnlyA[4] - originalNsDataOnlyA[6];
                    convertedData[13] = originalNsDataOnlyA[6] - originalNsDataOnlyA[8];
                    // Outputs 14 to 16 are ViewB outputs 6 to 8, the three-link cap B chain from
                    // B[0] to B[6].
                    convertedData[14] = originalDataSetB[0] - originalDataSetB[2];
                    convertedData[15] = originalDataSetB[2] - originalDataSetB[4];
                    convertedData[16] = originalDataSetB[4] - originalDataSetB[6];
                    convertedData[17] = originalDataSetB[16] - originalNsDataOnlyA[16];
                    convertedData[18] = originalNsDataOnlyA[16] - originalNsDataOnlyA[17];
                    convertedData[19] = originalNsDataOnlyA[17] - originalNsDataOnlyA[18];
                    convertedData[20] = originalNsDataOnlyA[18] - originalDataSetB[17];
                    convertedData[21] = originalDataSetB[1] - originalDataSetB[3];
                    convertedData[22] = originalDataSetB[3] - originalDataSetB[5];
                    convertedData[23] = originalDataSetB[5] - originalDataSetB[7];
                    convertedData[24] = originalNsDataOnlyA[1] - originalNsDataOnlyA[3];
                    convertedData[25] = originalNsDataOnlyA[3] - originalNsDataOnlyA[5];
                    convertedData[26] = originalNsDataOnlyA[5] - originalNsDataOnlyA[7];
                    convertedData[27] = originalNsDataOnlyA[7] - originalNsDataOnlyA[9];
                    // Outputs 28 to 32 are ViewB outputs 16 to 20, a five-link chain from B[16] to
                    // B[17].
                    convertedData[28] = originalDataSetB[16] - originalDataSetB[1];
                    convertedData[29] = originalDataSetB[1] - originalDataSetB[9];
                    convertedData[30] = originalDataSetB[9] - originalDataSetB[11];
                    convertedData[31] = originalDataSetB[11] - originalDataSetB[7];
                    convertedData[32] = originalDataSetB[7] - originalDataSetB[17];
                    convertedData[33] = originalNsDataOnlyA[1] - originalNsDataOnlyA[11];
                    convertedData[34] = originalNsDataOnlyA[11] - originalNsDataOnlyA[13];
                    convertedData[35] = originalNsDataOnlyA[13] - originalNsDataOnlyA[15];
                    convertedData[36] = originalNsDataOnlyA[15] - originalNsDataOnlyA[9];
                    convertedData[37] = originalDataSetB[13] - originalDataSetB[15];
                    break;
            }
        }

        /// <summary>
        /// Calls the base class version directly, bypassing the override below. This gives callers
        /// the base labels for the same setting instead of the bipolar chain labels.
        /// </summary>
        public Dictionary<int, string> GetBaseEEGLabels(MontageOutputSetting outputSetting)
        {
            return base.GetEEGLabels(outputSetting);
        }

        /// <summary>
        /// Label keys are not output indices. Taken in ascending key order, they follow the output
        /// order, with one unused key between chains. For example, in ViewA, outputs 0 to 3 use
        /// keys 0 to 3, key 4 is skipped, and output 4 (Fp1-F3) uses key 5.
        /// </summary>
        protected override Dictionary<int, string> GetEEGLabels(MontageOutputSetting outputSetting)
        {
            // Starts empty and is replaced wholesale by whichever view matches. Worked HR keys:
            // ViewA's highest key is 21, so HR gets 23. B's is 27, giving 29. ViewAAndB's is 47,
            // giving 49.
            Dictionary<int, string> eegLabels = new Dictionary<int, string>();

            if (outputSetting.OutputView == ChannelViewType.ViewA)
            {
                 eegLabels = new Dictionary<int, string>()
                {
                    { 0, "Fp1-F7" },
                    { 1, "F7-T3" },
                    { 2, "T3-T5" },
                    { 3, "T5-O1" },
                    { 5, "Fp1-F3" },
                    { 6, "F3-C3" },
                    { 7, "C3-P3" },
                    { 8, "P3-O1" },
                    { 10, "Fz-Cz" },
                    { 11, "Cz-Pz" },
                    { 13, "Fp2-F4" },
                    { 14, "F4-C4" },
                    { 15, "C4-P4" },
                    { 16, "P4-O2" },
                    { 18, "Fp2-F8" },
                    { 19, "F8-T4" },
                    { 20, "T4-T6" },
                    { 21, "T6-O2" },
                };
            }

            // Twenty-two labels, in ascending key order pairing with the 22 ViewB outputs. For
            // example, keys 12 to 15 (Fpz-Fz through Pz-Oz) name the cross-cap midline outputs 9
            // to 12.
            if (outputSetting.OutputView == ChannelViewType.ViewB)
            {
                eegLabels = new Dictionary<int, string>()
               {
                    { 0, "FT9-TP9" },
                    { 2, "Fpz-AF3" },
                    { 3, "AF3-FC5" },
                    { 4, "FC5-CP5" },
                    { 5, "CP5-PO3" },
                    { 6, "PO3-Oz" },
                    { 8, "AF3-FC1" },
                    { 9, "FC1-CP1" },
                    { 10, "CP1-PO3" },
                    { 12, "Fpz-Fz" },
                    { 13, "Fz-Cz" },
                    { 14, "Cz-Pz" },
                    { 15, "Pz-Oz" },
                    { 17, "AF4-FC2" },
                    { 18, "FC2-CP2" },
                    { 19, "CP2-PO4" },
                    { 21, "Fpz-AF4" },
                    { 22, "AF4-FC6" },
                    { 23, "FC6-CP6" },
                    { 24, "CP6-PO4" },
                    { 25, "PO4-Oz" },
                    { 27, "FT10-TP10" },
               };
            }

            // Thirty-eight labels in the interleaved order of the combined conversion. Key 0 names
            // output 0 and key 47 names output 37.
            if (outputSetting.OutputView == ChannelViewType.ViewAAndB)
            {
                eegLabels = new Dictionary<int, string>()
               {
                    { 0, "FT9-TP9" }, 
                    { 2, "Fp1-F7" }, 
                    { 3, "F7-T3" }, 
                    { 4, "T3-T5" }, 
                    { 5, "T5-O1" }, 
                    { 7, "Fpz-AF3" }, 
                    { 8, "AF3-FC5" }, 
                    { 9, "FC5-CP5" }, 
                    { 10, "CP5-PO3" }, 
                    { 11, "PO3-Oz" }, 
                    { 13, "Fp1-F3" }, 
                    { 14, "F3-C3" }, 
                    { 15, "C3-P3" }, 
                    { 16, "P3-O1" }, 
                    { 18, "AF3-FC1" }, 
                    { 19, "FC1-CP1" }, 
                    { 20, "CP1-PO3" }, 
                    { 22, "Fpz-Fz" }, 
                    { 23, "Fz-Cz" }, 
                    { 24, "Cz-Pz" }, 
                    { 25, "Pz-Oz" }, 
                    { 27, "AF4-FC2" }, 
                    { 28, "FC2-CP2" }, 
                    { 29, "CP2-PO4" }, 
                    { 31, "Fp2-F4" }, 
                    { 32, "F4-C4" }, 
                    { 33, "C4-P4" }, 
                    { 34, "P4-O2" }, 
                    { 36, "Fpz-AF4" }, 
                    { 37, "AF4-FC6" }, 
                    { 38, "FC6-CP6" }, 
                    { 39, "CP6-PO4" }, 
                    { 40, "PO4-Oz" }, 
                    { 42, "Fp2-F8" }, 
                    { 43, "F8-T4" }, 
                    { 44, "T4-T6" }, 
                    { 45, "T6-O2" }, 
                    { 47, "FT10-TP10" }, 
               };
            }

            // Max()+2 leaves the same one-slot gap before the HR label that separates the chains.
            // The Max() call needs a non-empty dictionary, which A, B and ViewAAndB always provide.
            if (outputSetting.IncludeHR)
            {
                // Add the index number beyond the last one that has been added.
                eegLabels.Add(eegLabels.Keys.Max() + 2, "HR");
            }

            return eegLabels;
        }

        /// <summary>
        /// Returns where each output channel is drawn. ViewA and ViewB get hand-placed grids, with
        /// one table row per output in output order.
        /// </summary>
        public override MultiGraphSubplotInfo GetSubPlotLocations(ChannelViewType viewType)
        {
            // ViewAAndB produces 38 channels, more than either cap's grid holds, so it gets the plain
            // grid with one cell for each output channel, in output order.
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
                // Eighteen rows, one per ViewA output. The links of one chain share a third-column
                // value (0 to 4) and step through the first column. The two-link midline chain
                // takes first-column values 1 and 2.
                subPlotLocations = new int[18, 4]
                {
                    { 0, 1, 0, 1 },     // Fp1-F7
                    { 1, 1, 0, 1 },     // F7-T3
                    { 2, 1, 0, 1 },     // T3-T5
                    { 3, 1, 0, 1 },     // T5-O1

                    { 0, 1, 1, 1 },     // Fp1-F3
                    { 1, 1, 1, 1 },     // F3-C3
                    { 2, 1, 1, 1 },     // C3-P3
                    { 3, 1, 1, 1 },     // P3-O1

                    { 1, 1, 2, 1 },     // Fz-Cz
                    { 2, 1, 2, 1 },     // Cz-Pz

                    { 0, 1, 3, 1 },     // Fp2-F4
                    { 1, 1, 3, 1 },     // F4-C4
                    { 2, 1, 3, 1 },     // C4-P4
                    { 3, 1, 3, 1 },     // P4-O2

                    { 0, 1, 4, 1 },     // Fp2-F8
                    { 1, 1, 4, 1 },     // F8-T4
                    { 2, 1, 4, 1 },     // T4-T6
                    { 3, 1, 4, 1 }      // T6-O2
                };
                rows = 4; // has to be 1 more than what defined in SubPlotLocations
                cols = 5; // has to be 1 more than what defined in SubPlotLocations
            }
            else
            {
                // Reached for ViewB, and for any view other than A or ViewAAndB. Its 22 rows match
                // the 22 ViewB outputs. The single links, outputs 0 and 21, are the only rows in
                // third-column values 0 and 6.
                subPlotLocations = new int[22, 4]
                {
                    // first row. center from left edge.
                    { 2, 1, 0, 1 },

                    // first line on left, left to right layout
                    { 0, 1, 1, 1 },
                    { 1, 1, 1, 1 },
                    { 2, 1, 1, 1 },
                    { 3, 1, 1, 1 },
                    { 4, 1, 1, 1 },

                    // second line on left, Cz centered
                    { 1, 1, 2, 1 },
                    { 2, 1, 2, 1 },
                    { 3, 1, 2, 1 },

                    { 0, 1, 3, 1 },
                    { 1, 1, 3, 1 },
                    { 2, 1, 3, 1 },
                    { 3, 1, 3, 1 },

                    { 1, 1, 4, 1 },
                    { 2, 1, 4, 1 },
                    { 3, 1, 4, 1 },

                    { 0, 1, 5, 1 },
                    { 1, 1, 5, 1 },
                    { 2, 1, 5, 1 },
                    { 3, 1, 5, 1 },
                    { 4, 1, 5, 1 },

                    { 2, 1, 6, 1 },
                };
                rows = 5; // has to be 1 more than what defined in SubPlotLocations
                cols = 7; // has to be 1 more than what defined in SubPlotLocations
            }
            
            // The grid size and the coordinate list are built together here. A change to the table
            // above needs the row and column counts checked against it.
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
