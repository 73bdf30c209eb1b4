/*
 * Estimates one channel's average power spectrum by splitting the recording into consecutive,
 * non-overlapping 1024-sample blocks. Each block goes through a single-channel sliding FFT, and
 * the block spectra are averaged.
 */
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.CoreUtils.Recording;
using System.Collections.Generic;
using System;

namespace Zalbezo.CoreUtils.SignalProcessing
{
    public class SimpleSpectrumAnalysis
    {
        private readonly IFFT _fftEngine;
       
        public SimpleSpectrumAnalysis(IFFT fftEngine)
        {
            _fftEngine = fftEngine;
        }

        public double[,] CalculatePowerSpectra(RecordingChunk recording, int channo, out double df)
        {
            if(recording == null || !recording.IsValid()) throw new Exception("Not a valid recording.");
            if (channo >= recording.Channels.Count) throw new Exception("Channel number exceeds number of channels.");

            // Window and step are both 1024 on one channel, so each fed block fills the buffer
            // exactly once.
            var slidingFft = new SlidingFFT(1024, 1024, 1, _fftEngine);
            var nSkip = 0;
            // The loop bound comes from channel 0's length, not from the chosen channel.
            var totalDataLength = recording.Channels[0].Data.Length;
            var powSpectra = new List<double[,]>();
            // The strict comparison drops a final block that fits exactly. For example, with 2048
            // samples only the block at 0 is used.
            while (nSkip + 1024 < totalDataLength)
            {
                var data = new double[1, 1024];
                for (var i = 0; i < 1024; i++)                
                    data[0, i] = recording.Channels[channo].Data[nSkip + i];

                var result = slidingFft.FeedNewSamples(data);
                powSpectra.Add(result.Power);
                nSkip += 1024;
            }
            // Bin width in Hz, for example 256 / 1024 = 0.25 Hz.
            df = recording.CommonSamplingRate / 1024.0;
            return ArrayHelpers.Mean(powSpectra);
        }
    }
}
