/*
 * Transform that is fed chunk by chunk and configured with a sampling rate and channel count; it
 * returns a result matrix and hands back a phase matrix.
 */
namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface IFastEEGTransform
    {
        int SamplingRate { get; set; }
        int ChannelCount { get; set; }
        double[,] FeedNewBIOChunk(double[,] inputarr, out double[,] phase);
    }
}
