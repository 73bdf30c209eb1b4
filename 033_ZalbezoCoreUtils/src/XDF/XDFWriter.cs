using System;
using System.Collections.Generic;
using System.IO;
using Zalbezo.CoreUtils.Lsl;
using static Zalbezo.CoreUtils.Lsl.liblsl;

namespace Zalbezo.CoreUtils.XDF
{
    /// <summary>
    /// Writes a recording file. The constructor writes the magic code and file header at once, so
    /// stream headers and sample chunks must follow through the methods below. Call Dispose to
    /// flush the file.
    /// </summary>
    public class XDFWriter : IDisposable
    {
        private readonly BinaryWriter _writer;

        public XDFWriter(string fullPath)
        {
            // FileMode.Create overwrites an existing file. FileShare.None keeps other handles out
            // until Dispose.
            FileStream outfile = new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.None);
            _writer = new BinaryWriter(outfile);
            XDFChunk.WriteMagicCode(_writer);
            FileHeaderChunk header = new FileHeaderChunk();
            header.WriteChunk(_writer);
        }

        /// <summary>
        /// Writes a <see cref="StreamHeaderChunk"/> to the file.
        /// </summary>
        public void WriteStreamHeader(LSLStreamInfoBase streamInfo, int streamId)
        {
            // Ids must be positive. Samples chunks refer back to the stream by this id.
            if (streamId <= 0)
            {
                throw new Exception("Stream id must be greater than zero.");
            }
            
            streamInfo.WriteStreamHeaderChunk(streamId, _writer);
        }

        /// <summary>
        /// Converts the given data to a list of double arrays. The samples
        /// are the first (outermost) axis and channels are the second axis.
        /// </summary>
        private static List<double[]> _convertData2SamplesList(double[,] data)
        {
            int nSamples = data.GetLength(0);
            int nChannels = data.GetLength(1);
            List<double[]> samples = new List<double[]>(nSamples);
            for (int iSample = 0; iSample < nSamples; iSample++)
            {
                double[] sample = new double[nChannels];
                for (int iChannel = 0; iChannel < nChannels; iChannel++)
                {
                    sample[iChannel] = data[iSample, iChannel];
                }

                samples.Add(sample);
            }

            return samples;
        }

        /// <summary>
        /// Writes double samples to a <see cref="SamplesChunk{T}"/> chunk.
        /// </summary>
        public void WriteDoubleChunk(int streamId, double[,] samples, double[] timestamps = null)
        {
            WriteDoubleChunk(streamId, _convertData2SamplesList(samples), timestamps);
        }

        /// <summary>
        /// Writes double samples to a <see cref="SamplesChunk{T}"/> chunk.
        /// </summary>
        public void WriteDoubleChunk(int streamId, List<double[]> samples, double[] timestamps)
        {
            // The chunk size argument is the channel count, taken from the first sample. An empty
            // list throws here.
            SamplesChunk<double> chunk =
                new SamplesChunk<double>((ulong)samples[0].Length, channel_format_t.cft_double64);
            chunk.StreamId = streamId;
            chunk.Samples = samples;
            chunk.TimeStamps = timestamps;
            chunk.WriteChunk(_writer);
        }
        
        /// <summary>
        /// Writes single samples to a <see cref="SamplesChunk{T}"/> chunk.
        /// </summary>
        public void WriteSingleChunk(int streamId, List<float[]> samples, double[] timestamps)
        {
            SamplesChunk<float> chunk =
                new SamplesChunk<float>((ulong)samples[0].Length, channel_format_t.cft_float32);
            chunk.StreamId = streamId;
            chunk.Samples = samples;
            chunk.TimeStamps = timestamps;
            chunk.WriteChunk(_writer);
        }
        
        /// <summary>
        /// Writes integer samples to a <see cref="SamplesChunk{T}"/> chunk.
        /// </summary>
        public void WriteIntegerChunk(int streamId, List<int[]> samples, double[] timestamps)
        {
            SamplesChunk<int> chunk =
                new SamplesChunk<int>((ulong)samples[0].Length, channel_format_t.cft_int32);
            chunk.StreamId = streamId;
            chunk.Samples = samples;
            chunk.TimeStamps = timestamps;
            chunk.WriteChunk(_writer);
        }

        /// <summary>
        /// Writes string samples to a <see cref="SamplesChunk{T}"/> chunk.
        /// </summary>
        public void WriteStringChunk(int streamId, List<string[]> samples)
        {
            WriteStringChunk(streamId, samples, null);
        }
        
        /// <summary>
        /// Writes string samples to a <see cref="SamplesChunk{T}"/> chunk.
        /// </summary>
        public void WriteStringChunk(int streamId, List<string[]> samples, double[] timestamps)
        {
            // Unlike the numeric writers, the size argument here is the sample count, not the
            // channel count.
            SamplesChunk<string> chunk = new SamplesChunk<string>((ulong)samples.Count, channel_format_t.cft_string);
            chunk.StreamId = streamId;
            chunk.Samples = samples;
            chunk.TimeStamps = timestamps;
            chunk.WriteChunk(_writer);
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Dispose can run more than once, but the writer is closed after the first call.
            if (_writer == null)
            {
                return;
            }

            _writer.Flush();
            _writer.Close();
            _writer.Dispose();
        }
    }
}
