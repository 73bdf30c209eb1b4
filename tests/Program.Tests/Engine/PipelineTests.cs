/*
 * Runs the cascade processing engine end to end and checks the results. Each test builds a serial
 * diagram with Chain, runs it through a ProcessingController, and then reads what the blocks
 * report to an Indicator or write into the session folder. The tests cover four behaviours: a
 * non-looping file source that stops the pipeline by itself, a delayed block start and how it
 * interacts with Stop, a save block given a setting change while it runs, and pause, resume, live
 * settings and stop. Timing rests on sleeps and EngineKit.WaitFor polling, so the durations are
 * part of what each test checks.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Settings;
using Zalbezo.CascadeProcessing.Settings.MathOperations;
using Zalbezo.CascadeProcessing.Settings.SignalProcessing;
using Zalbezo.CascadeProcessing.Settings.Sinks;
using Zalbezo.CascadeProcessing.Settings.Sources;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;

namespace Program.Tests.Engine
{
    // Block loops hold pool threads while they run, so the pipeline tests run one at a time.
    [Collection("Engine")]
    public class PipelineTests
    {
        /// <summary>
        /// Gives each block its position as Id and its type name as Tag, wires the blocks one after
        /// another, propagates labels, and fails the test at once if the diagram's integrity check
        /// rejects it.
        /// </summary>
        public static CascadeDiagram Chain(string name, params ProcessingBlockSettingsBase[] blocks)
        {
            for (var i = 0; i < blocks.Length; i++)
            {
                // Ids are the positions 0 to n-1, and these are the numbers the tests later pass
                // to UpdateBlockSettings, for example 2 for the third block of a three-block
                // chain.
                blocks[i].Id = i;
                blocks[i].Tag = blocks[i].GetType().Name;
            }
            var diagram = new CascadeDiagram { DiagramName = name };
            diagram.BlockSettings.AddRange(blocks);
            diagram.Connections = CascadeConnection.GenerateSerialCascadeConnection(blocks.Length);
            ProcessingBlockSettingsBase.PropagateLabels(diagram.BlockSettings);
            // The check's message becomes the assertion text, so a rejected diagram shows its
            // reason.
            Assert.True(diagram.CheckIntegrityBeforeRun(out var msg), msg);
            return diagram;
        }

        [Fact]
        public void FilePlayerFilterSpectrumChainSavesTheSpectrumOfTheRecording()
        {
            // 4 s at 256 Hz: Fz carries 10 Hz, Cz 30 Hz.
            var dir = EngineKit.TempFolder();
            // The header row names the channels, and the loop writes 4 × 256 = 1024 sample rows.
            var recording = new StringBuilder("Fz,Cz\n");
            for (var i = 0; i < 4 * 256; i++)
            {
                var t = i / 256.0;
                // Invariant culture keeps '.' as the decimal separator, so the comma-separated
                // values parse on any machine. Fz has amplitude 50 and Cz has amplitude 20.
                recording.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0},{1}",
                    50 * Math.Sin(2 * Math.PI * 10 * t), 20 * Math.Sin(2 * Math.PI * 30 * t)));
            }
            var recordingPath = Path.Combine(dir, "recording.txt");
            File.WriteAllText(recordingPath, recording.ToString());

            // The player starts 300 ms after the controller is made, whether or not the blocks run yet; at normal
            // speed a slow start under load leaves the recording playing when the blocks start.
            var player = new FilePlayerSourceBlockSettings { ASCIISampleRate = 256, FilePath = recordingPath, Loop = false, PlayBackSpeed = 1 };
            // Called after FilePath is set and before the settings go into the diagram.
            player.ProcessFilePath();
            var diagram = Chain("Chain test",
                player,
                new BasicFilteringBlockSettings { FilterSettings = new FilterPackIIRSettings(NotchType.None, true, 1, 40, false, 3) },
                new SpectrumBlockSettings { Scaling = 1, FFTLengthMs = 1000, FFTOverlapMs = 500 },
                new DataSaveBlockSettings { FileName = "spectrum", FileFormat = FileFormat.CSV });

            // The services are built on the temp folder, and the session folder that results is
            // read back below through SessionFolderPath.
            var controller = new ProcessingController(diagram, EngineKit.Services(dir), new Indicator());
            controller.Start();
            // The test never calls Stop, so Stopped turning true shows that the non-looping
            // player's end finished the run.
            Assert.True(EngineKit.WaitFor(() => controller.Stopped, 30000), "the source end did not stop the pipeline");

            // The diagram name "Chain test" shows up with its space as an underscore, and Single
            // also requires exactly one .design file.
            Assert.StartsWith("Chain_test", Path.GetFileName(Directory.GetFiles(controller.SessionFolderPath, "*.design").Single()));
            var lines = File.ReadAllLines(Path.Combine(controller.SessionFolderPath, "spectrum.csv"));
            // Power columns come first, then phase columns, and each line ends with a trailing
            // comma, which the row parser below trims off.
            Assert.Equal("Fz,Cz,Fz Phase,Cz Phase,", lines[0]);
            // One line per frequency bin (1 Hz apart), with the powers of Fz and Cz then their phases.
            var rows = lines.Skip(1).Select(l => l.TrimEnd(',').Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToList();
            // A 1000 ms window at 256 Hz holds 256 samples, which gives 1 Hz bins and 128 saved
            // rows per spectrum. The count must be a whole number of spectra and at least two.
            Assert.True(rows.Count >= 2 * 128 && rows.Count % 128 == 0, "saved lines: " + rows.Count);
            // The last spectrum comes from well inside the recording, after the filter has
            // settled.
            var lastSpectrum = rows.Skip(rows.Count - 128).ToList();
            // Because bins are 1 Hz apart, the bin index equals the frequency. Column 0 is Fz's
            // power, so its largest bin must be 10, and column 1 (Cz) must peak at bin 30.
            Assert.Equal(10, Enumerable.Range(0, 128).OrderByDescending(bin => lastSpectrum[bin][0]).First());
            Assert.Equal(30, Enumerable.Range(0, 128).OrderByDescending(bin => lastSpectrum[bin][1]).First());
        }

        [Fact]
        public void ABlockWithAStartDelayJoinsTheRunningChainLaterInStep()
        {
            // The indicator records every block's output with its BlockId, and block 1 is the
            // delayed view.
            var indicator = new Indicator();
            var diagram = Chain("Delayed",
                new SinusoidalSourceSettings { SamplingRate = 100, Frequency = 2, Amplitude = 1, ChannelCount = 1 },
                new ArrayViewBlockSettings { Scale = 1, StartDelay = 1000 });
            var controller = new ProcessingController(diagram, EngineKit.Services(), indicator);
            controller.Start();
            try
            {
                // The delay is checked every 500 ms, so the view starts about 1 s in, at the chunk index the source has reached.
                System.Threading.Thread.Sleep(600);
                // At 600 ms, before the 1000 ms delay has passed, the view must not have reported
                // anything.
                Assert.DoesNotContain(indicator.Data, d => d.BlockId == 1);
                // Once the delay passes, the view must catch up with the running source and report
                // at least ten outputs.
                Assert.True(EngineKit.WaitFor(() => indicator.Data.Count(d => d.BlockId == 1) >= 10));
            }
            finally
            {
                // Stop runs in finally so that a failed assertion does not leave block loops
                // holding pool threads for the next test in the collection.
                controller.Stop();
            }
        }

        [Fact]
        public void StopEndsTheDelayedStartSoNoBlockStartsAgain()
        {
            var indicator = new Indicator();
            var diagram = Chain("Delayed stop",
                new SinusoidalSourceSettings { SamplingRate = 100, Frequency = 2, Amplitude = 1, ChannelCount = 1 },
                new ArrayViewBlockSettings { Scale = 1, StartDelay = 500 });
            var controller = new ProcessingController(diagram, EngineKit.Services(), indicator);
            controller.Start();
            // The view starts on the first timer check; stopping before the check that would release the timer.
            Assert.True(EngineKit.WaitFor(() => indicator.Data.Any(d => d.BlockId == 1)));
            controller.Stop();
            var count = indicator.MetaData.Count;
            // 1200 ms covers at least two more 500 ms delay checks, and any new MetaData entry
            // would mean a block started again.
            System.Threading.Thread.Sleep(1200);
            Assert.Equal(count, indicator.MetaData.Count);
        }

        [Fact]
        public void APlayTimeChangeOtherThanTheSavePathAddsNoSecondHeader()
        {
            var dir = EngineKit.TempFolder();
            var diagram = Chain("Header",
                new SinusoidalSourceSettings { SamplingRate = 100, Frequency = 2, Amplitude = 1, ChannelCount = 2 },
                new DataSaveBlockSettings { FileName = "sine", FileFormat = FileFormat.CSV });
            var controller = new ProcessingController(diagram, EngineKit.Services(dir), new Indicator());
            controller.Start();
            System.Threading.Thread.Sleep(300);
            // Block 1 is the save block. Its FileName changes while it runs, yet the data below is
            // still read from sine.csv.
            controller.UpdateBlockSettings(1, nameof(DataSaveBlockSettings.FileName), "other");
            System.Threading.Thread.Sleep(300);
            controller.Stop();

            var lines = File.ReadAllLines(Path.Combine(controller.SessionFolderPath, "sine.csv"));
            // Data values are signed numbers, so the only line that starts with neither '+' nor
            // '-' must be the single header.
            Assert.Single(lines, l => !l.StartsWith("+") && !l.StartsWith("-"));
            // More than ten lines shows that saving went on after the change.
            Assert.True(lines.Length > 10, "saved lines: " + lines.Length);
        }

        [Fact]
        public void ControllerPausesResumesTakesSettingsWhileRunningAndStops()
        {
            var indicator = new Indicator();
            var diagram = Chain("Controls",
                new SinusoidalSourceSettings { SamplingRate = 100, Frequency = 2, Amplitude = 1, ChannelCount = 1 },
                new ScalarMultiplyBlockSettings { ScaleFactor = 2 },
                new ArrayViewBlockSettings { Scale = 1 });
            var controller = new ProcessingController(diagram, EngineKit.Services(), indicator);
            // Takes the largest absolute value among the last ten indicator entries. ToArray
            // snapshots Data first because block threads keep adding to it.
            double Peak() => indicator.Data.ToArray().Skip(Math.Max(0, indicator.Data.Count - 10)).Max(d => d.Data.Data.Cast<double>().Max(Math.Abs));

            controller.Start();
            Assert.True(EngineKit.WaitFor(() => indicator.Data.Count > 20));
            // A sine of amplitude 1 times ScaleFactor 2 peaks at 2. The lower bound of 1.5 allows
            // for 100 Hz samples that miss the crest of the 2 Hz wave.
            Assert.InRange(Peak(), 1.5, 2.0001);

            // Block 2 is the view. A Scale of 10 while running should move the peak to between 15
            // and 20.
            controller.UpdateBlockSettings(2, nameof(ArrayViewBlockSettings.Scale), 10.0);
            var count = indicator.Data.Count;
            // Twenty new entries ensure that the last ten that Peak reads come after the change.
            Assert.True(EngineKit.WaitFor(() => indicator.Data.Count > count + 20));
            Assert.InRange(Peak(), 15, 20.001);
            // Block id 7 does not exist in a three-block chain. Assert.Throws<Exception> needs
            // exactly the Exception type, not a subclass.
            Assert.Throws<Exception>(() => controller.UpdateBlockSettings(7, nameof(ArrayViewBlockSettings.Scale), 1.0));
            // An unknown setting name on an existing block throws as well.
            Assert.Throws<Exception>(() => controller.UpdateBlockSettings(2, "NoSuchSetting", 1.0));

            controller.Pause();
            // The first sleep lets chunks already in flight arrive before the count is taken. The
            // second sleep must then add nothing.
            System.Threading.Thread.Sleep(300);
            count = indicator.Data.Count;
            System.Threading.Thread.Sleep(300);
            Assert.Equal(count, indicator.Data.Count);

            controller.Resume();
            Assert.True(EngineKit.WaitFor(() => indicator.Data.Count > count + 10));

            controller.Stop();
            // Stop sets Stopped before it returns, since the check follows with no wait.
            Assert.True(controller.Stopped);
            count = indicator.Data.Count;
            System.Threading.Thread.Sleep(200);
            Assert.Equal(count, indicator.Data.Count);
            // A stopped controller cannot be started again.
            Assert.Throws<Exception>(() => controller.Start());
        }
    }
}
