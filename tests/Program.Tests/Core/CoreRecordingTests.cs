/*
 * Tests recording files and signal analysis by building signals from the Sine and Ramp helpers and
 * comparing each result with values traced from those inputs. The EDF and XDF tests write a file
 * under a fresh GUID name in the temp folder, read it back through RecordingChunk or LargeEDFFile,
 * and delete it at the end. The other tests pass arrays straight to artifact marking, spike
 * detection, the multi-epoch power spectrum and the EDF annotation lists. No state is shared
 * between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.CoreUtils.Artifact;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.Lsl.MetaData;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.CoreUtils.Recording.EDFLib;
using Zalbezo.CoreUtils.Recording.EDFLib.Annotation;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.CoreUtils.SignalProcessing.SpikeDetect;
using Zalbezo.CoreUtils.XDF;

namespace Program.Tests.Core
{
    public class CoreRecordingTests
    {
        /// <summary>
        /// Returns n samples of amplitude·sin(2π·hz·i/rate). For example, Sine(5, 10, 100, 400) has
        /// a 20-sample period and first reaches its peak of 10 at i = 5.
        /// </summary>
        private static double[] Sine(double hz, double amplitude, int rate, int n) =>
            Enumerable.Range(0, n).Select(i => amplitude * Math.Sin(2 * Math.PI * hz * i / rate)).ToArray();

        // Integer samples spanning the whole 16-bit range make the EDF scaling exact.
        private static double[] Ramp(int n, int seed) =>
            Enumerable.Range(0, n).Select(i => i == 0 ? -32768.0 : i == 1 ? 32767.0 : (double)((i * 37 + seed) % 2001 - 1000)).ToArray();

        [Fact]
        public void EdfWrittenByTheChunkReadsBackWholeAndInBins()
        {
            // A GUID name keeps parallel or repeated runs from writing to the same file.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".edf");
            // After the two extreme samples, values follow (i·37 + seed) mod 2001 − 1000. For i =
            // 2 this gives 75 − 1000 = −925 with seed 1 and 574 − 1000 = −426 with seed 500, so
            // the two channels differ. Ninety-six samples at 8 Hz make 12 s.
            var fp1 = Ramp(96, 1);
            var cz = Ramp(96, 500);
            new RecordingChunk
            {
                Channels = new DataChannelList
                {
                    new DataChannel { Name = "Fp1", SamplingRate = 8, Data = fp1 },
                    new DataChannel { Name = "Cz", SamplingRate = 8, Data = cz }
                }
            }.ToEDFFile(file, new EDFInfo { PatientInfo = "X", RecordInfo = "Y", StartDate = "02.03.21", StartTime = "10.20.30" });

            // The second out value is discarded. Only the EDFInfo is needed to check the start
            // time.
            var whole = RecordingChunk.FromEDFFile(file, out var info, out _);
            Assert.Equal(new[] { "Fp1", "Cz" }, whole.Channels.Select(c => c.Name));
            Assert.Equal(8, whole.Channels[0].SamplingRate);
            // Exact equality holds only because Ramp's values are integers inside the 16-bit
            // range.
            Assert.Equal(fp1, whole.Channels[0].Data);
            Assert.Equal(cz, whole.Channels[1].Data);
            // GetEdfTime joins the StartDate and StartTime strings written above, read as
            // day.month.year and hour.minute.second.
            Assert.Equal(new DateTime(2021, 3, 2, 10, 20, 30), info.GetEdfTime());

            // 12 s in 4 s records, read in 5 s bins: bin 1 (5..10 s) spans records 1 and 2.
            var large = new LargeEDFFile(file, new LargeFileChunkingDefinition { BinSize = 5, EpochSize = 1 }, new List<int> { 1 });
            Assert.Equal(12, large.MetaData.TotalTimeLength);
            Assert.Equal(new DateTime(2021, 3, 2, 10, 20, 30), large.MetaData.RecordingStartDateTime);
            Assert.Equal(new[] { "Fp1", "Cz" }, large.MetaData.ChannelInfos.Select(c => c.Name));
            // Bins round up: 12 s split into 5 s bins gives 5, 5 and 2 s, so there are three bins.
            Assert.Equal(3, large.NOfBins);
            large.Move(1);
            // The list { 1 } given to the constructor keeps only the channel at index 1, Cz, in
            // each loaded bin.
            Assert.Equal("Cz", large.CurrentChunk.Channels.Single().Name);
            // Bin 1 starts at 5 s × 8 Hz = sample 40 and holds 40 samples.
            Assert.Equal(cz.Skip(40).Take(40), large.CurrentChunk.Channels[0].Data);
            // Valid bin indices run from 0 to NOfBins − 1, so 3 is refused.
            Assert.Throws<ArgumentOutOfRangeException>(() => large.Move(3));
            File.Delete(file);
        }

        [Fact]
        public void MovingToTheLastBinAfterLoadingAllDataGivesThatBinOnly()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".edf");
            var cz = Ramp(96, 500);
            new RecordingChunk { Channels = new DataChannelList { new DataChannel { Name = "Cz", SamplingRate = 8, Data = cz } } }.ToEDFFile(file);

            var large = new LargeEDFFile(file, new LargeFileChunkingDefinition { BinSize = 5, EpochSize = 1 });
            // LoadAllData fills CurrentChunk with all 96 samples before any Move.
            large.LoadAllData();
            Assert.Equal(cz, large.CurrentChunk.Channels[0].Data);
            large.Move(2);
            // The last bin runs from 10 s (sample 80) to the 12 s end, so it holds 16 samples
            // instead of 40, and nothing from the earlier load remains in it.
            Assert.Equal(cz.Skip(80), large.CurrentChunk.Channels[0].Data);
            File.Delete(file);
        }

        [Fact]
        public void XdfWithEegAndMarkerStreamsReadsBackChannelsSamplesAndEvents()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xdf");
            var eeg = LSLStreamInfo.Factory2Channel();
            // The marker stream carries one string channel.
            var markers = new LSLStreamInfo { Name = "Markers", Type = "Events", ChannelCount = 1, ChannelFormat = "string", SourceId = "m", Description = new LSLEEGMetaData() };
            var samples = new double[2, 5]; // channels by samples, as the recorders pass them
            // Channel 0 counts 0 to 4 and channel 1 holds −10 times that, so a swapped or
            // transposed read would fail the checks below.
            for (int s = 0; s < 5; s++) { samples[0, s] = s; samples[1, s] = -10 * s; }
            using (var writer = new XDFWriter(file))
            {
                // The numbers 1 and 2 are the stream ids that tie each chunk written below to its
                // header.
                writer.WriteStreamHeader(eeg, 1);
                writer.WriteStreamHeader(markers, 2);
                // Timestamps are 0.004 s apart, which is one sample period at 250 Hz.
                writer.WriteDoubleChunk(1, samples, new[] { 10.0, 10.004, 10.008, 10.012, 10.016 });
                // The marker's timestamp equals that of the third EEG sample.
                writer.WriteStringChunk(2, new List<string[]> { new[] { "eyes closed" } }, new[] { 10.008 });
            }

            // Reading starts only after the using block has disposed the writer.
            var chunk = RecordingChunk.FromXDFFile(file, out var meta);
            Assert.Equal(new[] { "T3", "T4" }, chunk.Channels.Select(c => c.Name));
            Assert.Equal(250, chunk.Channels[0].SamplingRate);
            Assert.Equal(new[] { 0.0, 1, 2, 3, 4 }, chunk.Channels[0].Data);
            Assert.Equal(new[] { 0.0, -10, -20, -30, -40 }, chunk.Channels[1].Data);
            // StartingTime equals the first EEG timestamp written.
            Assert.Equal(10.0, meta.StartingTime);
            Assert.Equal("eyes closed", meta.EventsStream.Samples[0][0]);
            File.Delete(file);
        }

        [Fact]
        public void ArtifactMarkingFlagsAmplitudeBurstsAndFlatChannelsPerPage()
        {
            const int rate = 100;
            var ch0 = Sine(5, 10, rate, 400);
            var ch1 = Sine(5, 10, rate, 400);
            // Samples 200 to 299 form page 2 (100 samples per 1 s page). Scaling them by 20 gives
            // peaks of 200 against a threshold of 10.
            for (int i = 200; i < 300; i++) ch0[i] *= 20;
            // Zeroing samples 300 to 399 flattens channel 1 in the last page only.
            for (int i = 300; i < 400; i++) ch1[i] = 0;
            var data = new double[2, 400];
            for (int i = 0; i < 400; i++) { data[0, i] = ch0[i]; data[1, i] = ch1[i]; }

            // The rows of data are channels, and the threshold array has one value per row. With
            // the third argument 1, the 400 samples at 100 Hz split into the four pages read
            // below.
            var marks = EEGEditor.MarkArtifacts(data, rate, 1, new[] { 10.0, 10.0 });
            Assert.Equal(new[] { ArtifactInfo.NoArtifact, ArtifactInfo.NoArtifact, ArtifactInfo.AmpArtifact, ArtifactInfo.NoArtifact },
                Enumerable.Range(0, 4).Select(p => marks[0, p]));
            Assert.Equal(new[] { ArtifactInfo.NoArtifact, ArtifactInfo.NoArtifact, ArtifactInfo.NoArtifact, ArtifactInfo.Disconnection },
                Enumerable.Range(0, 4).Select(p => marks[1, p]));
        }

        [Fact]
        public void SpikeDetectionFindsTheSpikeAndDropsItUnderTheRawThreshold()
        {
            // The background is a 3 Hz sine of amplitude 5 over 4 s at 256 Hz.
            var data = Sine(3, 5, 256, 1024);
            // A single sample raised by 80, sixteen times the sine amplitude, forms the spike.
            data[300] += 80;
            // Passing null settings makes the detector run with its defaults.
            var spikes = new SpikeDetection(null).Detect(data, out _);
            var spike = Assert.Single(spikes);
            Assert.Equal(300, spike.SampleIndex);
            // PositiveAmplitude is the raw sample value, sine included, not just the added 80.
            Assert.Equal(data[300], spike.PositiveAmplitude);

            // The raw threshold of 1000 is far above any sample here, which peak near 85.
            var strict = new SpikeDetectionSettings
            {
                DSignalThreshold = 7.0, ShiftingWindowLength = 5, VicinityFactorSamples = 25.0,
                RawSignalThresholdingEnabled = true, RawSignalThreshold = 1000,
                RawSignalStdScheme = new StandardDeviationScheme { WindowLength = 100 }
            };
            Assert.Empty(new SpikeDetection(strict).Detect(data, out var envelope));
            // The out envelope is checked to lie above 1000 at every point.
            Assert.All(envelope, e => Assert.True(e > 1000));
        }

        [Fact]
        public void PowerSpectrumPeaksAtTheSineFrequencyOfEachChannel()
        {
            const int rate = 128;
            // Each channel holds 8 s, or 1024 samples: a 10 Hz sine of amplitude 20 and a 6 Hz
            // sine of amplitude 5.
            var input = new List<double[]> { Sine(10, 20, rate, rate * 8), Sine(6, 5, rate, rate * 8) };
            var calculator = new MultipleEpochPowerSpectrumCalculator(new FFTNumeric());
            // Epochs of 2 s are 256 samples, and 50% overlap makes a 128-sample hop. That gives
            // (1024 − 256) / 128 + 1 = 7 epochs.
            var power = calculator.GetPowerSpectrumMultipleEpochs(input, rate,
                new EpochPowerSpectrumCalculationSpecification { EpochLength = 2, OverLapPercent = 50 }, out var xAxis, out _);
            // The index of the largest power value is mapped through xAxis to a frequency in Hz.
            Assert.Equal(10.0, xAxis[Array.IndexOf(power[0], power[0].Max())]);
            Assert.Equal(6.0, xAxis[Array.IndexOf(power[1], power[1].Max())]);
            // The amplitude-20 channel has the higher peak power.
            Assert.True(power[0].Max() > power[1].Max());

            var bands = new BandDefinitions { Bands = new List<BandDefinition>
            {
                new BandDefinition { FMinHz = 4, FMaxHz = 8, Label = "Theta" },
                new BandDefinition { FMinHz = 8, FMaxHz = 13, Label = "Alpha" }
            } };
            // FFTLength is read after the spectrum call, so the helper uses the same length as the
            // spectrum just computed.
            var peaks = new SpectrumHelper(rate, calculator.FFTLength).CalculatePeakFrequencies(power, bands);
            // Results are indexed as peaks[channel][band], with bands in list order: 1 is Alpha
            // (8–13 Hz) and 0 is Theta (4–8 Hz).
            Assert.Equal(10.0, peaks[0][1]);
            Assert.Equal(6.0, peaks[1][0]);
        }

        [Fact]
        public void AnnotationInTheSecondHalfOfAnEpochIsListedUnderThatEpoch()
        {
            // One record holds one annotation with an onset at 50 s.
            var tals = new EDFTALList { new RecordTALList { new TimeStampedAnnotationsList { Onset = 50, Annotations = new List<string> { "Eyes closed" } } } };
            // With 30 s epochs, the onset at 50 s lies in the epoch starting at 30 s. It is 20 s
            // in, past that epoch's 15 s midpoint. There is one annotation and it lists one epoch.
            var epoch = Assert.Single(Assert.Single(tals.GetFullAnnotationList(30)).Item2);
            // The epoch value returned above is passed back to fetch that epoch's TAL lists.
            Assert.Single(tals.GetEpochEDFTALLists(epoch, 30));
        }

        [Fact]
        public void PowerSpectrumOfInputShorterThanOneOverlappedEpochIsNull()
        {
            // 200 samples, short of one 256-sample epoch by less than the 128-sample hop.
            var power = new MultipleEpochPowerSpectrumCalculator(new FFTNumeric()).GetPowerSpectrumMultipleEpochs(
                new List<double[]> { Sine(10, 20, 128, 200) }, 128,
                new EpochPowerSpectrumCalculationSpecification { EpochLength = 2, OverLapPercent = 50 }, out _, out _);
            // Too short an input gives null, not an empty array.
            Assert.Null(power);
        }
    }
}
