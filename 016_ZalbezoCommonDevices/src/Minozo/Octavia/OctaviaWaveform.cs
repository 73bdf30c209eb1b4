namespace Zalbezo.Common.Devices.Minozo.Octavia
{
    /// <summary>Waveform of an Octavia channel: the mode bits of its DDS control word, sent as the SPI low byte.</summary>
    public enum OctaviaWaveform : byte
    {
        Sinus = 0x00,
        Sawtooth = 0x02,
        Square = 0x28
    }
}
