/*
 * One row of a session features table. Every column, including Value, Percentile and
 * DistanceToMedian, is a string, so numbers arrive already formatted and must be parsed before any
 * arithmetic.
 */
namespace Nordenix.Common.Cloud.Models
{
    public class SessionFeaturesTableRow
    {
        public string FeatureName { get; set; }

        public string Unit { get; set; }

        public string Value { get; set; }

        public string Task { get; set; }

        // Feature type, e.g. "band", "network", "connectivity", "asymmetry".
        public string FeatureType { get; set; }

        public string BandOrCondition { get; set; }

        public string NetworkOrElectrode { get; set; }

        public string Percentile { get; set; }

        public string DistanceToMedian { get; set; }

        public string Description { get; set; }
    }
}
