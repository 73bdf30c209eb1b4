/*
 * Keeps the most recent 12 seconds of samples in a FIFO queue. Each Feed returns a snapshot of the
 * queue and the number of samples dropped from its front, which is where the snapshot starts in
 * the overall sample stream.
 */
using System.Collections.Generic;

namespace Nordenix.Common.CascadeProcessing.Engines
{
    public class HeartRateDataFeeder
    {
        private const int DataBufferSizeSec = 12;
        protected Queue<double> Data;
        private int _dataBufferSize;
        private readonly object _dataLock;
        private int _bufferStartDataIndex;

        public HeartRateDataFeeder()
        {
            _dataLock = new object();
            _bufferStartDataIndex = 0;
        }

        public void CreateBuffer(double samplingRate)
        {
            // At 250 Hz the limit is 3000 samples; the queue is created only on the first call,
            // and later calls change only the limit.
            _dataBufferSize = (int)(samplingRate * DataBufferSizeSec);
            lock (_dataLock)
            {
                if (Data == null)
                    Data = new Queue<double>(_dataBufferSize);
            }
        }

        /// <summary>
        /// Requires CreateBuffer to have run first. Feeding 3100 samples into a 3000-sample buffer
        /// drops 100, so timeIndex becomes 100.
        /// </summary>
        public double[] Feed(double[] samples, out int timeIndex)
        {
            var sampleCount = samples.Length;

            lock (_dataLock)
            {
                for (var i = 0; i < sampleCount; i++)
                {
                    if (Data.Count >= _dataBufferSize)
                    {
                        Data.Dequeue();
                        _bufferStartDataIndex++;
                    }

                    Data.Enqueue(samples[i]);
                }

                timeIndex = _bufferStartDataIndex;
                return Data.ToArray();
            }
        }
    }
}
