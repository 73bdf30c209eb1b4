/*
 * Extends the windowed FFT to inputs longer than one transform. It splits the data into
 * consecutive non-overlapping slices of FFT length, transforms each slice, and stores per-slice
 * power, phase and optionally magnitude. The getters return element-wise means over those slices.
 * Input shorter than one slice is zero-padded and transformed once. Cancellation is checked before
 * starting and after each slice, so a stop leaves means over the slices already done.
 */
using System;
using System.Collections.Generic;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using MathNet.Numerics.IntegralTransforms;
using System.Numerics;
using System.Threading;

namespace Zalbezo.CoreUtils.SignalProcessing
{
    public class WindowedAveragedRealFFT : WindowedRealFFT
    {
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly bool _calculateMagnitude;
        private List<float[]> _powers;
        private List<float[]> _phases;
        private List<float[]> _magnitudes;

        /// <summary>
        /// calculateMagnitude must be true for GetMag to work; otherwise magnitudes are never
        /// stored.
        /// </summary>
        public WindowedAveragedRealFFT(int dataLength, int fftLength, IFFT fftEngine, FFTWindowType windowType = FFTWindowType.Hanning, CancellationTokenSource cancellationTokenSource = null, bool calculateMagnitude = false) : 
            base(dataLength, fftLength, fftEngine, windowType)
        {
            _calculateMagnitude = calculateMagnitude;
            _cancellationTokenSource = cancellationTokenSource;
        }

        public override void FFT(double[] data)
        {
            if (_cancellationTokenSource != null && _cancellationTokenSource.IsCancellationRequested)
                return;

            var dataLength = data.Length;
            var fftLength = FFTEngine.FFTLength;
            // Leftover samples are ignored. For example, 2500 samples with an FFT length of 1024
            // give 2 slices, and the last 452 samples are dropped.
            var nSlices = dataLength / fftLength;
            _powers = new List<float[]>(nSlices <= 0 ? 1 : nSlices);
            _phases = new List<float[]>(nSlices <= 0 ? 1 : nSlices);
            if (_calculateMagnitude)
                _magnitudes = new List<float[]>(nSlices <= 0 ? 1 : nSlices);

            // For example, 600 samples are zero-padded to 1024. Magnitude here is the square root
            // of power rather than the engine's own magnitude.
            if (nSlices <= 0)
            {
                base.FFT(ArrayHelpers.ZeroPad(data, fftLength));
                var powers = FFTEngine.GetPower();
                _powers.Add(powers);
                if (_calculateMagnitude)
                    _magnitudes.Add(powers.Sqrt());
                
                _phases.Add(FFTEngine.GetPhase());
            }
            else
            {
                // Each slice replaces the engine's output, so its results are copied into the
                // lists before the next slice runs.
                for (var i = 0; i < nSlices; i++)
                {
                    base.FFT(data.SubArray(fftLength, i * fftLength));
                    _powers.Add(FFTEngine.GetPower());
                    _phases.Add(FFTEngine.GetPhase());
                    if (_calculateMagnitude)   
                        _magnitudes.Add(FFTEngine.GetMag());
                    if (_cancellationTokenSource != null && _cancellationTokenSource.IsCancellationRequested)
                        return;
                }
            }
        }

        /// <summary>
        /// Throws unless magnitudes were enabled in the constructor.
        /// </summary>
        public override float[] GetMag()
        {
            if (!_calculateMagnitude) throw new Exception("magnitudes not calculated. please set in the constructor");

            return _magnitudes.Mean();
        }

        /// <summary>
        /// Mean power over all stored slices, bin by bin.
        /// </summary>
        public override float[] GetPower()
        {
            return _powers.Mean();
        }

        /// <summary>
        /// Phases are averaged arithmetically, bin by bin.
        /// </summary>
        public override float[] GetPhase()
        {
            return _phases.Mean();
        }
    }
}
