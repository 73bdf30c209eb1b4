/*
 * Plain holder for spectrum axis limits, step and x unit. XMax is nullable, so it can stay unset.
 */
namespace Nordenix.CoreUtils.DataProcessing
{
    public class SpectrumAxisInfo
    {
        public double XMin { get; set; }

        public double? XMax { get; set; }

        public double DeltaX { get; set; }

        public double YMin { get; set; }

        public double YMax { get; set; }

        public string XUnit { get; set; }
    }
}
