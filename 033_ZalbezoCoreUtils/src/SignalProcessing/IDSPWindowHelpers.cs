/*
 * Builds window coefficient arrays of a given length, for Blackman-Harris or any FFTWindowType.
 */
namespace Zalbezo.CoreUtils.SignalProcessing
{
    public interface IDSPWindowHelpers
    {
        double[] GenerateBlackmanHarrisWindow(int windowLength);
        double[] GenerateWindow(FFTWindowType type, int length);
    }
}
