/*
 * Publishes data chunks to an LSL outlet. Each chunk is stamped with the next time stamp from a
 * queue that data sources feed, or with the current LSL local clock when the queue is empty or
 * nothing has been fed since Start. Feeding, resetting and dequeuing share a lock on the queue.
 * SendData does nothing until Start has created the outlet.
 */
using System;
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Lsl;
using static Zalbezo.CoreUtils.Lsl.liblsl;

namespace Zalbezo.CascadeProcessing.LSL
{
    public class LSLNetworkPublisher:INetworkPublisher
    {
        private readonly Queue<double> _timeStampQueue;
        private StreamOutlet _outlet;
        private bool _timeStampingActive;

        private double _getLastTimeStamp()
        {
            if (!_timeStampingActive)
            {
                return liblsl.local_clock();
            }

            lock (_timeStampQueue)
            {
                if (_timeStampQueue.Count <= 0)
                {
                    return liblsl.local_clock();
                }
                var t = _timeStampQueue.Dequeue();
                // A queued stamp of zero or less throws instead of being published.
                if (t <= 0)
                {
                    throw new Exception("zero time stamp!");
                }

                return t;
            }
        }
        public LSLNetworkPublisher()
        {
            _timeStampQueue = new Queue<double>();
        }
        public void ResetTimeStampQueue()
        {
            lock (_timeStampQueue)
            {
                _timeStampQueue.Clear();
            }

        }

        public void FeedTimeStamp(double timeStamp)
        {
            lock (_timeStampQueue)
            {
                _timeStampQueue.Enqueue(timeStamp);
            }

            _timeStampingActive = true;
        }
        public void Start(LSLStreamInfo streamInfo)
        {
            var info = streamInfo.ToInletInfo();
            _outlet = new StreamOutlet(info);
            // Stamping stays off after Start until the first FeedTimeStamp, so chunks sent before
            // then use the local clock.
            _timeStampingActive = false;
        }

        public void SendData(float[,] data)
        {
            _outlet?.push_chunk(data, _getLastTimeStamp());
        }

        public void SendData(double[,] data)
        {
            _outlet?.push_chunk(data, _getLastTimeStamp());
        }

        public void Dispose()
        {
            _outlet?.Dispose();
        }
    }
}
