/*
 * Computes per-epoch features for the selected channels over a range of bins of a large recording
 * file, two bins at a time. For each pair it moves the file to each bin in turn, takes that bin's
 * chunk and starts one task per channel. It then waits for all of them and appends the two bins'
 * results to CalculatedFeatures in bin order. An odd last bin is handled alone after the loop.
 * Each task cuts its channel's data into whole epochs and passes each one to an epoch calculator
 * from the overridable factory method. The same factory also supplies the feature titles for each
 * channel type.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zalbezo.CoreUtils.Extensions;
using Zalbezo.CoreUtils.Recording;

namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.Base
{
    public class LargeFileBatchCalculatorBase
    {
        /// <summary>
        /// The file holds a single current position set by Move, so CurrentChunk is read right
        /// after each Move and before the next one.
        /// </summary>
        protected readonly LargeDataFileBase LargeFile;
        protected readonly BatchFeatureCalculationSpecs Specs;

        /// <summary>
        /// Raised on the calling thread once per processed bin pair; the odd last bin raises no
        /// progress event.
        /// </summary>
        public event EventHandler<BatchProcessEventArgs> BatchProgress;

        /// <summary>
        /// Null until Calculate runs; each call replaces it, and after cancellation it holds only
        /// the bins finished so far.
        /// </summary>
        public FeatureCalculationResult CalculatedFeatures { get; private set; }

        public LargeFileBatchCalculatorBase(LargeDataFileBase largeFile, BatchFeatureCalculationSpecs specs)
        {
            Specs = specs;
            LargeFile = largeFile;
        }

        /// <summary>
        /// Called once per channel task and once per new channel type in CalculateFeatureTitles, so
        /// overrides should return a fresh calculator.
        /// </summary>
        protected virtual EpochFeatureCalculatorBase CreateSingleEpochFeatureCalculator(
            ImportedChannelDefinition channelDefinition)
        {
            return new EpochFeatureCalculatorBase(channelDefinition);
        }

        /// <summary>
        /// Bundles a channel definition with its bin samples so both can pass as the single state
        /// object that StartNew accepts.
        /// </summary>
        private class ChannelDefAndData
        {
            public ImportedChannelDefinition ChannelDefinition { get; set; }
            public double[] Data { get; set; }
        }

        /// <summary>
        /// Maps the spec index to the channel's original index, then to that channel's position
        /// inside the chunk.
        /// </summary>
        private ChannelDefAndData _getChannelDefAndData(RecordingChunk chunk, int iChannel)
        {
            var channelDef = Specs.ChannelsToCalculate[iChannel];
            var chunkChannelIndex = LargeFile.GetChunkChannelIndex(channelDef.OriginalChannelIndex);
            return new ChannelDefAndData {ChannelDefinition = channelDef, Data = chunk.Channels[chunkChannelIndex].Data};
        }

        public FeatureTitlesList CalculateFeatureTitles()
        {
            var channels = Specs.ChannelsToCalculate;

            var featureTitlesDictionary = new FeatureTitlesList();
            foreach (var channel in channels)
            {
                // Titles come from the first channel of each type; later channels of the same type
                // are skipped.
                if (featureTitlesDictionary.GetTitle(channel.Type) == null)
                {
                    var singleEpochFeatureCalculator = CreateSingleEpochFeatureCalculator(channel);
                    featureTitlesDictionary.Add(new FeatureTitleElement
                    {
                        ChannelType = channel.Type,
                        Titles = singleEpochFeatureCalculator.GetFeatureTitles()
                    });
                }
            }
            return featureTitlesDictionary;
        }

        public void Calculate(CancellationToken ctToken)
        {
            if (ctToken.IsCancellationRequested)
                return;

            var nChannelsToCalculate = Specs.ChannelsToCalculate.Count;
            int nBins;
            int startBin;

            // A negative bound on either side means the whole file; for example, StartBin 3 and
            // EndBin 7 give nBins 5 and startBin 3.
            if (Specs.StartBin < 0 || Specs.EndBin < 0)
            {
                nBins = LargeFile.NOfBins;
                startBin = 0;
            }
            else
            {
                nBins = Specs.EndBin - Specs.StartBin + 1;
                startBin = Specs.StartBin;
            }

            var isEven = nBins % 2 == 0;
            // With nBins 5, roundedNBins is 4, so the loop runs for iBin 3 and 5 and bin 7 is left
            // for the odd-bin step.
            var roundedNBins = isEven ? nBins : nBins - 1;

            // Slots [0, n) hold the first bin's tasks and [n, 2n) the second bin's; the array is
            // reused on every pass.
            var nTasksPerLoop = 2 * nChannelsToCalculate;
            var calculateFeatureTasks = new Task<ChannelFeatures>[nTasksPerLoop];

            CalculatedFeatures = new FeatureCalculationResult
            {
                FeaturesList = new List<BinFeatures>(nBins),
                FeatureTitlesDictionary = CalculateFeatureTitles()
            };

            if (ctToken.IsCancellationRequested)
                return;

            for (var iBin = startBin; iBin < roundedNBins + startBin; iBin += 2)
            {
                LargeFile.Move(iBin);
                var currentChunk1 = LargeFile.CurrentChunk;
                for (var iChannel = 0; iChannel < nChannelsToCalculate; iChannel++)
                    calculateFeatureTasks[iChannel] =
                        Task<ChannelFeatures>.Factory.StartNew(CalculateFeatures, _getChannelDefAndData(currentChunk1, iChannel), ctToken);

                LargeFile.Move(iBin + 1);
                var currentChunk2 = LargeFile.CurrentChunk;
                for (var iChannel = nChannelsToCalculate; iChannel < nTasksPerLoop; iChannel++)
                    calculateFeatureTasks[iChannel] =
                        Task<ChannelFeatures>.Factory.StartNew(CalculateFeatures, _getChannelDefAndData(currentChunk2, iChannel - nChannelsToCalculate), ctToken);

                Task.WaitAll(calculateFeatureTasks);

                // On cancellation the results of the current pair are dropped and nothing more is
                // added.
                if (ctToken.IsCancellationRequested)
                    return;

                //First bin
                var binFeatures = new BinFeatures(nChannelsToCalculate);
                for (var iChannel = 0; iChannel < nChannelsToCalculate; iChannel++)
                    binFeatures.Add(calculateFeatureTasks[iChannel].Result);
                CalculatedFeatures.FeaturesList.Add(binFeatures);

                //Second bin
                binFeatures = new BinFeatures(nChannelsToCalculate);
                for (var iChannel = nChannelsToCalculate; iChannel < nTasksPerLoop; iChannel++)
                {
                    binFeatures.Add(calculateFeatureTasks[iChannel].Result);
                }
                CalculatedFeatures.FeaturesList.Add(binFeatures);

                // With startBin 3, iBin 5 gives 4 processed bins, so the percentage is 4*100/4 =
                // 100 using integer division.
                var processedBins = iBin - startBin + 2;
                BatchProgress?.Invoke(this, new BatchProcessEventArgs {PercentProgress = processedBins * 100 / roundedNBins,
                    Message = "Processing " + processedBins + " of " + roundedNBins + ","});
            }

            if (isEven)
                return;

            if (ctToken.IsCancellationRequested)
                return;

            //Last bin (if odd number of bins)
            calculateFeatureTasks = new Task<ChannelFeatures>[nChannelsToCalculate];
            // startBin + nBins - 1 is the last bin of the range, for example 3 + 5 - 1 = 7.
            LargeFile.Move(startBin + nBins - 1);
            var currentChunk = LargeFile.CurrentChunk;
            for (var iChannel = 0; iChannel < nChannelsToCalculate; iChannel++)
                calculateFeatureTasks[iChannel] =
                    Task<ChannelFeatures>.Factory.StartNew(CalculateFeatures, _getChannelDefAndData(currentChunk, iChannel), ctToken);

            Task.WaitAll(calculateFeatureTasks);

            var lastBinFeatures = new BinFeatures(nChannelsToCalculate);
            for (int i = 0; i < nChannelsToCalculate; i++)
                lastBinFeatures.Add(calculateFeatureTasks[i].Result);
            CalculatedFeatures.FeaturesList.Add(lastBinFeatures);
        }

        private ChannelFeatures CalculateFeatures(object channelDefAndData)
        {
            var tuple = (ChannelDefAndData) channelDefAndData;
            var channelBinData = tuple.Data;
            var samplesPerEpoch = tuple.ChannelDefinition.SamplingRate*Specs.EpochLength;
            // With a sampling rate of 256 and an epoch length of 30, samplesPerEpoch is 7680.
            // 20000 samples then give 2 epochs, and the trailing 4640 samples are ignored.
            var nEpochs = (int) Math.Floor(channelBinData.Length/(double) samplesPerEpoch);
            var channelFeatures = new ChannelFeatures(nEpochs);

            // Each task builds its own calculator, so concurrent tasks share no calculator state.
            var epochCalculator = CreateSingleEpochFeatureCalculator(tuple.ChannelDefinition);

            for (int i = 0; i < nEpochs; i++)
            {
                var epochData = new double[samplesPerEpoch];
                var offset = i * samplesPerEpoch;

                for (var j = 0; j < samplesPerEpoch; j++)
                    epochData[j] = channelBinData[offset++];

                channelFeatures.Add(epochCalculator.CalculateEpochFeatures(epochData));
            }

            return channelFeatures;
        }
    }
}
