/*
 * Maps flat channel arrays onto three electrode views and converts ViewAAndB data into the rows a
 * given montage needs. Channel positions come either from a fixed factory or from a list of names.
 * The names are matched against three predefined groups, with separate exact searches for channels
 * named HR and HRB. The Map overloads choose an index array through GetMap, optionally with the HR
 * position appended, and hand it to VectorHelper or ListHelper. The static GetViewFromView
 * overloads need no instance. Two bipolar montages build their rows by hand, some as sums of input
 * rows, and the rest copy rows listed in a per-montage table.
 */
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Common.CascadeProcessing.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nordenix.Common.CascadeProcessing
{
    public class NFChannelMapInfo
    {
        /// <summary>
        /// Position of the channel named HR in the source list, or -1 when absent; the WithHR maps
        /// throw while it is negative.
        /// </summary>
        public int HRChannelIndex { get; private set; }
        /// <summary>
        /// Position of the channel named HRB, or -1 when absent.
        /// </summary>
        public int HRBChannelIndex { get; private set; }
        /// <summary>
        /// Source positions of each channel in the view, or null when the group wasn't found;
        /// Map18B and Map37 follow the same rule.
        /// </summary>
        public int[] Map19A { get; private set; }
        public int[] Map18B { get; private set; }
        public int[] Map37 { get; private set; }

        /// <summary>
        /// This table and the four after it are row-index lists into ViewAAndB data, chosen by
        /// GetViewMapForMontageType. Their lengths, 19, 18, 18, 10 and 17, set the number of output
        /// rows. Every index must be below the input's row count.
        /// </summary>
        private static readonly int[] _viewAB2AMap = new[]
        {
            0, 1, 4, 5, 8, 9, 12, 13, 16, 17, 18, 19, 22, 23, 26, 27,
            33, 34, 35
        };

        // anterior samples
        private static readonly int[] _viewAB2AMapAnterior = new[]
        {
            1, 2, 3, 4, 10, 11, 12, 13, 18, 19, 24, 25, 26, 27, 33, 34, 35, 36
        };

        // double banana samples
        private static readonly int[] _viewAB2AMapDoubleBanana = new[]
        {
            2, 3, 4, 5, 6, 7, 8, 9, 20, 21, 22, 23, 24, 25, 26, 27, 35, 36
        };

        // circumferential samples
        private static readonly int[] _viewAB2AMapCircumferencial = new[]
        {
            0, 1, 2, 4, 6, 7, 9, 10, 12, 14
        };

        // transverse Bipolar montage
        private static readonly int[] _viewAB2AMapTransverse = new[]
        {
            0, 1, 4, 5, 6, 7, 13, 14, 15, 16, 22, 23, 24, 25, 28, 29, 30
        };

        /// <summary>
        /// Fixed single-source layout: HR at position 19 and Map19A from ArrayHelpers.RangeInt(0,
        /// 19). Map18B and Map37 stay null and HRBChannelIndex keeps the int default 0, so ViewB
        /// and ViewAAndB have no map.
        /// </summary>
        public static NFChannelMapInfo FactoryQ21SingleSource()
        {
            var mapInfo = new NFChannelMapInfo
            {
                HRChannelIndex = 19,
                Map19A = ArrayHelpers.RangeInt(0, 19)
            };

            return mapInfo;
        }

        /// <summary>
        /// Runs StringHelper.Find once per group. Each map is kept only when its search reports
        /// success, so a partly matched group still ends up null.
        /// </summary>
        public static NFChannelMapInfo FromChannelNameList(List<string> channelNameList, bool isDefault = false)
        {
            // Called on the same list that every later search reads, before any of them.
            ChannelMapHelper.ReplaceChannelNames(channelNameList);
            bool isMap19AfromList = StringHelper.Find(channelNameList, EEG1020Helper.NordenixChannelNames19, out int[] map19A, false);
            bool isMap18BfromList = StringHelper.Find(channelNameList, EEG1020Helper.NordenixChannelNamesGroupB, out int[] map18B, false);
            bool isMap37fromList = StringHelper.Find(channelNameList, EEG1020Helper.NordenixChannelNames37, out int[] map37, false);

            int hrChannelIndex = -1;
            int hrBChannelIndex = -1;
            // isDefault skips the name scan and sets HR to 19 and HRB to 39, whatever the list
            // holds.
            if (isDefault)
            {
                hrChannelIndex = 19;
                hrBChannelIndex = 39;
            }
            else
            {
                // This is an exact, case-insensitive match, unlike the substring test in
                // LSLChannelMapInfo, so "HRB" never counts as "HR". There is no break, so a
                // repeated name leaves its last position. Example: [Fp1, HR, HRB] gives HR 1 and
                // HRB 2; a list with neither leaves both at -1.
                for (int i = 0; i < channelNameList.Count; i++)
                {
                    if (channelNameList[i].ToLower().Equals("HR".ToLower()))
                    {
                        hrChannelIndex = i;
                    }

                    if (channelNameList[i].ToLower().Equals("HRB".ToLower()))
                    {
                        hrBChannelIndex = i;
                    }
                }
            }

            var mapInfo = new NFChannelMapInfo
            {
                Map19A = isMap19AfromList ? map19A : null,
                Map18B = isMap18BfromList ? map18B : null,
                Map37 = isMap37fromList ? map37 : null,
                HRChannelIndex = hrChannelIndex,
                HRBChannelIndex = hrBChannelIndex
            };

            return mapInfo;
        }

        private int[] _map19AWithHR;
        /// <summary>
        /// Built once and cached: Map19A's positions followed by HRChannelIndex. Example: Map19A
        /// {3, 7} and HR 9 give {3, 7, 9}. The maps are assigned only while an instance is created,
        /// so the cache can't go stale. Throws while HRChannelIndex is negative.
        /// </summary>
        private int[] Map19AWithHR
        {
            get
            {
                if (HRChannelIndex < 0)
                {
                    throw new Exception("No HR Channel");
                }

                if (_map19AWithHR != null)
                {
                    return _map19AWithHR;
                }

                _map19AWithHR = new int[Map19A.Length + 1];
                for (int i = 0; i < Map19A.Length; i++)
                {
                    _map19AWithHR[i] = Map19A[i];
                }

                _map19AWithHR[Map19A.Length] = HRChannelIndex;

                return _map19AWithHR;
            }
        }

        private int[] _map18BWithHR;
        /// <summary>
        /// Same construction as Map19AWithHR, over Map18B.
        /// </summary>
        private int[] Map18BWithHR
        {
            get
            {
                if (HRChannelIndex < 0)
                {
                    throw new Exception("No HR Channel");
                }

                if (_map18BWithHR != null)
                {
                    return _map18BWithHR;
                }

                _map18BWithHR = new int[Map18B.Length + 1];
                for (int i = 0; i < Map18B.Length; i++)
                {
                    _map18BWithHR[i] = Map18B[i];
                }

                _map18BWithHR[Map18B.Length] = HRChannelIndex;

                return _map18BWithHR;
            }
        }

        private int[] _map37WithHR;
        /// <summary>
        /// Same construction as Map19AWithHR, over Map37.
        /// </summary>
        private int[] Map37WithHR
        {
            get
            {
                if (HRChannelIndex < 0)
                {
                    throw new Exception("No HR Channel");
                }

                if (_map37WithHR != null)
                {
                    return _map37WithHR;
                }

                _map37WithHR = new int[Map37.Length + 1];
                for (int i = 0; i < Map37.Length; i++)
                {
                    _map37WithHR[i] = Map37[i];
                }

                _map37WithHR[Map37.Length] = HRChannelIndex;

                return _map37WithHR;
            }
        }

        /// <summary>
        /// Unlike LSLChannelMapInfo.GetMap, this doesn't check that an HR channel exists before
        /// honouring IncludeHR. Asking for HR without one throws from the WithHR property. Without
        /// IncludeHR the stored map is returned, null when its group wasn't found. Any other view
        /// value reaches the final throw.
        /// </summary>
        private int[] GetMap(MontageOutputSetting outputSetting)
        {
            switch (outputSetting.OutputView)
            {
                case ChannelViewType.ViewA:
                    return outputSetting.IncludeHR ? Map19AWithHR : Map19A;
                case ChannelViewType.ViewB:
                    return outputSetting.IncludeHR ? Map18BWithHR : Map18B;
                case ChannelViewType.ViewAAndB:
                    return outputSetting.IncludeHR ? Map37WithHR : Map37;
            }

            throw new Exception();
        }

        /// <summary>
        /// Public form of the selection above, wrapping the arguments in a MontageOutputSetting.
        /// </summary>
        public int[] GetMap(ChannelViewType viewType, bool includeHR)
        {
            return GetMap(new MontageOutputSetting() { OutputView = viewType, IncludeHR = includeHR});
        }


        /// <summary>
        /// Picks one value per map entry out of a flat per-channel array through
        /// VectorHelper.GetMappedVector.
        /// </summary>
        public double[] Map(double[] data, MontageOutputSetting outputSetting)
        {
            int[] map = GetMap(outputSetting);
            return VectorHelper.GetMappedVector(data, map);
        }

        /// <summary>
        /// Same selection on multi-channel data; a view without a map returns null instead of
        /// calling VectorHelper.
        /// </summary>
        public double[][] Map(double[][] data, MontageOutputSetting outputSetting)
        {
            int[] map = GetMap(outputSetting);
            if (map == null)
            {
                return null;
            }

            return VectorHelper.GetMappedVector(data, map);
        }

        /// <summary>
        /// List form; ListHelper.GetMapped does the selection, and a view without a map returns
        /// null.
        /// </summary>
        public List<double[]> Map(List<double[]> data, MontageOutputSetting outputSetting)
        {
            int[] map = GetMap(outputSetting);
            if (map == null)
            {
                return null;
            }

            return ListHelper.GetMapped(data, map);
        }

        /// <summary>
        /// Six referential montages share one table, and each bipolar montage has its own. Any
        /// montage not listed throws. The static arrays themselves are returned, so writing into
        /// one would change the table for every later call.
        /// </summary>
        public static  int[] GetViewMapForMontageType(MontageType montageType)
        {
            switch (montageType)
            {
                    case Settings.MontageType.LinkedEars:
                    case Settings.MontageType.AverageReference:
                    case Settings.MontageType.AverageReference1:
                    case Settings.MontageType.AverageReference2:
                    case Settings.MontageType.CzReferentialMontage:
                    case Settings.MontageType.LaplacianMontage:

                    return _viewAB2AMap;
                    case Settings.MontageType.AnteriorPosteriorBipolarMontage:
                    return _viewAB2AMapAnterior;
                    case Settings.MontageType.DoubleBananaMontage:
                    return _viewAB2AMapDoubleBanana;
                    case Settings.MontageType.CircumferenceBipolarMontage:
                    return _viewAB2AMapCircumferencial;
                case Settings.MontageType.TransverseBipolarMontage:
                    return _viewAB2AMapTransverse;
            }

            throw  new Exception("View map for montage type is not defined.");
        }

        /// <summary>
        /// Returns the input itself when the views match. Otherwise only ViewAAndB input is
        /// accepted, and ViewB as output throws. Rows are indexed by the first dimension and
        /// samples by the second.
        /// </summary>
        public static double[,] GetViewFromView(double[,] data, ChannelViewType inputView, ChannelViewType outputView, MontageType montageType) 
        {
            if (inputView == outputView)
            {
                return data;
            }

            if (inputView != ChannelViewType.ViewAAndB)
            {
                throw new Exception("Can not convert " + inputView.ToString() + ", to " + outputView.ToString());
            }
            if (outputView ==  ChannelViewType.ViewB)
            {
                throw new Exception("Why do you need to convert from ViewAB to ViewB?");
            }

            var samples = data.GetLength(1);

            // a special handling for circumferential montage
            if (montageType == Settings.MontageType.CircumferenceBipolarMontage)
            {
                // Ten output rows: six are sums of two input rows, such as row 2 = rows 2 + 3 and
                // row 0 = rows 15 + 0, and four are straight copies.
                var outputData = new double[10, samples];
                for (var i = 0; i < samples; i++)
                {
                    outputData[0, i] = data[15, i] + data[0, i];
                    outputData[1, i] = data[1, i];
                    outputData[2, i] = data[2, i] + data[3, i];
                    outputData[3, i] = data[4, i] + data[5, i];
                    outputData[4, i] = data[6, i];
                    outputData[5, i] = data[7, i] + data[8, i];
                    outputData[6, i] = data[9, i];
                    outputData[7, i] = data[10, i] + data[11, i];
                    outputData[8, i] = data[12, i] + data[13, i];
                    outputData[9, i] = data[14, i];
                }
                return outputData;
            }

            // a special handling for transverse montage
            if (montageType == Settings.MontageType.TransverseBipolarMontage)
            {
                // Seventeen output rows: fourteen are copied from single input rows, and rows 14
                // to 16 combine two or three input rows as the trailing notes show. Example for
                // one sample: inputs 22, 23 and 26 holding 5, 4 and 2 give row 14 = 5 + 4 - 2 = 7.
                var outputData = new double[17, samples];
                for (var i = 0; i < samples; i++)
                {
                    outputData[0, i] = data[0, i];    // EEG00:Fp1-F3
                    outputData[1, i] = data[1, i];    // EEG01:Fp2-F4  
                    outputData[2, i] = data[4, i];    // EEG04:F7-F3
                    outputData[3, i] = data[5, i];    // EEG05:F8-F4
                    outputData[4, i] = data[6, i];    // EEG06:F7-T3  
                    outputData[5, i] = data[7, i];    // EEG07:F8-T4
                    outputData[6, i] = data[13, i];   // EEG13:T3-C3, it is used for calculation of TCC parietal channels
                    outputData[7, i] = data[14, i];   // EEG14:T4-C4
                    outputData[8, i] = data[15, i];   // EEG15:T3-P3
                    outputData[9, i] = data[16, i];   // EEG16:T4-P4
                    outputData[10, i] = data[22, i];   // EEG22:P3-O1
                    outputData[11, i] = data[23, i];   // EEG23:P4-O2
                    outputData[12, i] = data[24, i];   // EEG24:T5-O1
                    outputData[13, i] = data[25, i];   // EEG25:T6-O2
                    outputData[14, i] = data[22, i] + data[23, i] - data[26, i]; // EEG26:Oz, EEG22:P3-O1, EEG23:P4-O2, EEG26:Oz, O1-O2
                    outputData[15, i] = data[26, i] + data[27, i]; // EEG26:Oz, EEG27:Fz, Fz-Oz
                    outputData[16, i] = data[24, i] + data[25, i] - data[27, i]; // EEG24:T5-O1, EEG25:T6-02, EEG27:Fz, T5-T6, O1-O2
                }
                return outputData;
            }

            // Any other montage copies the rows its table lists, in table order.
            var viewMap = GetViewMapForMontageType(montageType);
            var convertedData = new double[viewMap.Length, samples];
            // If the table points past the last input row, an all-zero array of the expected shape
            // is returned instead of throwing. Example: the 19-entry referential table reaches row
            // 35, so input with 30 rows yields 19 rows of zeros.
            if (viewMap.Max() >= data.GetLength(0))
            {
                return convertedData;
            }

            // Output row i is a copy of input row viewMap[i] across all samples.
            for (var i = 0; i < viewMap.Length; i++)
                for (var j = 0; j < samples; j++)
                    convertedData[i, j] = data[viewMap[i], j];
            return convertedData;
        }

        /// <summary>
        /// Same rules as the 2-D overload, for jagged rows. The default montage is LinkedEars,
        /// which uses the shared referential table.
        /// </summary>
        public static List<double[]> GetViewFromView(List<double[]> data, ChannelViewType inputView, ChannelViewType outputView, MontageType montageType = MontageType.LinkedEars)
        {
            if (inputView == outputView)
            {
                return data;
            }

            if (inputView != ChannelViewType.ViewAAndB)
            {
                throw new Exception("Can not convert " + inputView.ToString() + ", to " + outputView.ToString());
            }
            if (outputView == ChannelViewType.ViewB)
            {
                throw new Exception("Why do you need to convert from ViewAB to ViewB?");
            }

            // a special handling for circumferential montage
            if (montageType == MontageType.CircumferenceBipolarMontage)
            {
                // The sample count comes from the first row; every row read here must be at least
                // that long, or indexing throws.
                var samples = data[0].Length;
                var outputData = new List<double[]>(10);
                for (var i = 0; i < 10; i++)
                {
                    outputData.Add(new double[samples]);
                }

                for (var i = 0; i < samples; i++)
                {
                    outputData[0][i] = data[15][i] + data[0][i];
                    outputData[1][i] = data[1][i];
                    outputData[2][i] = data[2][i] + data[3][i];
                    outputData[3][i] = data[4][i] + data[5][i];
                    outputData[4][i] = data[6][i];
                    outputData[5][i] = data[7][i] + data[8][i];
                    outputData[6][i] = data[9][i];
                    outputData[7][i] = data[10][i] + data[11][i];
                    outputData[8][i] = data[12][i] + data[13][i];
                    outputData[9][i] = data[14][i];
                }
                return outputData;
            }

            // a special handling for transverse montage
            if (montageType == MontageType.TransverseBipolarMontage)
            {
                // As above, the first row's length sets the sample count for all 17 outputs.
                var samples = data[0].Length;
                var outputData = new List<double[]>(17);
                for (var i = 0; i < 17; i++)
                {
                    outputData.Add(new double[samples]);
                }

                for (var i = 0; i < samples; i++)
                {
                    outputData[0][i] = data[0][i];    // EEG00:Fp1-F3
                    outputData[1][i] = data[1][i];    // EEG01:Fp2-F4  
                    outputData[2][i] = data[4][i];    // EEG04:F7-F3
                    outputData[3][i] = data[5][i];    // EEG05:F8-F4
                    outputData[4][i] = data[6][i];    // EEG06:F7-T3  
                    outputData[5][i] = data[7][i];    // EEG07:F8-T4
                    outputData[6][i] = data[13][i];   // EEG13:T3-C3, it is used for calculation of TCC parietal channels
                    outputData[7][i] = data[14][i];   // EEG14:T4-C4
                    outputData[8][i] = data[15][i];   // EEG15:T3-P3
                    outputData[9][i] = data[16][i];   // EEG16:T4-P4
                    outputData[10][i] = data[22][i];   // EEG22:P3-O1
                    outputData[11][i] = data[23][i];   // EEG23:P4-O2
                    outputData[12][i] = data[24][i];   // EEG24:T5-O1
                    outputData[13][i] = data[25][i];   // EEG25:T6-O2
                    outputData[14][i] = data[22][i] + data[23][i] - data[26][i]; // EEG26:Oz, EEG22:P3-O1, EEG23:P4-O2, EEG26:Oz, O1-O2
                    outputData[15][i] = data[26][i] + data[27][i]; // EEG26:Oz, EEG27:Fz, Fz-Oz
                    outputData[16][i] = data[24][i] + data[25][i] - data[27][i]; // EEG24:T5-O1, EEG25:T6-02, EEG27:Fz, T5-T6, O1-O2
                }

                return outputData;
            }

            // The generic path puts the input row arrays themselves into the result rather than
            // copies, so writing to an output row changes the input too. A table index past the
            // last row makes the list indexer throw, where the 2-D overload returns zeros.
            var viewMap = GetViewMapForMontageType(montageType);
            var convertedData = new List<double[]>(viewMap.Length);
            convertedData.AddRange(viewMap.Select(t => data[t]));

            return convertedData;
        }

        /// <summary>
        /// These three shortcuts fix the view and leave HR out; they return whatever Map gives for
        /// that view.
        /// </summary>
        public double[] GetGroupADataEEGOnly(double[] data)
        {
            var outputSetting = new MontageOutputSetting {OutputView = ChannelViewType.ViewA, IncludeHR = false};
            return Map(data, outputSetting);
        }

        public double[] GetGroupBDataEEGOnly(double[] data)
        {
            var outputSetting = new MontageOutputSetting {OutputView = ChannelViewType.ViewB, IncludeHR = false};
            return Map(data, outputSetting);
        }

        public double[] GetGroupABDataEEGOnly(double[] data)
        {
            var outputSetting = new MontageOutputSetting {OutputView = ChannelViewType.ViewAAndB, IncludeHR = false};
            return Map(data, outputSetting);
        }
    }
}
