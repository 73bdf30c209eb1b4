/*
 * Holds one channel's parameters: whether it is used, the level passed to SendGain in mA, the
 * frequency passed to SendFrequency in Hz, and the waveform.
 */
namespace Zalbezo.Common.Devices.Minozo.Octavia
{
    public class OctaviaSingleChannelSetting
    {
        public bool Enabled { get; set; }
        public double Level { get; set; }
        public double Frequency { get; set; }
        public OctaviaWaveform Waveform { get; set; }
    }
}
