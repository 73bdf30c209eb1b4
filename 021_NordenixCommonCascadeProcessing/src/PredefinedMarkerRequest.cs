/*
 * Pairs a marker name with an offset in seconds back from the present.
 */
namespace Nordenix.Common.CascadeProcessing
{
    public class PredefinedMarkerRequest
    {
        public string MarkerName { get; set; }
        public double SecondsAgo { get; set; }
    }
}
