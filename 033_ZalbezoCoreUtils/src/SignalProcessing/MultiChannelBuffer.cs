using System;
using System.Collections.Generic;

namespace Zalbezo.CoreUtils.SignalProcessing
{
    /// <summary>
    /// Rolling fixed-length window per channel. Each queue always holds exactly bufferSize values,
    /// starting as zeros.
    /// </summary>
    public abstract class MultiChannelBuffer<T> where T : class
    {
        private readonly int _nSkip;
        protected readonly int NChannel;

        protected readonly List<Queue<double>> Buffer;
        private int _iSkip;

        /// <summary>
        /// Compute the new result each time new data is available and return the results.
        /// </summary>
        protected abstract T ProcessBuffer();

        protected MultiChannelBuffer(int nChannel, int bufferSize, int nSkip)
        {
            NChannel = nChannel;
            _nSkip = nSkip;
            Buffer = new List<Queue<double>>(nChannel);
            for (int i = 0; i < nChannel; i++)
            {
                var queue = new Queue<double>(bufferSize);

                // enqueue empty buffer to wait for inputs.
                for (int j = 0; j < bufferSize; j++)
                {
                    queue.Enqueue(0.0);
                }

                Buffer.Add(queue);
            }
        }

        /// <summary>
        /// Feed new data to the buffer.
        /// </summary>
        /// <param name="inputArr">New data. The first axis corresponds to channels while the second axis corresponds to samples.</param>
        public T FeedNewSamples(double[,] inputArr)
        {
            int nChannel = inputArr.GetLength(0);
            int nSample = inputArr.GetLength(1);

            // Stays null when fewer than nSkip samples arrived since the last result. When several
            // results fall within one call, only the last is returned.
            T output = default(T);
            for (var iSample = 0; iSample < nSample; iSample++)
            {
                // Input with more channels than the buffer throws. With fewer channels, only those
                // channels advance.
                for (int iChannel = 0; iChannel < nChannel; iChannel++)
                {
                    // Dequeue before enqueue keeps each queue at bufferSize.
                    Buffer[iChannel].Dequeue();
                    Buffer[iChannel].Enqueue(inputArr[iChannel, iSample]);
                }

                _iSkip++;
                // With nSkip at 0 or 1, a result is computed after every sample.
                if (_iSkip >= _nSkip)
                {
                    _iSkip = 0;
                    output = ProcessBuffer();
                }
            }

            return output;
        }

        /// <summary>
        /// Convert the buffer to a 2-D array. The first axis corresponds to channels
        /// and the second axis corresponds to samples.
        /// </summary>
        protected double[,] GetBufferAsArray()
        {
            int nChannel = Buffer.Count;
            // Assumes all channels share the first channel's length.
            int nSample = Buffer[0].Count;
            double[,] data = new double[nChannel, nSample];
            for (int iChannel = 0; iChannel < nChannel; iChannel++)
            {
                int iSample = 0;
                foreach (double s in Buffer[iChannel])
                {
                    data[iChannel, iSample] = s;
                    iSample++;
                }
            }

            return data;
        }
    }
}
