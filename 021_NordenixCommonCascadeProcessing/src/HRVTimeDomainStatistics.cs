/*
 * Holds HRV results: arrays of intensity, heart rate and four band series, plus a bad-signal flag
 * and two scalar summary values. Append extends this instance in place with one more result. Merge
 * builds a new instance from a list. Both concatenate every array in input order, and both keep
 * the scalar values of the newest input only.
 */
using Zalbezo.CoreUtils.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nordenix.Common.CascadeProcessing
{
    public class HRVTimeDomainStatistics
    {
        public bool BadSignal { get; set; }
        public double[] Intensity { get; set; }
        public double[] HeartRate { get; set; }
        public double[] ULF { get; set; }
        public double[] VLF { get; set; }
        public double[] LF { get; set; }
        public double[] HF { get; set; }
        public double SDNN { get; set; }
        public double RMSSD { get; set; }

        public void Append(HRVTimeDomainStatistics newStatistics)
        {
            // Null input throws before any field changes, so a failed call leaves this instance
            // untouched.
            if (newStatistics == null)
            {
                throw new ArgumentNullException(nameof(newStatistics), "cannot append null statistics.");
            }

            Intensity = Array1DHelper.Append(Intensity, newStatistics.Intensity);
            HeartRate = Array1DHelper.Append(HeartRate, newStatistics.HeartRate);
            ULF = Array1DHelper.Append(ULF, newStatistics.ULF);
            VLF = Array1DHelper.Append(VLF, newStatistics.VLF);
            LF = Array1DHelper.Append(LF, newStatistics.LF);
            HF = Array1DHelper.Append(HF, newStatistics.HF);

            // only the most recently appended value should be saved.
            BadSignal = newStatistics.BadSignal;
            SDNN = newStatistics.SDNN;
            RMSSD = newStatistics.RMSSD;
        }

        /// <summary>
        /// The list must hold at least one entry, because BadSignal, SDNN and RMSSD are read from
        /// the last one. An entry with a null array makes AddRange throw. Example: HeartRate arrays
        /// of lengths 3 and 2 merge into one of length 5, with entry 0's values first.
        /// </summary>
        public static HRVTimeDomainStatistics Merge(List<HRVTimeDomainStatistics> domainStatistics)
        {
            var entries = domainStatistics.Count;
            var mergeIntensity = new List<double>();
            var mergeHeartRate = new List<double>();
            var ulf = new List<double>();
            var vlf = new List<double>();
            var lf = new List<double>();
            var hf = new List<double>();

            for (int i = 0; i < entries; i++)
            {
                mergeIntensity.AddRange(domainStatistics[i].Intensity);
                mergeHeartRate.AddRange(domainStatistics[i].HeartRate);
                ulf.AddRange(domainStatistics[i].ULF);
                vlf.AddRange(domainStatistics[i].VLF);
                lf.AddRange(domainStatistics[i].LF);
                hf.AddRange(domainStatistics[i].HF);
            }

            // The arrays are new, but the scalars come unchanged from the final list entry.
            return new HRVTimeDomainStatistics()

            // there is no point to merge these indicators values here - it is better to do it at the end of processing (taking into account 1 s predictivity)
            {
                Intensity = mergeIntensity.ToArray(),
                HeartRate = mergeHeartRate.ToArray(),
                ULF = ulf.ToArray(),
                VLF = vlf.ToArray(),
                LF = lf.ToArray(),
                HF = hf.ToArray(),
                BadSignal = domainStatistics[entries - 1].BadSignal,
                SDNN = domainStatistics[entries - 1].SDNN,
                RMSSD = domainStatistics[entries - 1].RMSSD
            };
        }
    }
}
