/*
 * Turns a continuous multichannel stream into one binary decision per epoch. GenerateMetaData
 * fixes the epoch length in samples from the input rate and builds the single-channel EEG feature
 * calculator. The first chunk then sizes the epoch buffer and sets the chunks-per-epoch count.
 * Chunks are copied into the buffer sample by sample. When it fills, features from every channel
 * are concatenated and classified, and the answer is emitted as 1 or -1. Subclasses reuse
 * CheckFirstDataReceived and TickFeatureCalculation to build their own outputs.
 */
using System;
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Settings.SignalProcessing;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.EEG;
using Zalbezo.CoreUtils.Interfaces.MachineLearning;
using Zalbezo.CoreUtils.Recording;


namespace Zalbezo.CascadeProcessing.Engines.SignalProcessing
{
    public class BinaryClassifierEngine : ProcessingBlockBase
    {
        private int _dataIndex;
        private bool _firstDataReceived;
        private int _nFeatures;
        private double[,] _buffer;
        private int _nChannel;

        private EpochEEGFeaturesCalculator _singleChannelFeatureCalculator;
        protected readonly IBinaryClassifier Classifier;
        protected int EpochSampleLength;
        protected int ChunksPerEpoch;


        public BinaryClassifierEngine(BinaryClassifierBlockSettings settings, IBinaryClassifier classifier)
            :base(settings)
        {
            Classifier = classifier;
            // The model is loaded when the block is constructed, before any data flows.
            Classifier.Load(settings.ModelPath);
        }

        /// <summary>
        /// Returns true only on the first call, after checking that this chunk fits in one epoch
        /// and allocating the buffer. Example: a 1000-sample epoch with 300-sample chunks gives
        /// ChunksPerEpoch = ceil(1000/300) = 4.
        /// </summary>
        protected bool CheckFirstDataReceived(double[,] data)
        {
            if (_firstDataReceived)
                return false;
            int chunkLength = data.GetLength(1);
            if (chunkLength > EpochSampleLength)
            {
                throw new Exception("Source is not generating data in chunks shorter than the epoch length.\n" +
                                    "Chunk length is:" + chunkLength + ".\n" +
                                    "It should be less than or equal to: " + EpochSampleLength + ".\n" +
                                    "Either adjust the source to generate in smaller chunks or increase the epoch length.");
            }

            _nChannel = data.GetLength(0);
            _buffer = new double[_nChannel, EpochSampleLength];
            ChunksPerEpoch = (int)Math.Ceiling(((double)EpochSampleLength) / chunkLength);
            _firstDataReceived = true;
            return true;
        }

        /// <summary>
        /// Returns features only when the epoch buffer filled during this chunk, otherwise null.
        /// Epochs do not overlap: once the buffer fills, writing restarts at index 0, and the rest
        /// of the chunk begins the next epoch.
        /// </summary>
        protected float[] TickFeatureCalculation(double[,] data)
        {
            float[] output = null;
            int chunkLength = data.GetLength(1);
            for (int iSample = 0; iSample < chunkLength; iSample++)
            {
                for (int iChan = 0; iChan < _nChannel; iChan++)
                {
                    _buffer[iChan, _dataIndex] = data[iChan, iSample];
                }

                _dataIndex++;
                if (_dataIndex >= EpochSampleLength)
                {
                    // The layout is channel-major, with channel c's feature i at c*_nFeatures + i.
                    // Example: 2 channels with 10 features give 20 values, and channel 1 starts at
                    // 10.
                    output = new float[_nFeatures* _nChannel];
                    for (int iChan = 0; iChan < _nChannel; iChan++)
                    {
                        float[] features = _singleChannelFeatureCalculator.CalculateEpochFeatures(_buffer.GetRow(iChan));
                        for (int i = 0; i < _nFeatures; i++)
                        {
                            output[iChan * _nFeatures + i] = features[i];
                        }
                    }

                    _dataIndex = 0;
                }
            }

            return output;
        }

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            double[,] data = inputData[0];
            CheckFirstDataReceived(data);
            float[] outputData = TickFeatureCalculation(data);

            if (outputData != null)
            {
                // A single 1x1 cell carries the decision.
                var classOutput = new double[1, 1];
                bool classResult = Classifier.Classify(outputData);
                classOutput[0, 0] = classResult ? 1 : -1;
                return classOutput;
            }
            return null;
        }

        protected override MetaDataEventArgs GenerateMetaData()
        {
            BinaryClassifierBlockSettings settings = (BinaryClassifierBlockSettings) Settings;
            int dataRate = (int)InputMetaData[0].ProcMetaData.DataRate;
            // EpochLength is in whole seconds. Example: 256 Hz and 4 s give 1024 samples per
            // epoch.
            EpochSampleLength = dataRate*settings.EpochLength;

            // One definition with index 0 serves every channel, because the calculator runs on one
            // row at a time.
            var channelDef = new ImportedChannelDefinition()
            {
                OriginalChannelIndex = 0,
                Type = ChannelType.EEG,
                SamplingRate = dataRate
            };

            // The FFT size passed to the calculator is this sample count rounded by
            // RoundToNextPowerof2.
            int nfft = settings.EpochLength*dataRate;
            var epochClassification = new EpochEEGClassification()
            {
                SamplesPerEpoch = nfft,
                BandDefinitions = BandDefinition.GardalorBandDefinitions(),
                Nfft = MathHelpers.RoundToNextPowerof2(nfft),
                WindowType = FFTWindowType.None
                
            };

            _singleChannelFeatureCalculator = new EpochEEGFeaturesCalculator(channelDef, epochClassification);
            _nFeatures = _singleChannelFeatureCalculator.GetFeatureTitles().Count;

            // One output per epoch. Example: a 4 s epoch gives 0.25 Hz.
            return  new MetaDataEventArgs
            {
                ProcMetaData = new BlockMetaData()
                {
                    DataRate = 1.0/settings.EpochLength
                }
            };
        }
    }
}
