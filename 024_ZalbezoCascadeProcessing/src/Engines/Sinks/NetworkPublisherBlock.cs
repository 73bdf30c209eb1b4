/*
 * Publishes the first input over the network through an injected INetworkPublisher and passes it
 * through unchanged. The first DoProcessing call starts the stream. It uses the input's row count
 * as the channel count and the upstream data rate, and builds stream info with one labelled,
 * located channel per input row label. Each later block is transposed, converted to float if that
 * format is configured, and sent. GenerateMetaData stores T0 from upstream LocalTimeMetaData.
 * Cancellation disposes the publisher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sources;
using Zalbezo.CascadeProcessing.Settings.Sinks;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.Lsl.MetaData;
using Zalbezo.Common.DataTypes.Analysis;

namespace Zalbezo.CascadeProcessing.Engines.Sinks
{
    public class NetworkPublisherBlock : ProcessingBlockBase
    {
        #region private fields

        /// <summary>
        /// Injected sender. It is started once and disposed when the task is cancelled.
        /// </summary>
        private readonly INetworkPublisher _publisher;
        private bool _streamStarted;
        /// <summary>
        /// Start time taken from upstream T0, or set from the LSL local clock when publishing
        /// starts and no positive value exists yet.
        /// </summary>
        private double _localStartTime;

        #endregion
        public NetworkPublisherBlock(NetworkPublisherBlockSettings settings, INetworkPublisher publisher)
            : base(settings)
        {
            _publisher = publisher;
            _streamStarted = false;
        }

        /// <summary>
        /// Builds the LSL stream description from the settings and input labels, then starts the
        /// publisher. An unknown data format throws ArgumentOutOfRangeException.
        /// </summary>
        private void StartPublishing(int channelCount, double samplingRate)
        {
            // sort out settings:
            var settings = (NetworkPublisherBlockSettings) Settings;
            // channel format
            string channelFormat;
            switch (settings.DataFormat)
            {
                case NetworkPublishDataFormat.Float32:
                    channelFormat = @"float32";
                    break;
                case NetworkPublishDataFormat.Double64:
                    channelFormat = @"double64";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (_localStartTime <= 0)
            {
                _localStartTime = liblsl.local_clock();
            }

            var rowLabels = settings.GetInputLabels(0);
            // Each label also gets an electrode location from ElectrodeLocation.Factory and the
            // unit "microvolts".
            var channels = new List<EEGChannel>(rowLabels.RowLabels.Length);

            channels.AddRange(from rowLabel in rowLabels.RowLabels
                select new EEGChannel
                {
                    Label = rowLabel,
                    Location = ElectrodeLocation.Factory(rowLabel),
                    Unit = "microvolts"
                });
            var metaData = new LSLEEGMetaData
            {
                Channels = channels.ToArray()
            };

            var streamInfo = new LSLStreamInfo
            {
                Name = settings.StreamName,
                Type = "EEG",
                SourceId = settings.StreamName,
                ChannelFormat = channelFormat,
                NominalSamplingRate = samplingRate,
                ChannelCount = channelCount,
                Description = metaData
            };
            _publisher.Start(streamInfo);
            _streamStarted = true;
        }

        /// <summary>
        /// Returns timestamps that end at the current LSL time, spaced by one sample period, oldest
        /// first. For example, 3 samples at 100 Hz with a clock of 10.0 give 9.98, 9.99 and 10.0.
        /// </summary>
        private double[] _generateTimeSamples(int nSamples)
        {
            var tNow = liblsl.local_clock();
            var timeSample = new double[nSamples];
            for (var i = nSamples - 1; i >= 0; i--)
            {
                timeSample[nSamples - i - 1] = tNow - i / InputMetaData[0].ProcMetaData.DataRate;
            }

            return timeSample;
        }

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            // check if it is started
            if (!_streamStarted)
            {
                // Publishing starts only once. Later changes in row count or rate do not restart
                // the stream.
                StartPublishing(inputData[0].GetLength(0),InputMetaData[0].ProcMetaData.DataRate);
            }

            var settings = (NetworkPublisherBlockSettings) Settings;
            // The block is transposed before sending. Both formats send this transposed matrix.
            double[,] traTrodes = inputData[0].Transpoze();

            switch (settings.DataFormat)
            {
                case NetworkPublishDataFormat.Float32:
                    // convert to float
                    var traTrodesFloat = traTrodes.ToSinglePrecision();
                    // send data
                    _publisher.SendData(traTrodesFloat);
                    break;
                case NetworkPublishDataFormat.Double64:
                    // send data
                    _publisher.SendData(traTrodes);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // just pass through
            return inputData[0];
        }

        protected override void TaskCancelled()
        {
            _publisher.Dispose();
        }

        protected override MetaDataEventArgs GenerateMetaData()
        {
            // Only an upstream LocalTimeMetaData payload updates the start time. Other metadata
            // leaves it unchanged.
            if (InputMetaData[0].ProcMetaData.MetaData is LocalTimeMetaData mData)
            {
                _localStartTime = mData.T0;
            }
            return base.GenerateMetaData();
        }
    }
}
