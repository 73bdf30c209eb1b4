/*
 * Classifies a recording's band RMS amplitudes against normative ranges that depend on age. A
 * static constructor turns two hard-coded tables of microvolt min/max pairs into nine age norms
 * each. They are stored in a two-entry list: the first entry is used for EyesClosed and the second
 * for every other condition. The instance constructor checks the length of the incoming band array
 * and keeps eight of its entries. GetNormResults then looks up the age norm through GetAgeNorm and
 * rates each band as below, within or above its range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Accord;
using Nordenix.CoreUtils.NFFile;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;
using Accord.IO;

namespace Nordenix.CoreUtils.PowerProcessing {
    public class AbsolutePowerNorm : PowerNormBase {
        /// <summary>
        /// Two entries, built once in the static constructor: index 0 holds the table tagged
        /// EyesClosed and index 1 the one tagged EyesOpen. GetAgeNorm relies on that order.
        /// </summary>
        private static readonly List<ConditionNorm> _norms;
        private static readonly BandDefinitions _bands = BandDefinition.NordenixVRMSNormBandDefinitions();
        /// <summary>
        /// Length the instance constructor demands for incoming band powers. Since it reads input
        /// indices up to 9, this count must be at least 10.
        /// </summary>
        private static readonly int _expectedPowerDataLength = BandDefinition.NordenixBandDefinitions().Bands.Count;

        /// <summary>
        /// Static field initialisers run before the static constructor body, so this list is ready
        /// when _createConditionNorms indexes it by row.
        /// </summary>
        private static readonly List<IntRange> _ages = _getAgeRanges();
        /// <summary>
        /// Nine inclusive ranges with no gaps from 1 upward, in the same order as the table rows.
        /// Ages below 1 fall in none of them.
        /// </summary>
        private static List<IntRange> _getAgeRanges() {
            var ranges = new List<IntRange>() {
                new IntRange() { Min = 1, Max = 2},
                new IntRange() { Min = 3, Max = 4},
                new IntRange() { Min = 5, Max = 6},
                new IntRange() { Min = 7, Max = 8},
                new IntRange() { Min = 9, Max = 10},
                new IntRange() { Min = 11, Max = 12},
                new IntRange() { Min = 13, Max = 14},
                new IntRange() { Min = 15, Max = 60},
                new IntRange() { Min = 61, Max = int.MaxValue},
            };
            return ranges;
        }

        private readonly EvaluatedCondition _condition;
        private readonly double[] _bandPowersRms;

        /// <summary>
        /// Turns one 9-row table into nine age norms. Row i pairs with _ages[i], and band j reads
        /// Min from column 2j and Max from column 2j+1, so each row needs two columns per band.
        /// Example: row 0 of the first table gives band 1 the range 5 to 17.
        /// </summary>
        private static List<AgeVRMSNorm> _createConditionNorms(double[,] conditionData) {
            int bandCount = _bands.Bands.Count;
            var norms = new List<AgeVRMSNorm>(_ages.Count);
            // The fixed 9 matches both the number of age ranges and the number of table rows.
            for (int i = 0; i < 9; i++) {
                var range = new List<DoubleRange>(bandCount);
                for (int j = 0; j < bandCount; j++) {
                    range.Add(new DoubleRange() {
                        Min = conditionData[i, j*2],
                        Max = conditionData[i, j * 2 + 1]
                    });
                }
                norms.Add(new AgeVRMSNorm() {
                    Bands = _bands,
                    AgeRange = _ages[i],
                    VrmsRange = range
                });
            }
            return norms;
        }

        static AbsolutePowerNorm() {
            // Rows follow the _ages order, and each row holds eight min/max pairs in microvolts,
            // one pair per norm band.
            var EOn_in_uV = new double[,] {
                {6, 24, 5, 17, 2.5, 8, 2, 7, 2, 7, 2, 7, 2, 7, 0.5, 3},
                {6, 20, 4, 16, 3, 10, 2, 6, 2, 6, 2, 6, 2, 6, 0.5, 3},
                {5, 19, 4, 16, 4, 15, 2, 6, 2, 6, 2, 6, 2, 6, 0.5, 3},
                {4.5, 17, 3.5, 13, 4, 16, 2, 6, 2, 6, 2, 6, 2, 6, 0.5, 3},
                {4, 16, 3, 12, 3, 16, 2, 6, 2, 7, 2, 7, 2, 7, 0.5, 2},
                {4, 14, 2.5, 9, 4, 14, 1.5, 6, 1.5, 6, 1.5, 6, 2, 6, 0.5, 2.5},
                {3.5, 14, 2.5, 9, 3, 14, 1.5, 5, 1.5, 5, 1.5, 5, 1.5, 5, 0.5, 2.5},
                {3, 14, 2, 7, 2.5, 14,1.5, 5, 1.5, 5, 1.5, 5, 1.5, 5, 0.5, 2.5},
                {3, 12, 2, 6, 2, 10,1.5, 5, 1.5, 5, 1.5, 5, 1.5, 5, 0.5, 2.5},
            };

            var EOff_in_uV = new double[,] {                    
                {6, 20, 4, 12, 2, 10, 2, 8, 2, 7, 2, 7, 2, 7, 0.5, 3 },
                {6, 20, 4, 12, 2, 10, 2, 8, 2, 7, 2, 7, 2, 7, 0.5, 3 },
                {5, 16, 4, 12, 3, 10, 2, 8, 2, 7, 2, 7, 2, 7, 0.5, 3 },
                {4.5, 16, 3.5, 12, 3, 10, 2, 6, 2, 7, 2, 7, 2, 7, 0.5, 3 },
                {4, 15, 3, 10, 3, 10, 2, 6, 2, 7, 2, 7, 2, 7, 0.5, 3 },
                {3, 12, 2.5, 9, 3, 9, 1.5, 6, 1.5, 6, 1.5, 6, 2, 6, 0.5, 2.5 },
                {3, 12, 2.5, 7, 3, 8, 1.5, 5, 1.5, 5, 1.5, 5, 1.5, 5, 0.5, 2.5 },
                {3, 12, 1.5, 5, 1.5, 5, 1.5, 5, 1.5, 5, 1.5, 5, 1.5, 5, 0.5, 2.5 },
                {3, 12, 1.5, 5, 1.5, 5, 1.5, 5, 1.5, 5, 1.5, 5, 1.5, 5, 0.5, 2.5 }
            };

            var eyen = _createConditionNorms(EOn_in_uV);
            var eyef = _createConditionNorms(EOff_in_uV);

            // The first table is registered as EyesClosed and the second as EyesOpen. GetAgeNorm
            // picks by list position, not by this tag.
            _norms = new List<ConditionNorm>() {
                new ConditionNorm(){Condition = ConditionType.EyesClosed, Norms = eyen},
                new ConditionNorm(){Condition = ConditionType.EyesOpen, Norms = eyef},
            };
        }

        //
        // ctor
        //
        public AbsolutePowerNorm(EvaluatedCondition condition, double[] bandPowerRms, int patientAgeAtRecording) : base(patientAgeAtRecording) {
            _condition = condition;
            //the data provided has 10 bands. We need to pick 8 of them.
            if (bandPowerRms == null || bandPowerRms.Length == 0) {
                throw new ArgumentException("band powers null or empty", "bandPowerRms");
            } 
            if (bandPowerRms.Length != _expectedPowerDataLength) {
                throw new ArgumentException("band powers length must be " + _expectedPowerDataLength + ". But it is " + bandPowerRms.Length, "bandPowerRms");
            }            
            // Input bands 3 and 4 are skipped: input indices 0, 1, 2, 5, 6, 7, 8 and 9 fill slots
            // 0 to 7 in order, and this order must line up with the norm band order.
            _bandPowersRms = new double[_bands.Bands.Count];
            _bandPowersRms[0] = bandPowerRms[0];
            _bandPowersRms[1] = bandPowerRms[1];
            _bandPowersRms[2] = bandPowerRms[2];
            _bandPowersRms[3] = bandPowerRms[5];
            _bandPowersRms[4] = bandPowerRms[6];
            _bandPowersRms[5] = bandPowerRms[7];
            _bandPowersRms[6] = bandPowerRms[8];
            _bandPowersRms[7] = bandPowerRms[9];
        }

        public static AgeVRMSNorm GetAgeNorm(EvaluatedCondition condition, int age) {            
            // EyesClosed selects index 0, and every other condition value, not only EyesOpen,
            // falls to index 1.
            var norm = _norms[condition == EvaluatedCondition.EyesClosed ? 0 : 1];
            AgeVRMSNorm ageNorm = null;
            // The first range containing the age wins, with both bounds inclusive. Example: age 14
            // matches 13–14 (row 6), while age 15 matches 15–60.
            foreach (var ageNorm1 in norm.Norms) {
                if (age >= ageNorm1.AgeRange.Min) {
                    if (age <= ageNorm1.AgeRange.Max) {
                        ageNorm = ageNorm1;
                        break;
                    }
                }
            }

            // Only ages below 1 reach this, because the ranges cover 1 through int.MaxValue.
            if (ageNorm == null) {
                throw new Exception("age range could not be identified.");
            }

            return ageNorm;
        }

        public NormResult GetNormResults() {
            var results = new List<PowerNormResultType>(_bands.Bands.Count);
            var ageNorm = GetAgeNorm(_condition, PatientAgeAtRecording);

            // Both bounds are inclusive, so a value equal to Min or Max rates Normal. Example: 4
            // µV against a range of 5–17 gives BelowNormal, and 17 gives Normal.
            for (int i = 0; i < _bands.Bands.Count; i++) {
                if (_bandPowersRms[i] < ageNorm.VrmsRange[i].Min) {
                    results.Add(PowerNormResultType.BelowNormal);
                } else if (_bandPowersRms[i] > ageNorm.VrmsRange[i].Max) {
                    results.Add(PowerNormResultType.AboveNormal);
                } else {
                    results.Add(PowerNormResultType.Normal);
                }
            }

            // The result carries the age, the chosen norm, one rating per band in band order, and
            // the eight selected powers passed through DeepClone.
            return new NormResult() {
                Age = PatientAgeAtRecording,
                Norm = ageNorm,
                EvaluationResult = results,
                EvaluatedBandPowersRms = _bandPowersRms.DeepClone(),
            };
        }
    }
}
