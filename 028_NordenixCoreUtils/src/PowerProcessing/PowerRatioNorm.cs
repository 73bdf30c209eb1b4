/*
 * Checks three selected power ratios against age-dependent upper limits. A static table holds
 * maximums for ages 6–10, 11–13 and 14 and over. The constructor checks that the ratio array has
 * the expected length and copies entries 5, 6 and 7. GetNormResults then finds the age band and
 * marks each copied ratio Normal if it does not exceed that band's maximum, else AboveNormal. Ages
 * under 6 are not evaluated.
 */
using System.Collections.Generic;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.CoreUtils.EEGProcessing;
using Accord;
using Accord.IO;
using System;

namespace Nordenix.CoreUtils.PowerProcessing
{
    public class AgePowerRatioNorm
    {
        #region Properties

        public IntRange AgeRange { get; set; }
        /// <summary>
        /// One maximum per evaluated ratio, in the same order as the ratios copied by the
        /// constructor.
        /// </summary>
        public List<double> Maximums { get; set; }

        #endregion
    }

    public class PowerRatioNormResult
    {
        #region Properties

        public List<PowerRatioNormResultType> EvaluationResult { get; set; }
        public AgePowerRatioNorm Norm { get; set; }
        public int AgeAtRecording { get; set; }
        public double[] EvaluatedPowerRatios { get; set; }
        #endregion

        #region static
        /// <summary>
        /// Fixed sample result that agrees with the real rule: age 25 falls in the 14-and-over band
        /// {4, 8, 8}, so 3 ≤ 4 and 7 ≤ 8 are Normal while 9 &gt; 8 is AboveNormal.
        /// </summary>
        public static PowerRatioNormResult GetATestNormResult()
        {
            var r = new PowerRatioNormResult();
            r.AgeAtRecording = 25;
            r.Norm = new AgePowerRatioNorm
            {
                Maximums = new List<double>() { 4, 8, 8 },
                AgeRange = new IntRange(14, int.MaxValue)
            };

            r.EvaluationResult =
                new List<PowerRatioNormResultType>()
                {
                    PowerRatioNormResultType.Normal,
                    PowerRatioNormResultType.Normal,
                    PowerRatioNormResultType.AboveNormal
                };

            r.EvaluatedPowerRatios = new[] {3.0, 7.0, 9.0};

            return r;
        }
        #endregion
    }

    public class PowerRatioNorm : PowerNormBase
    {
        #region Fields

        private static readonly List<AgePowerRatioNorm> _norms;
        private static readonly int _expectedPowerRatioDataLength;
        private readonly double[] _evaluatedPowerRatios;

        #endregion

        #region Static

        /// <summary>
        /// Returns three pairs. The class uses only their count, which sizes the evaluated array
        /// and the result loop.
        /// </summary>
        public static List<Tuple<int, int>> GetPowerRatioEvaluationBands()
        {
            return new List<Tuple<int, int>>
            {
                new Tuple<int, int>(1, 5),
                new Tuple<int, int>(1, 6),
                new Tuple<int, int>(1, 7)
            };
        }

        static PowerRatioNorm()
        {
            // The expected input length is taken from the calculator's default ratio list, so the
            // length check follows that list.
            _expectedPowerRatioDataLength = NordenixPowerBasedSpectralVariableCalculator.GetDefaultBandRatios().Count;
            _norms = new List<AgePowerRatioNorm>
            {
                new AgePowerRatioNorm
                {
                    // Bounds are inclusive on both ends in GetAgeNorm. The bands are contiguous
                    // from 6 upward, so any age of 6 or more finds exactly one band.
                    AgeRange = new IntRange (6, 10),
                    Maximums = new List<double>() {7, 14, 14 }
                },
                new AgePowerRatioNorm
                {
                    AgeRange = new IntRange(11, 13),
                    Maximums = new List<double>() {5, 10,  10 }
                },
                new AgePowerRatioNorm
                {
                    AgeRange = new IntRange(14, int.MaxValue),
                    Maximums = new List<double>() {4, 8,  8 }
                }
            };
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Field initializers run before the base constructor, so this list is ready when the
        /// constructor body reads its count.
        /// </summary>
        private readonly List<Tuple<int, int>> _ratioBands = GetPowerRatioEvaluationBands();
        public PowerRatioNorm(double[] powerRatios, int patientAgeAtRecording) : base(patientAgeAtRecording)
        {
            if (powerRatios.IsNullOrEmpty())
                throw new ArgumentException("Power Ratios is null or empty", nameof(powerRatios));

            if (powerRatios.Length != _expectedPowerRatioDataLength)
            { 
                throw new ArgumentException("band ratios length must be " + _expectedPowerRatioDataLength + ". But it is " + powerRatios.Length, nameof(powerRatios));
            }
            
            _evaluatedPowerRatios = new double[_ratioBands.Count];
            // Fixed indices 5, 6 and 7 of the full ratio array are the ratios evaluated; the
            // length check above ensures they exist only if the default list has at least eight
            // entries.
            _evaluatedPowerRatios[0] = powerRatios[5];
            _evaluatedPowerRatios[1] = powerRatios[6];
            _evaluatedPowerRatios[2] = powerRatios[7];
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Returns the first band whose inclusive range contains the age, or null when none does.
        /// For example, age 12 gives maximums {5, 10, 10}, and age 5 gives null.
        /// </summary>
        public static AgePowerRatioNorm GetAgeNorm(int age)
        {
            AgePowerRatioNorm result = null;
            foreach (AgePowerRatioNorm powerRatioNorm in _norms)
            {
                if (age >= powerRatioNorm.AgeRange.Min && age <= powerRatioNorm.AgeRange.Max)
                {
                    result = powerRatioNorm;
                    break;
                }
            }
            return result;
        }

        public PowerRatioNormResult GetNormResults()
        {
            var results = new List<PowerRatioNormResultType>(_ratioBands.Count);

            var ageNorm = GetAgeNorm(PatientAgeAtRecording);
            //Patient is younger than 6 year old. We skip evaluation.
            if (ageNorm == null)
                return new PowerRatioNormResult {AgeAtRecording = PatientAgeAtRecording};

            for (int i = 0; i < _ratioBands.Count; i++)
            {
                // The limit is inclusive: at age 12 a second ratio of exactly 10 is Normal and
                // 10.1 is AboveNormal.
                results.Add(_evaluatedPowerRatios[i] <= ageNorm.Maximums[i]
                    ? PowerRatioNormResultType.Normal
                    : PowerRatioNormResultType.AboveNormal);
            }
            // Returns a copy of the evaluated ratios, so callers cannot change this instance's
            // values. For ages under 6, the early return above leaves Norm, EvaluationResult and
            // EvaluatedPowerRatios null.
            return new PowerRatioNormResult {AgeAtRecording = PatientAgeAtRecording, Norm = ageNorm, EvaluationResult = results, EvaluatedPowerRatios = (double[])_evaluatedPowerRatios.Clone()};
        }
        #endregion
        
    }
}
