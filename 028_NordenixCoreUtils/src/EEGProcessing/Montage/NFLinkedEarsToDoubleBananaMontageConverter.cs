using Nordenix.Common.CascadeProcessing;
using System.Collections.Generic;

namespace Nordenix.CoreUtils.EEGProcessing.Montage
{
    public class NFLinkedEarsToDoubleBananaMontageConverter : NFLinkedEarsToAnteriorPosteriorBipolarMontageConverter
    {
        public NFLinkedEarsToDoubleBananaMontageConverter(NFChannelMapInfo channelMapInfo)
            : base(channelMapInfo)
        {
        }
        
        /// <summary>
        /// Each output value is the difference of two mapped inputs. Because both inputs are
        /// recorded against the same linked-ears reference, the reference cancels: (A - R) - (B -
        /// R) = A - B. For example, with A = 12 and B = 5 against the reference, the output is 7
        /// whatever R was. convertedData must hold at least 18 values for ViewA, 22 for
        /// ViewB and 38 for any other view. Entries past those counts are left unchanged.
        /// </summary>
        protected override void ConvertEEGSamples(double[] originalData, double[] convertedData, MontageOutputSetting outputSetting)
        {                        
            // This map is always built with the ViewA view and without HR, whatever
            // outputSetting asks for. Every branch below reads its electrode order from it, so the
            // indices stay fixed even when the requested view differs. The largest index read is
            // 18, so the map must return at least 19 values.
            double[] signalEquivalence = ChannelMapInfo.Map(originalData, 
                                                            new MontageOutputSetting()
                                                            {
                                                               OutputView = ChannelViewType.ViewA,
                                                               IncludeHR = false,
                                                            });
            // Only ViewA and ViewB have their own case. Every other view, including
            // any added later, falls to the default case and gets the mixed layout.
            switch (outputSetting.OutputView)
            {
                case ChannelViewType.ViewA:
                    {    
                        // left temporal chain for top and bottom two groups                        
                        convertedData[0] = signalEquivalence[0] - signalEquivalence[10];
                        // Neighbouring pairs share an electrode, so each chain telescopes. The sum
                        // of outputs 0 to 3 equals signalEquivalence[0] - signalEquivalence[8].
                        // For example, inputs 40, 30, 25, 10 and 4 give 10, 5, 15 and 6, which
                        // total 36 = 40 - 4. Changing one shared index breaks this for the whole
                        // chain.
                        convertedData[1] = signalEquivalence[10] - signalEquivalence[12];
                        convertedData[2] = signalEquivalence[12] - signalEquivalence[14];
                        convertedData[3] = signalEquivalence[14] - signalEquivalence[8];

                        // right temporal chain for top and bottom two groups                                               
                        convertedData[4] = signalEquivalence[1] - signalEquivalence[11];
                        // Same pattern as the left chain, using the odd indices for the other
                        // side. Like the left chain, it ends at index 9 rather than 8.
                        convertedData[5] = signalEquivalence[11] - signalEquivalence[13];
                        convertedData[6] = signalEquivalence[13] - signalEquivalence[15];
                        convertedData[7] = signalEquivalence[15] - signalEquivalence[9];

                        //left parasagittal chain
                        convertedData[8] = signalEquivalence[0] - signalEquivalence[2];
                        // The parasagittal chains start from the same first electrode as the
                        // temporal chains (0 on this side, 1 on the other) and end on the same
                        // last one (8, or 9). Both chains therefore telescope to the same overall
                        // difference.
                        convertedData[9] = signalEquivalence[2] - signalEquivalence[4];
                        convertedData[10] = signalEquivalence[4] - signalEquivalence[6];                        
                        convertedData[11] = signalEquivalence[6] - signalEquivalence[8];
                        
                        //right parasagittal chain
                        convertedData[12] = signalEquivalence[1] - signalEquivalence[3];
                        convertedData[13] = signalEquivalence[3] - signalEquivalence[5];
                        convertedData[14] = signalEquivalence[5] - signalEquivalence[7];
                        convertedData[15] = signalEquivalence[7] - signalEquivalence[9];

                        //Central chain
                        convertedData[16] = signalEquivalence[16] - signalEquivalence[17];
                        // The central chain has only two links and uses indices 16 to 18, which no
                        // other chain touches.
                        convertedData[17] = signalEquivalence[17] - signalEquivalence[18];
                    }
                    break;
                // ViewB needs a second map built with the ViewB layout. Its
                // largest index read is 17, so it must return at least 18 values.
                // signalEquivalence is still kept, because the septal links below read the midline
                // inputs from it.
                case ChannelViewType.ViewB:
                    {
                        // Extra configuration data. It has the same data as linked ears.
                        double[] extraData = ChannelMapInfo.Map(originalData,
                                                            new MontageOutputSetting()
                                                            {
                                                                OutputView = ChannelViewType.ViewB,
                                                                IncludeHR = false,
                                                            });

                        // Row One
                        convertedData[0] = extraData[12] - extraData[14]; // LF7-RF7
                         // These two outputs pair indices 12 with 14 and 13 with 15. They do not
                         // chain into each other, so each one stands alone.
                         convertedData[1] = extraData[13] - extraData[15]; // RF7-LF8

                        // Row two
                        convertedData[2] = extraData[16] - extraData[0];  // F3-LF7
                        // Outputs 2 to 6 telescope from extraData[16] to extraData[17], the same
                        // start and end as the row below.
                        convertedData[3] = extraData[0] - extraData[8];   // LF7-RT7
                        convertedData[4] = extraData[8] - extraData[10];  // RT7-C3
                        convertedData[5] = extraData[10] - extraData[6];  // C3-RT8
                        convertedData[6] = extraData[6] - extraData[17];  // RT8-CZ

                        // Row three
                        convertedData[7] = extraData[16] - extraData[1]; // F3-RF8
                        // This row mirrors the one above on the odd indices and shares its
                        // endpoints 16 and 17.
                        convertedData[8] = extraData[1] - extraData[9];  // RF8-LT7
                        convertedData[9] = extraData[9] - extraData[11]; // LT7-C4
                        convertedData[10] = extraData[11] - extraData[7];// C4-LT8
                        convertedData[11] = extraData[7] - extraData[17];// LT8-CZ

                        // EO Channels
                         convertedData[12] = extraData[0] - extraData[2]; // LF7-LMID
                         // This chain starts at extraData[0] and ends at extraData[6], so it joins
                         // the endpoints already used by row two. The chain that follows does the
                         // same with 1 and 7.
                         convertedData[13] = extraData[2] - extraData[4]; // LMID-LP
                         convertedData[14] = extraData[4] - extraData[6]; // LP-RT8

                         convertedData[15] = extraData[1] - extraData[3]; // RF7-RMID
                         convertedData[16] = extraData[3] - extraData[5]; // RMID-RP
                         convertedData[17] = extraData[5] - extraData[7]; // RP-LT8

                        // Septal channel
                        convertedData[18] = extraData[16] - signalEquivalence[16]; // F3-MF1
                        // The septal chain moves from extraData to signalEquivalence and back
                        // again. Its four links still telescope, to extraData[16] - extraData[17].
                        // Both maps must therefore describe the same recording, which is why both
                        // are built from the same originalData.
                        convertedData[19] = signalEquivalence[16] - signalEquivalence[17]; // MF1-MCENT
                        convertedData[20] = signalEquivalence[17] - signalEquivalence[18]; // MCENT-MCZ
                        convertedData[21] = signalEquivalence[18] - extraData[17]; // MCZ-CZ
                    }
                    break;
                // The mixed layout interleaves ViewB rows (taken from extraData) with
                // ViewA rows (taken from signalEquivalence). The output order here decides
                // which values the plot positions and labels refer to.
                default:
                    {
                        // Extra configuration data. It has the same data as linked ears.
                        double[] extraData = ChannelMapInfo.Map(originalData,
                                                            new MontageOutputSetting()
                                                            {
                                                                OutputView = ChannelViewType.ViewB,
                                                                IncludeHR = false,
                                                            });
                        // DB - Superior view
                        // Row One
                        convertedData[0] = extraData[12] - extraData[14]; // LF7-RF7
                        // Outputs 0 and 1 are the same as in the ViewB case. From output 2
                        // on, the indices move because the conventional temporal rows are
                        // inserted.
                        convertedData[1] = extraData[13] - extraData[15]; // RF7-LF8

                        // Row two
                        convertedData[2] = signalEquivalence[0] - signalEquivalence[10];   // FP1-F7
                        convertedData[3] = signalEquivalence[10] - signalEquivalence[12];   // F7-T3
                        convertedData[4] = signalEquivalence[12] - signalEquivalence[14];   // T3-T5
                        convertedData[5] = signalEquivalence[14] - signalEquivalence[8];   // T5-O1

                        // Row three
                        convertedData[6] = signalEquivalence[1] - signalEquivalence[11];   // FP2-F8
                        convertedData[7] = signalEquivalence[11] - signalEquivalence[13];   // F8-T4
                        convertedData[8] = signalEquivalence[13] - signalEquivalence[15];   // T4-T6
                        convertedData[9] = signalEquivalence[15] - signalEquivalence[9];   // T6-O2

                        // Row four
                        convertedData[10] = extraData[16] - extraData[0];  // F3-LF7
                        convertedData[11] = extraData[0] - extraData[8];   // LF7-RT7
                        convertedData[12] = extraData[8] - extraData[10];  // RT7-C3
                        convertedData[13] = extraData[10] - extraData[6];  // C3-RT8
                        convertedData[14] = extraData[6] - extraData[17];  // RT8-CZ

                        // Row five
                        convertedData[15] = extraData[16] - extraData[1]; // F3-RF8
                        convertedData[16] = extraData[1] - extraData[9];  // RF8-LT7
                        convertedData[17] = extraData[9] - extraData[11]; // LT7-C4
                        convertedData[18] = extraData[11] - extraData[7];// C4-LT8
                        convertedData[19] = extraData[7] - extraData[17];// LT8-CZ

                        // Row six
                        convertedData[20] = signalEquivalence[0] - signalEquivalence[2]; // Fp1-F3
                        convertedData[21] = signalEquivalence[2] - signalEquivalence[4]; // F3-C3
                        convertedData[22] = signalEquivalence[4] - signalEquivalence[6]; // C3-P3
                        convertedData[23] = signalEquivalence[6] - signalEquivalence[8]; // P3-O1

                        // Row seven
                        convertedData[24] = signalEquivalence[1] - signalEquivalence[3]; // Fp2-F4
                        convertedData[25] = signalEquivalence[3] - signalEquivalence[5]; // F4-C4
                        convertedData[26] = signalEquivalence[5] - signalEquivalence[7]; // C4-P4
                        convertedData[27] = signalEquivalence[7] - signalEquivalence[9]; // P4-O2

                        // Row eight
                        convertedData[28] = extraData[0] - extraData[2]; // LF7-LMID
                        convertedData[29] = extraData[2] - extraData[4]; // LMID-LP
                        convertedData[30] = extraData[4] - extraData[6]; // LP-RT8

                        convertedData[31] = extraData[1] - extraData[3]; // RF7-RMID
                        convertedData[32] = extraData[3] - extraData[5]; // RMID-RP
                        convertedData[33] = extraData[5] - extraData[7]; // RP-LT8

                        // Row nine
                        convertedData[34] = extraData[16] - signalEquivalence[16]; // F3-MF1
                        convertedData[35] = signalEquivalence[16] - signalEquivalence[17]; // MF1-MCENT
                        convertedData[36] = signalEquivalence[17] - signalEquivalence[18]; // MCENT-MCZ
                        convertedData[37] = signalEquivalence[18] - extraData[17]; // MCZ-CZ
                    }
                    break;
            }            
        }

