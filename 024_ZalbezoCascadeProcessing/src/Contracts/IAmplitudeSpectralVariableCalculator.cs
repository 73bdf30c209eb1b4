/*
 * Computes a chosen spectral variable type from a spectrum magnitude matrix, using the sampling
 * rate and FFT length given to SetSpectrumInfo.
 */
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface IAmplitudeSpectralVariableCalculator
    {
        void SetSpectrumInfo(double samplingRate, int nFFT);

        double[,] Calculate(double[,] spectrumMagnitude, PowerSpectralVariableType variableType);
    }
}
