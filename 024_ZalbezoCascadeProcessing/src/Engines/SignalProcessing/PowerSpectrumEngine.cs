/*
 * Produces a sliding-FFT spectrum that advances by a hop of samples. It also defines
 * SpectrumMetaData, which downstream spectral blocks read for sampling rate and FFT size.
 * GenerateMetaData derives the hop from FFT length minus overlap and sets the FFT size. On the
 * first chunk, if chunks are longer than the hop, the overlap setting is rewritten, the metadata
 * is regenerated and announced again, and a log message is raised. Each output stacks scaled power
 * rows above phase rows, or is null when the sliding FFT yields no frame.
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
    /// <summary>
    /// Travels in BlockMetaData.MetaData, so downstream blocks can turn band definitions into bin
    /// indices.
    /// </summary>
    public class SpectrumMetaData
    {
        public double TimeDomainSamplingRate { get; set; }
        public int Nfft { get; set; }
    }

    public class PowerSpectrumEngine : PowerSpectrumEngineBase
    {
        private SlidingFFT _slidingFFT;
        private int _nSkip;

        public PowerSpectrumEngine(ProcessingBlockSettingsBase settings, IFFT fftEngine)
            : base(settings, fftEngine)
        {
                     
        }

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            int nChan = inputData[0].GetLength(0);
            double scaling = ((SpectrumBlockSettings)Settings).Scaling;

            if (!FirstDataReceived)
            {
                int chunkLength = inputData[0].GetLength(1);
                if (chunkLength > _nSkip)
                {
                    var settings = (SpectrumBlockSettings)Settings;
                    double sourceDataRate = InputMetaData[0].ProcMetaData.DataRate;
                    // Sets the overlap so the hop equals one chunk. Example: 250 Hz, a 1000 ms FFT
                    // and 50-sample chunks give overlap floor(1000 − 200) = 800 ms, so the hop
                    // becomes ceil(250*200/1000) = 50.
                    settings.FFTOverlapMs = (int)(Math.Floor(settings.FFTLengthMs - chunkLength * 1000 / sourceDataRate));
                    // Regenerating the metadata recomputes the hop and the output rate and sends
                    // them downstream.
                    OnMetaDataReady(GenerateMetaData());
                    LogNewMessage(new LogMessageEventArgs()
                    {
                        Message =
                            "The Spectrum block settings updated to match the source block data rate."
                    });
                }
                

                if (scaling <= 0)
                    throw new Exception("Spectrum scaling invalid");


                _slidingFFT = new SlidingFFT(FFTEngine.FFTLength, _nSkip, nChan, FFTEngine);
                FirstDataReceived = true;
            }
            

            FFTResult fftResult = _slidingFFT.FeedNewSamples(inputData[0]);


            // Scaling is applied to power only; phase is left as is.
            if (fftResult != null)
                ArrayHelpers.ScalarMultiply(fftResult.Power, scaling);

            return fftResult?.Power.ConcatVertical(fftResult.Phase);
        }
        

        protected override MetaDataEventArgs GenerateMetaData()
        {
            var settings = (SpectrumBlockSettings) Settings;
            double samplingRate = InputMetaData[0].ProcMetaData.DataRate;
            // Example: 256 Hz, 1000 ms length and 500 ms overlap give a hop of ceil(128) = 128, so
            // the output rate is 256/128 = 2 Hz.
            _nSkip = (int)Math.Ceiling(samplingRate * (settings.FFTLengthMs - settings.FFTOverlapMs) / 1000);
            FFTEngine.FFTLength = settings.CalcFFTLength(samplingRate);

            return new MetaDataEventArgs()
            {
                ProcMetaData = new BlockMetaData()
                {
                    DataRate = samplingRate/ _nSkip,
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