        /// <summary>
        /// The keys are positions in the plot, not output indices, so they skip values. A view
        /// other than ViewA or ViewB gets the mixed-montage labels.
        /// </summary>
        protected override Dictionary<int, string> GetEEGLabels(MontageOutputSetting outputSetting)
        {
            if(outputSetting.OutputView == ChannelViewType.ViewA)
            {
                // conventional double banana
                return new Dictionary<int, string>()
                {
                    {0, "Fp1-F7"},
                    {1, "F7-T3"},
                    {2, "T3-T5"},
                    {3, "T5-O1"},
                    {5, "Fp2-F8"},
                    {6, "F8-T4"},
                    {7, "T4-T6"},
                    {8, "T6-O2" },
                    {10, "Fp1-F3"},
                    {11, "F3-C3"},
                    {12, "C3-P3"},
                    {13, "P3-O1" },
                    {15, "Fp2-F4"},
                    {16, "F4-C4"},
                    {17, "C4-P4"},
                    {18, "P4-O2" },
                    {20, "Fz-Cz"},
                    {21, "Cz-Pz"},
                };
            }

            // Any view other than ViewA or ViewB falls through to the mixed labels
            // after this block, so ViewAAndB also receives them here.
            if (outputSetting.OutputView == ChannelViewType.ViewB)
            {
                // superior view double banana
                return new Dictionary<int, string>()
                {
                    {0, "FT9-TP9"},
                    {2, "FT10-TP10"},
                    {4, "Fpz-AF3"},
                    {5, "AF3-FC5"},
                    {6, "FC5-CP5"},
                    {7, "CP5-PO3"},
                    {8, "PO3-Oz"},
                    {10, "Fpz-AF4"},
                    {11, "AF4-FC6"},
                    {12, "FC6-CP6"},
                    {13, "CP6-PO4"},
                    {14, "PO4-Oz"},
                    {16, "AF3-FC1"},
                    {17, "FC1-CP1"},
                    {18, "CP1-PO3"},
                    {20, "AF4-FC2"},
                    {21, "FC2-CP2"},
                    {22, "CP2-PO4"},
                    {24, "Fpz-Fz"},
                    {25, "Fz-Cz"},
                    {26, "Cz-Pz"},
                    {27, "Pz-Oz"},
                };
            }

            // double banana mixed montage
            return new Dictionary<int, string>()
                {
                    {0, "FT9-TP9"},
                    {2, "FT10-TP10"},
                    {4, "Fp1-F7"},
                    {5, "F7-T3"},
                    {6, "T3-T5"},
                    {7, "T5-O1"},

                    {9, "Fp2-F8"},
                    {10, "F8-T4"},
                    {11, "T4-T6"},
                    {12, "T6-O2" },
                    {14, "Fpz-AF3"},
                    {15, "AF3-FC5"},
                    {16, "FC5-CP5"},
                    {17, "CP5-PO3" },
                    {18, "PO3-Oz" },

                    {20, "Fpz-AF4"},
                    {21, "AF4-FC6"},
                    {22, "FC6-CP6"},
                    {23, "CP6-PO4" },
                    {24, "PO4-Oz" },

                    {26, "Fp1-F3"},
                    {27, "F3-C3"},
                    {28, "C3-P3"},
                    {29, "P3-O1" },
                    {31, "Fp2-F4"},
                    {32, "F4-C4"},
                    {33, "C4-P4"},
                    {34, "P4-O2" },
                    {36, "AF3-FC1"},
                    {37, "FC1-CP1"},
                    {38, "CP1-PO3" },
                    {40, "AF4-FC2"},
                    {41, "FC2-CP2"},
                    {42, "CP2-PO4" },
                    {44, "Fpz-Fz"},
                    {45, "Fz-Cz"},
                    {46, "Cz-Pz"},
                    {47, "Pz-Oz"},
                };
        }

