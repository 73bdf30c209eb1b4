/*
 * Connects at construction to the first LSL stream of type EEG and reads blocks of 11 samples of
 * 20 int16 values into a flat buffer supplied by the caller. ReadData and ReadDataBool use the
 * same polling loop and differ only in what they return.
 */
using System;
using System.Linq;
using static Zalbezo.CoreUtils.Lsl.liblsl;

namespace Zalbezo.CoreUtils.Lsl
{
    public class LslReader
    {
        private StreamInlet inlet;

        /// <summary>
        /// Connect to stream
        /// </summary>
        public LslReader()
        {
            StreamInfo[] streamInfo = liblsl.resolve_stream("type", "EEG");
            // Without a timeout argument, resolve_stream blocks until a stream appears.
            inlet = new StreamInlet(streamInfo[0]);
        }

        /// <summary>
        /// Disconnect from stream
        /// </summary>
        public bool Close()
        {
            inlet.close_stream();
            return true;
        }

        /// <summary>
        /// Sample i goes to buffer[i*20] through buffer[i*20+19], so the buffer needs at least 220
        /// elements. A zero-timeout pull returns 0 when no sample is waiting, and each miss sleeps
        /// 1 ms. After 101 misses in a row the read gives up with 0; any sample that arrives resets
        /// the count. On success it returns the eleventh sample's time stamp.
        /// </summary>
        public double ReadData(Int16[] buffer)
        {
            Int16[] dataBuffer = new Int16[20];
            int timeout = 0;
            int i = 0;
            double timestamp = 0;
            while (i < 11)
            {
                timestamp = inlet.pull_sample(dataBuffer, 0);
                
                if (timestamp > 0)
                {
                    for (int k = 0; k < 20; k++)
                    {
                        buffer[i * 20 + k] = dataBuffer[k];
                    }
                    i++;
                    timeout = 0;

                }
                else
                {
                    System.Threading.Thread.Sleep(1);
                    timeout++;

                    if (timeout > 100)
                    {
                        return 0;
                    }

                }
            }
            return timestamp;
        }

        /// <summary>
        /// Same loop as ReadData, but reports success as true and a timeout as false; samples
        /// already copied stay in the buffer after false.
        /// </summary>
        public bool ReadDataBool(Int16[] buffer)
        {
            Int16[] dataBuffer = new Int16[20];
            int timeout = 0;
            int i = 0;
            while (i < 11)
            {
                var timestamp = inlet.pull_sample(dataBuffer, 0);
                if (timestamp > 0)
                {
                    for (int k = 0; k < 20; k++)
                    {
                        buffer[i * 20 + k] = dataBuffer[k];
                    }
                    i++;
                    timeout = 0;
                }
                else
                {
                    System.Threading.Thread.Sleep(1);
                    timeout++;

                    if (timeout > 100)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

}
