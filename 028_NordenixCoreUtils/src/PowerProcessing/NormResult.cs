/*
 * Data holder for the outcome of checking band powers against an age norm. It carries one result
 * flag per evaluated value, the norm that was used, the age, and the evaluated RMS band powers. A
 * static factory builds a fixed sample instance.
 */
using System.Collections.Generic;
using Nordenix.CoreUtils.NFFile;

namespace Nordenix.CoreUtils.PowerProcessing
{
    public class NormResult
    {
        public List<PowerNormResultType> EvaluationResult { get; set; }
        public AgeVRMSNorm Norm { get; set; }
        public int Age { get; set; }
        public double[] EvaluatedBandPowersRms { get; set; }

        /// <summary>
        /// Returns fixed sample values: age 25, the eyes-closed norm for age 25, eight result flags
        /// and eight powers from 1 to 8, so the flag list and the power array have the same length.
        /// </summary>
        public static NormResult GetATestNormResult()
        {
            var norm = new NormResult();
            norm.Age = 25;
            norm.Norm = AbsolutePowerNorm.GetAgeNorm(EvaluatedCondition.EyesClosed, 25);
            norm.EvaluationResult = new List<PowerNormResultType>()
            {
                PowerNormResultType.Normal,
                PowerNormResultType.Normal,
                PowerNormResultType.Normal,
                PowerNormResultType.AboveNormal,
                PowerNormResultType.AboveNormal,
                PowerNormResultType.AboveNormal,
                PowerNormResultType.BelowNormal,
                PowerNormResultType.BelowNormal
            };
            norm.EvaluatedBandPowersRms = new double[] { 1,2,3,4,5,6,7,8};
            return norm;
        }
    }
}