        /// <summary>
        /// Each row of a coordinate table describes one plot, taken in the order of the rows. In
        /// every table the first value stays below NumberOfRows and the third stays below
        /// NumberOfColumns. Adding an output channel without adding a row here leaves that channel
        /// with no plot position.
        /// </summary>
        public override MultiGraphSubplotInfo GetSubPlotLocations(ChannelViewType viewType)
        {
            // ViewAAndB writes the 38 values of the mixed montage, more than any grid below
            // holds, so it gets the plain grid with one cell for each output channel, in output
            // order.
            if (viewType == ChannelViewType.ViewAAndB)
            {
                return MultiGraphSubplotInfo.GetDefault1020SubPlotInfo(viewType, GetEEGOutputChannelCount(new MontageOutputSetting { OutputView = viewType }));
            }
            // The 18 rows match the 18 values written by the ViewA conversion. The third value
            // separates the chains: 0 and 4 for the temporal chains, 1 and 3 for the parasagittal
            // chains, and 2 for the central chain.
            if (viewType == ChannelViewType.ViewA)
            {
                // conventional double banana
                int[,] subPlotCoordinates = {           {0, 1, 0, 1},
                                                        {1, 1, 0, 1},
                                                        {2, 1, 0, 1},
                                                        {3, 1, 0, 1},

                                                        {0, 1, 4, 1},
                                                        {1, 1, 4, 1},
                                                        {2, 1, 4, 1},
                                                        {3, 1, 4, 1},

                                                        {0, 1, 1, 1},
                                                        {1, 1, 1, 1},
                                                        {2, 1, 1, 1},
                                                        {3, 1, 1, 1},

                                                        {0, 1, 3, 1},
                                                        {1, 1, 3, 1},
                                                        {2, 1, 3, 1},
                                                        {3, 1, 3, 1},

                                                        {1, 1, 2, 1},
                                                        {2, 1, 2, 1},
                                                    };
                // Four rows and five columns fit the first values 0–3 and the third values 0–4
                // used above.
                return new MultiGraphSubplotInfo()
                {
                    NumberOfRows = 4,
                    NumberOfColumns = 5,
                    SubPlotCoordinates = SubPlotCoordinate.CreateSubplotList(subPlotCoordinates)
                };
            }
            // The ViewB table has 22 rows, matching the 22 values that conversion writes.
            // The third values run from 0 to 6, which fits the 7 columns.
            if (viewType == ChannelViewType.ViewB)
            {
                // Superior view - need 5 rows and 7 columns.
                int[,] subPlotCoordinates = {
                                                // Row 1
                                                {2, 1, 0, 1}, 
                                                {2, 1, 6, 1},

                                                // Row 2
                                                
                                                {0, 1, 1, 1},
                                                {1, 1, 1, 1},
                                                {2, 1, 1, 1},
                                                {3, 1, 1, 1},
                                                {4, 1, 1, 1},

                                                // Row 3
                                                {0, 1, 5, 1},
                                                {1, 1, 5, 1},
                                                {2, 1, 5, 1},
                                                {3, 1, 5, 1},
                                                {4, 1, 5, 1},

                                                // Row 4
                                                {1, 1, 2, 1},
                                                {2, 1, 2, 1},
                                                {3, 1, 2, 1},

                                                // Row 5
                                                {1, 1, 4, 1},
                                                {2, 1, 4, 1},
                                                {3, 1, 4, 1},

                                                // Row 6
                                                {0, 1, 3, 1},
                                                {1, 1, 3, 1},
                                                {2, 1, 3, 1},
                                                {3, 1, 3, 1},
                                            };

                // Both non-conventional branches report the same 5 x 7 grid, so their coordinate
                // tables must stay within first value 0–4 and third value 0–6.
                return new MultiGraphSubplotInfo()
                {
                    NumberOfRows = 5,
                    NumberOfColumns = 7,
                    SubPlotCoordinates = SubPlotCoordinate.CreateSubplotList(subPlotCoordinates)
                };
            }
            else
            {
                // Double banana - 5 rows and 7 columns
                int[,] subPlotCoordinates = {
                                                // Row 1
                                                {2, 1, 0, 1},
                                                {2, 1, 6, 1},

                                                // Row 2
                                                {0, 1, 1, 1},
                                                {1, 1, 1, 1},
                                                {2, 1, 1, 1},
                                                {3, 1, 1, 1},
                                                {4, 1, 1, 1},

                                                // Row 3
                                                {0, 1, 5, 1},
                                                {1, 1, 5, 1},
                                                {2, 1, 5, 1},
                                                {3, 1, 5, 1},
                                                {4, 1, 5, 1},

                                                // Row 4
                                                {1, 1, 2, 1},
                                                {2, 1, 2, 1},
                                                {3, 1, 2, 1},
                       
                                                // Row 5
                                                {1, 1, 4, 1},
                                                {2, 1, 4, 1},
                                                {3, 1, 4, 1},

                                                // Row 6
                                                {0, 1, 3, 1},
                                                {1, 1, 3, 1},
                                                {2, 1, 3, 1},
                                                {3, 1, 3, 1},
                                            };

                // The table for this branch has the same entries as the ViewB table, and
                // any view other than those handled above reaches it.
                return new MultiGraphSubplotInfo()
                {
                    NumberOfRows = 5,
                    NumberOfColumns = 7,
                    SubPlotCoordinates = SubPlotCoordinate.CreateSubplotList(subPlotCoordinates)
                };

            }            
        }
    }
}
