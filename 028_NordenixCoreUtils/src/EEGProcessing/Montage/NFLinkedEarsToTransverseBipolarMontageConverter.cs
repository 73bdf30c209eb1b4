/*
 * Builds a transverse bipolar montage: each output is the difference of two neighbouring
 * electrodes along a left-to-right chain, taken from the channels ChannelMapInfo.Map returns for
 * the view. The counts, sample formulas, labels and subplot coordinates are written out separately
 * for each view and must stay in step: output i is drawn in the i-th coordinate entry. ViewAAndB
 * has 30 outputs rather than 17+14=31, because its occipital chain has two pairs (O1-Oz, Oz-O2)
 * where ViewA has three.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.EEGProcessing.Montage
{
    public class NFLinkedEarsToTransverseBipolarMontageConverter : NFLinkedEarsMontageConverterBase
    {
        public NFLinkedEarsToTransverseBipolarMontageConverter(NFChannelMapInfo channelMapInfo) : base(channelMapInfo)
        {
        }

        /// <summary>
        /// These counts match the number of convertedData entries set in each case below. Any other
        /// view, such as HR, throws ArgumentException.
        /// </summary>
        public override int GetEEGOutputChannelCount(MontageOutputSetting outputSetting)
        {
            switch (outputSetting.OutputView)
            {
                case ChannelViewType.ViewA:
                    return 17;

                case ChannelViewType.ViewB:
                    return 14;

                case ChannelViewType.ViewAAndB:
                    return 30;

                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Each case maps with IncludeHR false, so chs holds only EEG channels in view order, and
        /// the base Convert appends HR separately. An unknown view leaves the buffer untouched.
        /// </summary>
        protected override void ConvertEEGSamples(double[] originalData, double[] convertedData, MontageOutputSetting outputSetting)
        {
            switch (outputSetting.OutputView)
            {
                case ChannelViewType.ViewA:
                    // In ViewA's mapped order, midline Fz, Cz and Pz sit at 16, 17 and 18. For
                    // example, chs[0]=12.0 and chs[16]=5.0 give output 0 = 7.0.
                    var chs = ChannelMapInfo.Map(originalData, new MontageOutputSetting { OutputView = ChannelViewType.ViewA, IncludeHR = false });
                    // Each pair is left electrode minus right electrode, so a midline channel is
                    // subtracted in one pair and subtracted from in the next.
                    convertedData[0] = chs[0] - chs[16]; // Fp1 -  Fz;
                    convertedData[1] = chs[16] - chs[1]; //  Fz - Fp2;

                    convertedData[2] = chs[10] - chs[2]; // F7 -  F3;
                    convertedData[3] = chs[2] - chs[16]; // F3 -  Fz;
                    convertedData[4] = chs[16] - chs[3]; // Fz -  F4;
                    convertedData[5] = chs[3] - chs[11]; // F4 -  F8;

                    convertedData[6] = chs[12] - chs[4]; // T3 -  C3;
                    convertedData[7] = chs[4] - chs[17]; // C3 -  Cz;
                    convertedData[8] = chs[17] - chs[5]; // Cz -  C4;
                    convertedData[9] = chs[5] - chs[13]; // C4 -  T4;

                    convertedData[10] = chs[14] - chs[6]; // T5 -  P3;
                    convertedData[11] = chs[6] - chs[18]; // P3 -  Pz;
                    convertedData[12] = chs[18] - chs[7]; // Pz -  P4;
                    convertedData[13] = chs[7] - chs[15]; // P4 -  T6;

                    // T5 and T6 appear in both the parietal and occipital rows, so the last chain
                    // wraps around through O1 and O2.
                    convertedData[14] = chs[14] - chs[8]; // T5 -  O1;
                    convertedData[15] = chs[8] - chs[9]; // O1 -  O2;
                    convertedData[16] = chs[9] - chs[15]; // O2 -  T6;
                    break;

                case ChannelViewType.ViewB:
                    // chs is declared in the ViewA section; switch sections share one scope, so
                    // later cases assign it without var.
                    chs = ChannelMapInfo.Map(originalData, new MontageOutputSetting { OutputView = ChannelViewType.ViewB, IncludeHR = false });
                    convertedData[0] = chs[0] - chs[16]; // AF3 -  Fpz;
                    convertedData[1] = chs[16] - chs[1]; //  Fpz - AF4;

                    // Outputs 2 to 6 form the FT9-to-FT10 row, and outputs 7 to 11 form the
                    // TP9-to-TP10 row. The layout's rows 1 and 2 hold five plots each to match.
                    convertedData[2] = chs[12] - chs[8]; // FT9 -  FC5;
                    convertedData[3] = chs[8] - chs[2]; // FC5 -  FC1;
                    convertedData[4] = chs[2] - chs[3]; // FC1 -  FC2;
                    convertedData[5] = chs[3] - chs[9]; // FC2 -  FC6;

                    convertedData[6] = chs[9] - chs[13]; // FC6 -  FT10;
                    convertedData[7] = chs[14] - chs[10]; // TP9 -  CP5;
                    convertedData[8] = chs[10] - chs[4]; // CP5 -  CP1;
                    convertedData[9] = chs[4] - chs[5]; // CP1 -  CP2;
                    convertedData[10] = chs[5] - chs[11]; // CP2 -  CP6;
                    convertedData[11] = chs[11] - chs[15]; // CP6 -  TP10;

                    convertedData[12] = chs[6] - chs[17]; // PO3 -  Oz;
                    convertedData[13] = chs[17] - chs[7]; // Oz -  PO4;

                    break;

                case ChannelViewType.ViewAAndB:
                    chs = ChannelMapInfo.Map(originalData, new MontageOutputSetting { OutputView = ChannelViewType.ViewAAndB, IncludeHR = false });
                    // In the combined map, the midline channels Fpz, Fz, Cz, Pz and Oz sit at 32
                    // to 36, after the side electrodes of both groups.
                    convertedData[0] = chs[0] - chs[33]; // Fp1 -  Fz;
                    convertedData[1] = chs[33] - chs[1]; //  Fz - Fp2;

                    convertedData[2] = chs[2] - chs[32]; // AF3 -  Fpz;
                    convertedData[3] = chs[32] - chs[3]; // Fpz -  AF4;

                    convertedData[4] = chs[18] - chs[4]; // F7 -  F3;
                    convertedData[5] = chs[4] - chs[33]; // F3 -  Fz;
                    convertedData[6] = chs[33] - chs[5]; // Fz -  F4;
                    convertedData[7] = chs[5] - chs[19]; // F4 -  F8;

                    convertedData[8] = chs[28] - chs[20]; // FT9 -  FC5;
                    convertedData[9] = chs[20] - chs[6]; // FC5 -  FC1;
                    convertedData[10] = chs[6] - chs[7]; // FC1 -  FC2;
                    convertedData[11] = chs[7] - chs[21]; // FC2 -  FC6;
                    convertedData[12] = chs[21] - chs[29]; // FC6 -  FT10;

                    convertedData[13] = chs[22] - chs[8]; // T3 -  C3;
                    convertedData[14] = chs[8] - chs[34]; // C3 -  Cz;
                    convertedData[15] = chs[34] - chs[9]; // Cz -  C4;
                    convertedData[16] = chs[9] - chs[23]; // C4 -  T4;

                    convertedData[17] = chs[30] - chs[24]; // TP9 -  CP5;
                    convertedData[18] = chs[24] - chs[10]; // CP5 -  CP1;
                    convertedData[19] = chs[10] - chs[11]; // CP1 -  CP2;
                    convertedData[20] = chs[11] - chs[25]; // CP2 -  CP6;
                    convertedData[21] = chs[25] - chs[31]; // CP6 -  TP10;

                    convertedData[22] = chs[26] - chs[12]; // T5 -  P3;
                    convertedData[23] = chs[12] - chs[35]; // P3 -  Pz;
                    convertedData[24] = chs[35] - chs[13]; // Pz -  P4;
                    convertedData[25] = chs[13] - chs[27]; // P4 -  T6;

                    // Outputs 26 to 29 use indexes from 14 to 36. These must stay inside the
                    // length of the array that Map returns for ViewAAndB.
                    convertedData[26] = chs[14] - chs[36]; // PO3 -  Oz;
                    convertedData[27] = chs[36] - chs[15]; // Oz -  PO4;

                    // This two-pair occipital row replaces ViewA's three-pair T5-O1, O1-O2, O2-T6
                    // chain.
                    convertedData[28] = chs[16] - chs[36]; // O1 -  Oz;
                    convertedData[29] = chs[36] - chs[17]; // Oz -  O2;
                    break;

                default:
                    break;
            }
        }

        protected override Dictionary<int, string> GetEEGLabels(MontageOutputSetting outputSetting)
        {
            // This empty dictionary is returned only when the view matches none of the three
            // below.
            var labels = new Dictionary<int, string>(); ;

            if (outputSetting.OutputView == ChannelViewType.ViewA)
            {
                // Keys skip one value between chain rows, such as 2, 7, 12 and 17 here, so the
                // keys are not output indices. Each dictionary still has exactly as many entries
                // as the view has outputs.
                labels = new Dictionary<int, string>()
                {
                    {0, "Fp1-Fz"},
                    {1, "Fz-Fp2"},
                    {3, "F7-F3"},
                    {4, "F3-Fz"},
                    {5, "Fz-F4"},
                    {6, "F4-F8"},
                    {8, "T3-C3"},
                    {9, "C3-Cz"},
                    {10, "Cz-C4"},
                    {11, "C4-T4"},
                    {13, "T5-P3"},
                    {14, "P3-Pz"},
                    {15, "Pz-P4"},
                    {16, "P4-T6"},
                    {18, "T5-O1"},
                    {19, "O1-O2"},
                    {20, "O2-T6"},
                };
            }

            if (outputSetting.OutputView == ChannelViewType.ViewB)
            {
                labels = new Dictionary<int, string>()
                {
                    {0, "AF3-Fpz"},
                    {1, "Fpz-AF4"},
                    {3, "FT9-FC5"},
                    {4, "FC5-FC1"},
                    {5, "FC1-FC2"},
                    {6, "FC2-FC6"},
                    {7, "FC6-FT10"},
                    {9, "TP9-CP5"},
                    {10, "CP5-CP1"},
                    {11, "CP1-CP2"},
                    {12, "CP2-CP6"},
                    {13, "CP6-TP10"},
                    {15, "PO3-Oz"},
                    {16, "Oz-PO4"},
                };
            }

            if (outputSetting.OutputView == ChannelViewType.ViewAAndB)
            {
                labels = new Dictionary<int, string>()
                {
                    {0, "Fp1-Fz"},
                    {1, "Fz-Fp2"},

                    {3, "AF3-Fpz"},
                    {4, "Fpz-AF4"},

                    {6, "F7-F3"},
                    {7, "F3-Fz"},
                    {8, "Fz-F4"},
                    {9, "F4-F8"},

                    {11, "FT9-FC5"},
                    {12, "FC5-FC1"},
                    {13, "FC1-FC2"},
                    {14, "FC2-FC6"},
                    {15, "FC6-FT10"},

                    {17, "T3-C3"},
                    {18, "C3-Cz"},
                    {19, "Cz-C4"},
                    {20, "C4-T4"},

                    {22, "TP9-CP5"},
                    {23, "CP5-CP1"},
                    {24, "CP1-CP2"},
                    {25, "CP2-CP6"},
                    {26, "CP6-TP10"},

                    {28, "T5-P3"},
                    {29, "P3-Pz"},
                    {30, "Pz-P4"},
                    {31, "P4-T6"},

                    {33, "PO3-Oz"},
                    {34, "Oz-PO4"},

                    {36, "O1-Oz"},
                    {37, "Oz-O2"},
                    
                };
            }

            if (outputSetting.IncludeHR)
            {
                // HR goes two keys past the largest, keeping the gap pattern: ViewA max 20 gives
                // 22, and ViewAAndB max 37 gives 39. If the dictionary is empty, Keys.Max() throws
                // InvalidOperationException.
                labels.Add(labels.Keys.Max() + 2, "HR");
            }

            return labels;
        }

        public override MultiGraphSubplotInfo GetSubPlotLocations(ChannelViewType viewType)
        {
            // ViewAAndB has 30 outputs, more than either cap's grid holds, so it gets the plain grid
            // with one cell for each output channel, in output order.
            if (viewType == ChannelViewType.ViewAAndB)
            {
                return MultiGraphSubplotInfo.GetDefault1020SubPlotInfo(viewType, GetEEGOutputChannelCount(new MontageOutputSetting { OutputView = viewType }));
            }

            // Each coordinate row is {row, rowSpan, column, columnSpan}, one row per output index
            // in output order.
            int[,] subplotCoordinates;
            int numOfRows, numOfCols;

            if (viewType == ChannelViewType.ViewA)
            {
                // The grid is 5 by 8, and every plot spans two columns. Row 0's two frontal pairs
                // start at columns 2 and 4 to sit in the centre. Row 4's three occipital plots
                // start at 1, 3 and 5, which shifts them half a plot.
                subplotCoordinates = new int[,] {
                {0, 1, 2 , 2}, {0, 1, 4 ,2},

                {1,1,0,2}, {1,1,2,2},  {1,1,4,2}, {1,1,6,2},

                {2,1,0,2}, {2,1,2,2},  {2,1,4,2}, {2,1,6,2},

                {3,1,0,2}, {3,1,2,2},  {3,1,4,2}, {3,1,6,2},

                {4,1,1,2}, {4,1,3,2},  {4,1,5,2},
                };

                numOfCols = 8;
                numOfRows = 5;
            }
            else
            {
                // The grid is 4 by 10. Rows 1 and 2 hold five plots at columns 0 to 8, and rows 0
                // and 3 hold two centred plots at columns 3 and 5.
                subplotCoordinates = new int[,] {
                {0, 1, 3 ,2 }, {0, 1,5,2},

                {1,1,0,2}, {1,1,2,2},  {1,1,4,2}, {1,1,6,2}, {1,1,8,2},

                {2,1,0,2}, {2,1,2,2},  {2,1,4,2}, {2,1,6,2}, {2,1,8,2},

                {3,1,3,2}, {3,1,5,2}, };

                numOfCols = 10;
                numOfRows = 4;
            }

            // Any view other than ViewA and ViewAAndB, including HR, gets the ViewB layout.
            var info = new MultiGraphSubplotInfo
            {
                NumberOfRows = numOfRows,
                NumberOfColumns = numOfCols,
                SubPlotCoordinates = SubPlotCoordinate.CreateSubplotList(subplotCoordinates)
            };

            return info;
        }
    }
}
