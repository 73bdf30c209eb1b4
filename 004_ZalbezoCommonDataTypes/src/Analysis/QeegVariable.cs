/*
 * Describes one qEEG variable: its labels, band and region details, a table of correlation weights
 * keyed by task and adult flag, and the set of electrodes or electrode pairs it covers. The
 * constructor seeds the weight table, and GetCorrelation reads it back with a default of 1. One
 * SetTypeAndChannels overload fills a single-channel mask and index list, and the other fills a
 * pair mask and pair list. CalcZScore averages a score array over those indices, so the matching
 * SetTypeAndChannels overload must run before it.
 */
using Zalbezo.Common.DataTypes.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalbezo.Common.DataTypes.Analysis
{
    public class QeegVariable
    {
        public QeegVariable()
        {
            Correlations = new Dictionary<Tuple<EvalTaskType, bool>, Tuple<double, bool>>();

            var isAdults = new List<bool> { false, true };
            var types = new List<EvalTaskType> { EvalTaskType.Auditory_Encoding, EvalTaskType.Reading_Encoding, EvalTaskType.Problem_Solving };

            foreach (var type in types)
                foreach (var isAdult in isAdults)
                {
                    // Three tasks times two adult flags gives six entries, each with weight 1 and
                    // flag true. Tuple keys compare by value, so a later Tuple.Create with the
                    // same task and flag finds the entry.
                    Correlations.Add(Tuple.Create(type, isAdult), Tuple.Create(1d, true));
                }
        }

        public Dictionary<Tuple<EvalTaskType, bool>, Tuple<double, bool>> Correlations { get; }

        public string     Label           { get; set; }
        public string     Name            { get; set; }
        public QEEGSpecialVariableType Type { get; set; }
        public EEGBand    Band            { get; set; }
        public string     Description     { get; set; }
        public bool       IsPredefined    { get; set; }
        public string     RegionLabel     { get; set; }
        public string     RegionName      { get; set; }
        public int        RegionOrder     { get; set; }

        /// <summary>
        /// Any pair not in the table, such as Resting_Eyes_Closed with either flag, yields 1;
        /// otherwise the weight in Item1 is returned and Item2 is ignored.
        /// </summary>
        public double GetCorrelation(EvalTaskType evalTaskType, bool isAdult)
        {
            var key = Tuple.Create(evalTaskType, isAdult);

            return !Correlations.ContainsKey(key)
                ? 1
                : Correlations[key].Item1;
        }

        /// <summary>
        /// For 1d variables
        /// </summary>
        private int[] mask_1D;

        /// <summary>
        /// For 2d variables
        /// </summary>
        private int[,] mask_2D;

        public int[]   GetMask_1D() => mask_1D;
        public int[,]  GetMask_2D() => mask_2D;

        private List<int> indices_1D; // For 1D vars, the "relevant" channel indices ( mask[x] == 1 )

        public List<int> GetRelevantIndices1d() => indices_1D;

        private List<Tuple<int, int>> indices_2D; // For 2D vars, the "relevant" channel index pairs ( mask[i,j] == 1 )

        public List<Tuple<int, int>> GetRelevantIndices2d() => indices_2D;

        /// <summary>
        /// For 1D variables
        /// Mask and indices for quick calculations
        /// </summary>
        public void SetTypeAndChannels(QEEGSpecialVariableType type, IEnumerable<Channels1020> chans)
        {
            // SCC and PH are the pair types, which this single-channel overload rejects.
            if (type == QEEGSpecialVariableType.SCC || type == QEEGSpecialVariableType.PH)
                throw new ArgumentException("Invalid type argument");

            Type = type;

            // Both masks are reallocated as zeros, but the pair index list keeps whatever an
            // earlier call left.
            mask_1D = new int[DataProc.NCHAN1020];
            mask_2D = new int[DataProc.NCHAN1020, DataProc.NCHAN1020];

            // Duplicates are dropped and the rest sorted, so {C4, Fp1, C4} becomes [0, 9] and sets
            // mask_1D[0] and mask_1D[9]. Each channel value must be below NCHAN1020.
            indices_1D = chans.Distinct().Select(ch => (int)ch).OrderBy(ch => ch).ToList();
            foreach (var i in indices_1D)
                mask_1D[i] = 1;
        }

        /// <summary>
        /// For 2D variables
        /// Mask and indices for quick calculations
        /// </summary>
        public void SetTypeAndChannels(QEEGSpecialVariableType type, IEnumerable<Tuple<Channels1020, Channels1020>> chans)
        {
            // MagV, RelV and PKF are the single-channel types, which this pair overload rejects.
            if (type == QEEGSpecialVariableType.MagV
             || type == QEEGSpecialVariableType.RelV
             || type == QEEGSpecialVariableType.PKF)
                throw new ArgumentException("Invalid type argument");

            Type = type;

            mask_2D = new int[DataProc.NCHAN1020, DataProc.NCHAN1020];

            // Pairs of a channel with itself are skipped, and the larger index always becomes the
            // row, so (Fp1, C4) and (C4, Fp1) both set mask_2D[9, 0] once.
            foreach (var ij in chans)
                if (ij.Item1 != ij.Item2)
                {
                    var i = ij.Item1 < ij.Item2 ? ij.Item1 : ij.Item2;
                    var j = ij.Item1 < ij.Item2 ? ij.Item2 : ij.Item1;

                    mask_2D[(int)j, (int)i] = 1;
                }

            // A row-major scan of the mask gives pairs sorted by row, then column, each with row
            // greater than column.
            indices_2D = new List<Tuple<int, int>>();
            for (var i = 0; i < mask_2D.GetLength(0); i++)
                for (var j = 0; j < mask_2D.GetLength(1); j++)
                    if (mask_2D[i, j] == 1)
                        indices_2D.Add(Tuple.Create(i, j));
        }

        /// <summary>
        /// Reads scores[Band, channel], so the first dimension is the band and the second the
        /// channel. An empty index list makes Average throw InvalidOperationException.
        /// </summary>
        public double CalcZScore(double[,] scores)
            => indices_1D.Select(i => scores[(int)Band, i]).Average();

        public double CalcZScore(double[,,] scores, int band = -1)
        {
            // The default -1, like any negative value, falls back to the Band property; band 2
            // reads plane 2 for every pair.
            band = band > -1 ? band : (int)Band;
            return indices_2D.Select(ij => scores[band, ij.Item1, ij.Item2]).Average();
        }
    }
}
