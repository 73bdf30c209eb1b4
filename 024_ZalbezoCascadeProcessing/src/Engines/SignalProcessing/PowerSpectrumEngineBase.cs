/*
 * Computes a Hanning-windowed spectrum of each input chunk, one FFT per channel. It returns scaled
 * power rows stacked above phase rows, each block channels × FFTLength/2. GenerateMetaData sets
 * the FFT length from the settings and input rate. The windowed FFT is built once, on the first
 * chunk, with that chunk's length. The output rate is the input rate divided by the FFT length.
 */
using System;
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Settings;
using Zalbezo.Common.DataTypes;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.CascadeProcessing.Settings.SignalProcessing;


namespace Zalbezo.CascadeProcessing.Engines.SignalProcessing
{
    public class PowerSpectrumEngineBase : SpectralVariableEngineBase
    {
        protected readonly IFFT FFTEngine;
        private WindowedRealFFT _windowedRealFFT;
        /// <summary>
        /// Protected so that the derived sliding engine shares the same first-chunk flag.
        /// </summary>
        protected bool FirstDataReceived;

        public PowerSpectrumEngineBase(ProcessingBlockSettingsBase settings, IFFT fftEngine)
            : base(settings)
        {
            FFTEngine = fftEngine;            
        }

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            int nChan = inputData[0].GetLength(0);
            double scaling = ((SpectrumBlockBaseSettings)Settings).Scaling;

            if (!FirstDataReceived)
            {
                _windowedRealFFT = new WindowedRealFFT(inputData[0].GetLength(1), FFTEngine.FFTLength, FFTEngine, FFTWindowType.Hanning);
                // The scaling must be positive; it is checked only once, on the first chunk.
                if (scaling <= 0)
                    throw new Exception("Spectrum scaling invalid");
                FirstDataReceived = true;
            }

           

            // Half of the FFT bins are kept. Example: a 512-point FFT gives 256 bins per channel.
            int nFreq = FFTEngine.FFTLength / 2;
            double[,] power = new double[nChan, nFreq];
            double[,] phase = new double[nChan, nFreq];


            for (int iChan = 0; iChan < nChan; iChan++)
            {
                double[] epoch = inputData[0].GetRow(iChan);

                _windowedRealFFT.FFT(epoch);
                // The scaling is cast to float before it multiplies the power.
                double[] powerifft = _windowedRealFFT.GetPower().ScalarMultiply((float)scaling).ToDouble(false);
                double[] phaseifft = _windowedRealFFT.GetPhase().ToDouble(false);

                for (int freqIndex = 0; freqIndex < nFreq; freqIndex++)
                {
                    power[iChan, freqIndex] = powerifft[freqIndex];
                    phase[iChan, freqIndex] = phaseifft[freqIndex];
                }
            }


            return power.ConcatVertical(phase);
        }


        protected override MetaDataEventArgs GenerateMetaData()
        {
            var settings = (SpectrumBlockBaseSettings)Settings;
            double samplingRate = InputMetaData[0].ProcMetaData.DataRate;
            FFTEngine.FFTLength = settings.CalcFFTLength(samplingRate);

            return new MetaDataEventArgs()
            {
                ProcMetaData = new BlockMetaData()
                {
                    DataRate = samplingRate / FFTEngine.FFTLength,
                    MetaData = new SpectrumMetaData()
                    {
                        Nfft = FFTEngine.FFTLength,
                        TimeDomainSamplingRate = samplingRate
                    }
                }
            };
        }
    }
}
