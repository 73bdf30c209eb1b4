/*
 * Trains a small ML.NET logistic-regression model on spectral features of synthetic one-channel
 * epochs and saves it to a temporary zip. It then feeds new epochs of the same kind to the binary
 * and averaged classifier blocks. Epoch builds both the training signals and the block inputs, so
 * both share shape, rate and amplitude. The last test sends no data and only pushes metadata
 * through the averaged classifier to read its output rate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.ML;
using Microsoft.ML.Data;
using Xunit;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Settings.SignalProcessing;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.EEG;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.CoreUtils.SignalProcessing;

namespace Program.Tests.Engine
{
    /// <summary>
    /// Shares the xUnit Engine collection with the other block test classes, so xUnit does not run
    /// them at the same time.
    /// </summary>
    [Collection("Engine")]
    public class ClassifierTests
    {
        /// <summary>
        /// Serves as the sampling rate, the samples per epoch and the FFT length, so one epoch is
        /// one second and FFT bins lie 128/128 = 1 Hz apart.
        /// </summary>
        private const int Rate = 128;

        private class Example
        {
            public float[] Features { get; set; }
            public bool Label { get; set; }
        }

        /// <summary>
        /// Returns a 1×Rate array holding one channel row: a sine of amplitude 20 at the given
        /// frequency, its phase shifted by seed radians. Uniform noise in [0, 1) comes from a
        /// generator seeded with the same value, so equal arguments give equal epochs.
        /// </summary>
        private static double[,] Epoch(double frequency, int seed)
        {
            var random = new Random(seed);
            var epoch = new double[1, Rate];
            for (var i = 0; i < Rate; i++)
                epoch[0, i] = 20 * Math.Sin(2 * Math.PI * frequency * i / Rate + seed) + random.NextDouble();
            return epoch;
        }

        /// <summary>
        /// A model trained on the block's own epoch features: alpha (10 Hz) epochs are true, beta (22 Hz) false.
        /// </summary>
        private static string AlphaModel()
        {
            var features = new EpochEEGFeaturesCalculator(
                new ImportedChannelDefinition { Type = ChannelType.EEG, SamplingRate = Rate },
                new EpochEEGClassification { SamplesPerEpoch = Rate, Nfft = Rate, BandDefinitions = BandDefinition.GardalorBandDefinitions(), WindowType = FFTWindowType.None });
            // Forty examples alternate by index: even ones are 10 Hz epochs labelled true, odd
            // ones 22 Hz labelled false, each seeded with its index, so the block tests' seeds
            // from 101 upward are not in the training set.
            var examples = Enumerable.Range(0, 40).Select(i => new Example
            {
                Label = i % 2 == 0,
                Features = features.CalculateEpochFeatures(Enumerable.Range(0, Rate).Select(s => Epoch(i % 2 == 0 ? 10 : 22, i)[0, s]).ToArray())
            }).ToList();
            // A fixed seed keeps training, and so the assertions on its predictions, the same from
            // run to run.
            var ml = new MLContext(seed: 1);
            var schema = SchemaDefinition.Create(typeof(Example));
            // The trainer needs a vector column of fixed size, taken here from the first example's
            // feature count; every example matches it because all go through the same calculator.
            schema[nameof(Example.Features)].ColumnType = new VectorDataViewType(NumberDataViewType.Single, examples[0].Features.Length);
            var data = ml.Data.LoadFromEnumerable(examples, schema);
            // Min-max normalisation is part of the fitted pipeline, so the saved model scales
            // features itself before the SDCA logistic regression scores them.
            var model = ml.Transforms.NormalizeMinMax("Features")
                .Append(ml.BinaryClassification.Trainers.SdcaLogisticRegression()).Fit(data);
            var modelPath = Path.Combine(EngineKit.TempFolder(), "alpha.zip");
            ml.Model.Save(model, data.Schema, modelPath);
            return modelPath;
        }

        [Fact]
        public void BinaryClassifierBlockClassifiesEachEpochWithTheModel()
        {
            var settings = new BinaryClassifierBlockSettings { ModelPath = AlphaModel(), EpochLength = 1 };
            // One second of samples with EpochLength 1 makes exactly one epoch, hence a 1×1
            // output: 1 for the class labelled true and -1 for the other.
            Assert.Equal(new double[,] { { 1 } }, EngineKit.RunBlock(settings, Rate, Epoch(10, 101)));
            Assert.Equal(new double[,] { { -1 } }, EngineKit.RunBlock(settings, Rate, Epoch(22, 102)));
        }

        [Fact]
        public void AveragedClassifierWithoutArtifactTrackingClassifiesEveryEpoch()
        {
            // With artifact tracking off every epoch counts as clean: one alpha epoch averaged alone is 100 % true.
            var settings = new AveragedBinaryClassifierSettings { ModelPath = AlphaModel(), EpochLength = 1, NEpochs2Average = 1, TrackArtifact = false };
            // NEpochs2Average 1 averages a single epoch, so one true prediction gives 100 percent.
            var output = EngineKit.RunBlock(settings, Rate, Epoch(10, 103));
            Assert.NotNull(output);
            Assert.Equal(100, output[0, 0]);
        }

        [Fact]
        public void AveragedClassifierReportsOneOutputPerAveragingWindow()
        {
            // Epochs of 2 s averaged in fours: one result every 8 s.
            var settings = new AveragedBinaryClassifierSettings { ModelPath = AlphaModel(), EpochLength = 2, NEpochs2Average = 4, TrackArtifact = false };
            // Built directly rather than through RunBlock, so the metadata it sends on can be
            // caught.
            var engine = settings.FromSettingsBase(EngineKit.Services());
            double rate = 0;
            engine.MetaDataReady += (_, e) => rate = e.ProcMetaData.DataRate;
            engine.AddInputPort(null);
            engine.IncomingMetaData(0, new MetaDataEventArgs { ProcMetaData = new BlockMetaData { DataRate = Rate } });
            // At 128 Hz a 2 s epoch is 256 samples and four of them are 1024, so one output comes
            // every 1024/128 = 8 s, a rate of 1/8 Hz.
            Assert.Equal(1.0 / 8, rate);
        }
    }
}
