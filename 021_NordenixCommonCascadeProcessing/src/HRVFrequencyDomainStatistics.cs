using System.Linq;

namespace Nordenix.Common.CascadeProcessing
{
    /// <summary>
    /// The shared HRVBands holds five edges that bound four adjacent bands, e.g. 0.04 to 0.15 and
    /// 0.15 to 0.40.
    /// </summary>
    public class HRVFrequencyDomainStatistics
    {
        // HRV clinical standards use a set of frequency bands that are different from EEG bands.
        public static double[] HRVBands = new double[5] { 0.0001, 0.0033, 0.04, 0.15, 0.40 };
        public double[] PowerSpectralDensity { get; set; }

        public double[] FrequencyAxis { get; set; }

        public double[] PeakFrequencies { get; set; }

        public double[] PercentagePowers { get; set; }
    }
}
