/*
 * Result types: an electrode pair with its power per atlas region, and the full set of pairs with
 * the region names.
 */
namespace Zalbezo.Common.Inverse.Targeting
{
    public class TargetingPair
    {
        public string Electrode1 { get; set; }
        public string Electrode2 { get; set; }
        public double[] Powers { get; set; }
    }
    
    public class TargetingData
    {
        public string[] Regions { get; set; }
        public TargetingPair[] Pairs;
    }
}
