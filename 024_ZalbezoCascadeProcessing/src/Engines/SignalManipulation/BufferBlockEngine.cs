/*
 * Cuts a continuous multichannel stream into fixed-length blocks that may overlap. On the first
 * chunk it sizes a MultiChannelDoubleBuffer from the input data rate and the block settings. From
 * then on, every chunk, including that first one, goes to the buffer, and the engine returns
 * whatever the buffer yields.
 */
using System;
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Settings.SignalManipulation;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.CascadeProcessing.Settings.SignalProcessing;


namespace Zalbezo.CascadeProcessing.Engines.SignalManipulation
{
    public class BufferBlockEngine : ProcessingBlockBase
    {
        private MultiChannelDoubleBuffer _multiChannelBuffer;
        private bool _firstDataReceived;

        public BufferBlockEngine(ProcessingBlockSettingsBase settings)
            : base(settings)
        {

        }

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            int nChan = inputData[0].GetLength(0);

            // The channel count is only known once data arrives, so the buffer is built here.
            // After that the buffer is never rebuilt, so channel count and rate are fixed.
            if (!_firstDataReceived)
            {
                var settings = (BufferBlockSettings)Settings;
                double samplingRate = InputMetaData[0].ProcMetaData.DataRate;
                // Holds the sample count for length minus overlap. Example: 250 Hz, 1000 ms length
                // and 200 ms overlap give ceil(250*800/1000) = 200, while bufferLength is 250.
                int bufferOverlapLength = (int)Math.Ceiling(samplingRate * (settings.BufferLengthMs - settings.BufferOverlapMs) / 1000);
                int bufferLength = (int)Math.Ceiling(samplingRate * (settings.BufferLengthMs) / 1000);

                _multiChannelBuffer = new MultiChannelDoubleBuffer(nChan, bufferLength, bufferOverlapLength);

                _firstDataReceived = true;
            }

            return _multiChannelBuffer.FeedNewSamples(inputData[0]);
        }
        

    }
}
