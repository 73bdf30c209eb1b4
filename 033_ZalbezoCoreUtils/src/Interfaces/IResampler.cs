/*
 * Resamples a float array between two integer sampling rates.
 */
namespace Zalbezo.CoreUtils.Interfaces
{
    public interface IResampler
    {
        float[] Resample(float[] arr, int inputSamplingRate, int outputSamplingRate);
    }
}
