/*
 * FFT contract: set the length, transform float data, and read magnitude, power or phase arrays.
 */
namespace Zalbezo.CoreUtils.Interfaces
{
    public interface IFFT
    {
        int FFTLength { get; set; }
        void FFT(float[] data);
        float[] GetMag();
        float[] GetPower();
        float[] GetPhase();
    }
}
