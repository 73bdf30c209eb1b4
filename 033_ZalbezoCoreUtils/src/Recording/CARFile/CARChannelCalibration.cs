/*
 * Holds the calibration settings of one channel as settable properties: a number, a sample rate
 * divisor, offset and gain, upper and lower calibration points, a unit and a barometric pressure
 * flag.
 */
namespace Zalbezo.CoreUtils.Recording.CARFile
{
    public class CARChannelCalibration
    {
        public int Number { get; set; }
        public int SampleRateDivisor { get; set; }
        public double CalibrationOffset { get; set; }
        public double CalibrationGain { get; set; }
        public double UpperCalibrationPoint { get; set; }
        public double LowerCalibrationPoint { get; set; }
        public string Unit { get; set; }
        public bool AdjustForBarometricPressure { get; set; }
    }
}
