/*
 * Turns per-channel sample arrays into power spectra. Each array is cut into epochs, and each
 * epoch is windowed and transformed through the shared IFFT engine. Results can then be averaged,
 * normalized and converted to decibels. GetNfftAndDf picks the FFT length and bin spacing. The
 * overlapping-epoch path keeps every epoch's power and phase, and the double averaging overload
 * builds on it. The float overload first brings every channel to the highest sampling rate and
 * then uses back-to-back epochs. Each call resets FFTEngine.FFTLength, so calls on one instance
 * share that engine state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;

namespace Zalbezo.CoreUtils.SignalProcessing
{
    /// <summary>
    /// EpochLength is in seconds, since it is multiplied by the sampling rate. OverLapPercent is an
    /// integer percent of the epoch. The two plot flags select normalization and 10·log10 output.
    /// </summary>
    public class EpochPowerSpectrumCalculationSpecification
    {
        public int EpochLength { get; set; }
        public int OverLapPercent { get; set; }
        public FFTWindowType WindowType { get; set; }
        public bool PlotLogValues { get; set; }
        public bool PlotNormalized { get; set; }
    }

    /// <summary>
    /// Holds the FFT engine and the optional resampler for spectrum calculators; FFTLength just
    /// reads the engine's current length.
    /// </summary>
    public class MultipleEpochSpectrumCalculatorBase
    {
        protected readonly IFFT FFTEngine;
        protected readonly IResampler ReSampler;

        public MultipleEpochSpectrumCalculatorBase(IFFT fftEngine, IResampler reSampler)
        {
            FFTEngine = fftEngine;
            ReSampler = reSampler;
        }

        /// <summary>
        /// FFT Length for FFT Engine.
        /// </summary>
        public int FFTLength => FFTEngine.FFTLength;
    }

    public class MultipleEpochPowerSpectrumCalculator : MultipleEpochSpectrumCalculatorBase
    {
        public MultipleEpochPowerSpectrumCalculator(IFFT fftEngine, IResampler reSampler = null) : base(fftEngine, reSampler)
        {
        }

        /// <summary>
        /// Returns the bin spacing df in Hz and sets fftLength. Example: samplingRate 250 and
        /// epochLength 2 give 500 samples; if these round to 512, df = 250/512 ≈ 0.488 Hz.
        /// </summary>
        public static double GetNfftAndDf(int samplingRate, int epochLength, out int fftLength)
        {
            // with epoch length given by the user, calls an algorithm to determine
            // a better value for fftLength (power of 2 greater or equal to the given epoch length)
            int newEpochLength = samplingRate * epochLength;
            fftLength = MathHelpers.RoundToNextPowerof2(newEpochLength);
            return samplingRate / (double)fftLength;
        }

        /// <summary>
        /// Calculates all Power Spectrums from Multiple Epochs, and retains all power spectrums for future statistics/
        /// </summary>
        public List<List<float[]>> GetAllPowerSpectrumsMultipleEpochs(
            List<double[]> inputData,
            int samplingRate,
            EpochPowerSpectrumCalculationSpecification calculationSpecification, out double[] xAxis, out List<List<float[]>> phases)
        {
            var df = GetNfftAndDf(samplingRate, calculationSpecification.EpochLength, out var fftLength);
            int fftLengthHalf = fftLength / 2;
            // Rejects an empty frequency axis; the message lists the inputs that produced it.
            if (fftLengthHalf <= 0)
            {
                throw new Exception("X Axis Length: " + fftLengthHalf + ", Sampling Rate: " + samplingRate + ", Epoch Length: " + calculationSpecification.EpochLength);
            }

            xAxis = new double[fftLengthHalf];
            // xAxis is allocated before this check, so empty input returns a zero-filled axis
            // together with null results and phases.
            if (inputData.IsNullOrEmpty())
            {
                phases = null;
                return null;
            }
            int nChannel = inputData.Count;
            int epochLength = samplingRate * calculationSpecification.EpochLength;
            int overlapLength = epochLength * calculationSpecification.OverLapPercent / 100;
            // The hop is epochLength minus the overlap. Example: 2500 samples, epoch 500 and 50%
            // overlap give an overlap of 250 and (2500-500)/250+1 = 9 epochs. OverLapPercent 100
            // makes the hop 0, and the division throws. Only channel 0's length sets the epoch
            // count for all channels.
            int nEpoch = (inputData[0].Length - epochLength) / (epochLength - overlapLength) + 1;

            for (int i = 0; i < fftLengthHalf; i++)
            {
                xAxis[i] = i * df;
            }

            // Both tests are needed. With 400 samples and epoch 500, (-100)/250 truncates to 0 and
            // nEpoch becomes 1, so only the length test rejects it.
            if (nEpoch <= 0 || inputData[0].Length < epochLength)
            {
                phases = null;
                return null;
            }

            // Must be set before WindowedRealFFT is built and used; for FFTNumeric this setter
            // allocates the transform buffer.
            FFTEngine.FFTLength = fftLength;

            // One windowed transform object is reused for every channel and epoch.
            var fft = new WindowedRealFFT(epochLength, fftLength, FFTEngine, calculationSpecification.WindowType);
            phases = new List<List<float[]>>(nChannel);
            List<List<float[]>> results = new List<List<float[]>>(nChannel);
            for (int iChannel = 0; iChannel < nChannel; iChannel++)
            {
                List<float[]> artifactsInSingleChannel = new List<float[]>(nEpoch);
                List<float[]> phasesInSingleChannel = new List<float[]>(nEpoch);
                for (int iEpoch = 0; iEpoch < nEpoch; iEpoch++)
                {
                    // Epoch iEpoch starts at iEpoch times the hop, so consecutive epochs share
                    // overlapLength samples.
                    var epoch = ArrayHelpers.SubArray(inputData[iChannel], epochLength, iEpoch * (epochLength - overlapLength));
                    fft.FFT(epoch);
                    artifactsInSingleChannel.Add(fft.GetPower());
                    phasesInSingleChannel.Add(fft.GetPhase());
                }

                results.Add(artifactsInSingleChannel);
                phases.Add(phasesInSingleChannel);
            }

            return results;
        }

        /// <summary>
        /// Calculate PSDs Epoch by Epoch, and then average them
        /// </summary>
        public List<double[]> GetPowerSpectrumMultipleEpochs(
            List<double[]> inputData,
            int samplingRate,
            EpochPowerSpectrumCalculationSpecification calculationSpecification, out double[] xAxis, out List<double[]> phases)
        {

            // Checks empty input here so this overload can return a null xAxis, unlike the method
            // it calls.
            if (inputData.IsNullOrEmpty())
            {
                phases = null;
                xAxis = null;
                return null;
            }

            List<List<float[]>> powers = GetAllPowerSpectrumsMultipleEpochs(inputData, samplingRate, calculationSpecification, out xAxis, out var allPhases);

            // Any null or empty inner result also nulls xAxis, dropping the axis the inner call
            // built.
            if (powers.IsNullOrEmpty() || allPhases.IsNullOrEmpty())
            {
                phases = null;
                xAxis = null;
                return null;
            }

            int nChannel = inputData.Count;
            List<double[]> artifactsInAllChannels = new List<double[]>(nChannel);
            phases = new List<double[]>(nChannel);
            for (int i = 0; i < nChannel; i++)
            {

                if (powers[i].IsNullOrEmpty() || allPhases[i].IsNullOrEmpty())
                {
                    phases = null;
                    xAxis = null;
                    return null;
                }
                // Averages channel i's epoch spectra; the phases go through the same mean.
                var power = ArrayHelpers.Mean(powers[i]);
                var phase = ArrayHelpers.Mean(allPhases[i]);
                // Normalization, when chosen, is applied before the log conversion.
                var normalizedPower = calculationSpecification.PlotNormalized ? ArrayHelpers.Normalize(power) : power;
                artifactsInAllChannels.Add(ArrayHelpers.ToDouble(calculationSpecification.PlotLogValues ? _getLogPower(normalizedPower) : normalizedPower));
                phases.Add(ArrayHelpers.ToDouble(phase));
            }

            return artifactsInAllChannels;
        }

        /// <summary>
        /// Calculate PSDs from All Epochs, concatenated into a single vector per channel. 
        /// No downsampling is performed.
        /// </summary>
        public List<float[]> GetPowerSpectrumMultipleEpochs(
            List<float[]> inputData,
            List<int> samplingRates,
            EpochPowerSpectrumCalculationSpecification calculationSpecification,
            out float[] xAxis)
        {
            // samplingRates must line up with inputData by index; Max throws on an empty list.
            var nChannel = inputData.Count;
            var maxSRate = samplingRates.Max();
            var psds = new List<float[]>(nChannel);

            for (var i = 0; i < nChannel; i++)
            {
                if (samplingRates[i] == maxSRate)
                {
                    // Channels already at the highest rate are added by reference, without
                    // resampling.
                    psds.Add(inputData[i]);
                }
                else
                {
                    if (ReSampler == null)
                    {
                        throw new Exception("ReSampler is required if using multi-sample rate.");
                    }
                    // A resampler is needed only when some channel's rate differs from the highest
                    // one.
                    var resampledData = ReSampler.Resample(inputData[i], samplingRates[i], maxSRate);
                    psds.Add(resampledData);
                }
            }

            var epochLength = maxSRate * calculationSpecification.EpochLength;
            // Epochs do not overlap, only channel 0's length counts, and trailing samples are
            // dropped. Example: 1000 Hz, EpochLength 1 and 3500 samples give 3 epochs.
            var nEpoch = psds[0].Length / epochLength;
            var finalPsDs = new List<float[]>(nChannel);

            var fftLength = MathHelpers.RoundToNextPowerof2(epochLength);
            var halfFftLength = fftLength / 2;
            xAxis = new float[halfFftLength];
            // df is a float here. If an epochLength of 1000 rounds to 1024, df is about 0.977 Hz
            // per bin.
            var df = (float)maxSRate / fftLength;
            for (var i = 0; i < halfFftLength; i++)
            {
                xAxis[i] = i * df;
            }

            // Too little data for one epoch: every channel gets the same zero-filled array
            // instance, and xAxis is still filled.
            if (nEpoch == 0)
            {
                var fakeFfTs = new float[halfFftLength];
                for (var i = 0; i < halfFftLength; i++)
                {
                    fakeFfTs[i] = 0f;
                }

                for (var i = 0; i < nChannel; i++)
                {
                    finalPsDs.Add(fakeFfTs);
                }

                return finalPsDs;
            }

            // Set before the transform object is built, as in the overlapping path.
            FFTEngine.FFTLength = fftLength;
            var fft = new WindowedRealFFT(epochLength, fftLength, FFTEngine, calculationSpecification.WindowType);
            for (var i = 0; i < nChannel; i++)
            {
                var seriesPs = new List<float[]>(nEpoch);
                for (var iEpoch = 0; iEpoch < nEpoch; iEpoch++)
                {
                    // Back-to-back epochs: epoch iEpoch starts at iEpoch*epochLength.
                    var epoch = ArrayHelpers.SubArray(psds[i], epochLength, iEpoch * epochLength);
                    fft.FFT(epoch);
                    seriesPs.Add(fft.GetPower());
                }

                var meanPs = ArrayHelpers.Mean(seriesPs);
                var normalizedPower = calculationSpecification.PlotNormalized ? ArrayHelpers.Normalize(meanPs) : meanPs;
                finalPsDs.Add(calculationSpecification.PlotLogValues ? _getLogPower(normalizedPower) : normalizedPower);
            }

            return finalPsDs;
        }

        /// <summary>
        /// Covert power to 10log10(P).
        /// </summary>
        private static float[] _getLogPower(IReadOnlyList<float> arr)
        {
            var count = arr.Count;
            var result = new float[count];
            for (var i = 0; i < count; i++)
            {
                // Converts power to decibels. As with Math.Log10, a power of 0 gives negative
                // infinity and a negative value gives NaN.
                result[i] = (float)(10 * Math.Log10(arr[i]));
            }

            return result;
        }
    }
}
