/*
 * Holds one channel of double samples together with the sampling rate they belong to.
 */
namespace MelroTor.Scenarios.Document;
public class HeartDataModel
{
    public double[] HRChannelData { get; set; }
    public int SamplingRate { get; set; }
}
