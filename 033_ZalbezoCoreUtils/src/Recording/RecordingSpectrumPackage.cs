using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using MathNet.Numerics.Statistics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalbezo.CoreUtils.Recording
{
    public class RecordingSpectrumPackage
    {
        /// <summary>
        /// spectrum data (power values)
        /// first dimension : Channel number
        /// second dimension : Epoch number
        /// third dimension : Freqency no.
        /// </summary>
        public List<List<float[]>> Spectrums { get; set; }

        /// <summary>
        /// spectrum data (phase value)
        /// numbers are between \pi and  \-pi
        /// first dimension : Channel number
        /// second dimension : Epoch number
        /// third dimension : Freqency no.
        /// </summary>
        public List<List<float[]>> Phases { get; set; }

        /// <summary>
        /// corresponding frequencies for third dimension
        /// </summary>
        public double[] FreqAxis { get; set; }

        /// <summary>
        /// ChannelNames
        /// </summary>
        public List<string> ChannelNames { get; set; }

        /// <summary>
        /// Helper method to create a spectrum package out of an xdf file
        /// </summary>
        /// <param name="xdfFilePath"></param>
        /// <param name="bufferLengthSec"></param>
        /// <returns></returns>
        public static RecordingSpectrumPackage FromXDFFile(IFFT fft,string xdfFilePath, int bufferLengthSec = 2)
        {
            // Reads an XDF recording, filters each channel, and splits it into overlapping epochs
            // to compute power and phase spectra.
            RecordingChunkXDFMetaData<LSLStreamInfo> metadata;
            RecordingChunk chunk = RecordingChunk.FromXDFFile(xdfFilePath,out  metadata);
            List<double[]> data = chunk.GetData();
            int lengthOfData = data.Count;
            List<SimpleFeedbackFilterIIR> filters = new List<SimpleFeedbackFilterIIR>(lengthOfData);
            // Each channel gets its own filter instance, so filter state from one channel never
            // carries into another.
            for (int i = 0; i < lengthOfData; i++)
            {
                var f = new SimpleFeedbackFilterIIR(chunk.CommonSamplingRate);
                filters.Add(f);
            }

            var tmpData = new List<double[]>(lengthOfData);
            for (int i = 0; i < lengthOfData; i++)
            {
                var tmp = filters[i].Filter(data[i]);
                tmpData.Add(tmp);
            }

            var spectrumCalc = new MultipleEpochPowerSpectrumCalculator(fft);
            // Epochs are bufferLengthSec long with 50% overlap and a Hamming window, and the
            // values are linear and not normalized. Example: at 256 Hz with 2 s epochs, each epoch
            // is 512 samples and the next starts 256 samples later.
            var spectrums = spectrumCalc.GetAllPowerSpectrumsMultipleEpochs(tmpData, (int) chunk.CommonSamplingRate,
                new EpochPowerSpectrumCalculationSpecification()
                {
                    EpochLength = bufferLengthSec,
                    OverLapPercent = 50,
                    PlotLogValues = false,
                    PlotNormalized = false,
                    WindowType = FFTWindowType.Hamming
                }, out double[] freqAxis, out List<List<float[]>> phases);

            return new RecordingSpectrumPackage
            {
                Spectrums = spectrums,
                Phases = phases,
                FreqAxis = freqAxis,
                ChannelNames = chunk.GetChannelNames()
            };
        }

        /// <summary>
        /// Gets the frequency mask
        /// </summary>
        /// <param name="fMin">Minimum frequency</param>
        /// <param name="fMax">Maximum frequency</param>
        /// <returns>an array of indexes</returns>
        /// <exception cref="ArgumentException"></exception>
        public int[] GetFreqMask(double fMin, double fMax)
        {
            // Both bounds are inclusive and fMin may equal fMax. The indexes come back in
            // ascending order, and the array is empty when no frequency falls in the range.
            if (FreqAxis == null || FreqAxis.Length == 0)
            {
                throw new ArgumentException("Frequency axis array cannot be null or empty");
            }

            if (fMin > fMax)
            {
                throw new ArgumentException("Minimum frequency cannot be greater than maximum frequency");
            }

            List<int> freqMask = new List<int>();
            for (int i = 0; i < FreqAxis.Length; i++)
            {
                var freq = FreqAxis[i];
                if (freq >= fMin && freq <= fMax)
                {
                    freqMask.Add(i);
                }
            }

            return freqMask.ToArray();
        }

        /// <summary>
        /// Gets the spectrum data averaged over Channel
        /// </summary>
        /// <param name="channelMask">Channels to be included for averaging</param>
        /// <returns></returns>
        public List<double[]> MeanOverChannels(int[] channelMask)
        {
            // Every channel is assumed to have the same epoch and frequency counts as channel 0.
            // The result is indexed [epoch][frequency].
            var epochCount = this.Spectrums[0].Count;
            var freqCount = this.Spectrums[0][0].Length;

            var result = new List<double[]>(epochCount);
            for (int i = 0; i < epochCount; i++)
            {
                result.Add(new double[freqCount]);
            }

            // The buffer is reused; since it is exactly as long as the mask, every slot is
            // overwritten on each pass.
            var tmp = new float[channelMask.Length];
            for (int epochIndex = 0; epochIndex < epochCount; epochIndex++)
            {
                for (int freqIndex = 0; freqIndex < freqCount; freqIndex++)
                {
                    for (int i = 0; i < channelMask.Length; i++)
                    {
                        var channelIndex = channelMask[i];
                        tmp[i] = this.Spectrums[channelIndex][epochIndex][freqIndex];
                    }

                    result[epochIndex][freqIndex] = tmp.Mean();
                }

            }
            return result;

        }

        /// <summary>
        /// Gets the mean over the frequencies
        /// </summary>
        /// <param name="data">Source data</param>
        /// <param name="freqMask">The frequency mask to be applied</param>
        /// <returns></returns>
        public static double[] MeanOverFrequencies(List<double[]> data, int[] freqMask)
        {

            var epochCount = data.Count;

            var result = new double[epochCount];

            var freqCount = freqMask.Length;
            var tmp = new double[freqCount];


            for (int epochIndex = 0; epochIndex < epochCount; epochIndex++)
            {
                for (int i = 0; i < freqMask.Length; i++)
                {
                    var freqIndex = freqMask[i];
                    tmp[i] = data[epochIndex][freqIndex];
                }

                result[epochIndex] = tmp.Mean();

            }
            return result;
        }
    }
}
