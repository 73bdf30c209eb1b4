/*
 * Carries a heart-rate array and an intensity array side by side, both settable.
 */
namespace Nordenix.Common.CascadeProcessing
{
    public class HRAndIntensity
    {
        public double[] HeartRate { get; set; }
        public double[] Intensity { get; set; }
    }
}
