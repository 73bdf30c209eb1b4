/*
 * Resamples mono sample arrays between integer rates using NAudio's WDL resampler. A private
 * provider exposes an array as a one-pass sample source. The array overload wraps that provider
 * and reads a length derived from whole seconds of input. The list overload trims each channel to
 * a whole number of input-rate blocks, resamples it, and converts it back to double. Two static
 * tests write the input and output of a 256↔250 Hz conversion to text files.
 */
using System;
using System.Collections.Generic;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace Zalbezo.Common.Audio2
{
    public class ResamplerX : IResampler
    {
        private class ArraySampleProvider : ISampleProvider
        {
            private readonly float[] _src;
            /// <summary>
            /// The read position only moves forward, so each provider can be consumed once.
            /// </summary>
            private int _iSrcSample;
                
            public ArraySampleProvider(float[] arr, int samplingRate)
            {
                WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(samplingRate, 1);
                _src = arr;
            }
            
            public int Read(float[] buffer, int offset, int count)
            {
                int wrtn = 0;
                for (int i = 0; i < count; i++)
                {
                    // Once the array is exhausted, Read returns fewer than count, and 0 on later
                    // calls. This is how the resampler detects the end of input.
                    if (_iSrcSample >= _src.Length) break;
                    buffer[i + offset] = _src[_iSrcSample];
                    wrtn++;
                    _iSrcSample++;
                }
                return wrtn;
            }
            
            public WaveFormat WaveFormat { get; }
        }
        
        public static void TestDownSamplingCase()
        {
            float[] arr = ArrayHelpers.SinusoidalSignalFloat(10, 256, 1024);
            var resampler = new WdlResamplingSampleProvider(new ArraySampleProvider(arr, 256), 250);
            float[] output = new float[1000];
            resampler.Read(output, 0, 1000);
            
            arr.SaveAsASCII("DownsampleInput256.txt");
            output.SaveAsASCII("DownsampleOutput250.txt");
        }

        public static void TestUpSamplingCase()
        {
            float[] arr = ArrayHelpers.SinusoidalSignalFloat(10, 250, 1000);
            var resampler = new WdlResamplingSampleProvider(new ArraySampleProvider(arr, 250), 256);
            float[] output = new float[1024];
            resampler.Read(output, 0, 1024);
            
            arr.SaveAsASCII("UpSampleInput250.txt");
            output.SaveAsASCII("UpSampleOutput256.txt");
        }

        public float[] Resample(float[] arr, int inputSamplingRate, int outputSamplingRate)
        {
            var resampler = new WdlResamplingSampleProvider(new ArraySampleProvider(arr, inputSamplingRate), outputSamplingRate);
            // Integer division drops any partial second. For example, 1000 samples at 256 Hz to
            // 250 Hz gives 1000/256 = 3, so the output has 750 samples.
            int outLen = (arr.Length / inputSamplingRate) * outputSamplingRate;
            float[] output = new float[outLen];
            // A short read means the source could not supply enough samples for the whole-second
            // output length.
            if (resampler.Read(output, 0, outLen) != outLen)  throw new Exception("Re-sampling failed");
            return output;
        }
        
        public List<double[]> Resample(List<double[]> allData, int inputSamplingRate, int outputSamplingRate)
        {
            int n = allData.Count;
            // The channel count and trimming length come from the first channel, and the same m is
            // applied to every channel. An empty list fails here.
            int m = allData[0].Length - 1;
            // For example, a length of 1000 at 256 Hz gives m = 3·256 − 1 = 767. An exact multiple
            // keeps m as Length − 1.
            if (allData[0].Length % inputSamplingRate != 0) m = (allData[0].Length / inputSamplingRate) * inputSamplingRate - 1;   // Make it so that downsampling can be done cleanly
            var resampler = new ResamplerX();
            var allDataResampled = new List<double[]>(n);
            for (int iCh = 0; iCh < n; iCh++)
            {
                float[] arri = allData[iCh].ToFloat(0, m);
                var arr = resampler.Resample(arri, inputSamplingRate, outputSamplingRate);
                allDataResampled.Add(arr.ToDouble(false));
            }
            return allDataResampled;
        }
    }
}
