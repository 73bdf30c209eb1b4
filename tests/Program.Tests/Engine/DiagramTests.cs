/*
 * Loads block diagrams from XML, checks them, and runs them in the processing engine. Load
 * requires the after-load check to pass, so the broken designs here parse cleanly and are caught
 * only by the before-run check. A running diagram is observed through the Indicator receiver,
 * which the test polls with EngineKit.WaitFor until enough output has arrived. The controller is
 * stopped at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Xunit;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Settings.MathOperations;
using Zalbezo.CascadeProcessing.Settings.SignalProcessing;
using Zalbezo.CascadeProcessing.Settings.Sinks;
using Zalbezo.CascadeProcessing.Settings.Sources;

namespace Program.Tests.Engine
{
    // Block loops hold pool threads while they run, so the pipeline tests run one at a time.
    [Collection("Engine")]
    public class DiagramTests
    {
        /// <summary>
        /// Two 2-channel sine sources of amplitude 1 and 2, both 5 Hz at 100 samples per second,
        /// feed ports 0 and 1 of a sum block, which feeds a gain of 0.5.
        /// </summary>
        private const string Design = @"<?xml version=""1.0""?>
<CascadeDiagram>
  <DiagramName>Sine sum</DiagramName>
  <SinusoidalSourceSettings><Tag>Sine A</Tag><Id>0</Id><SamplingRate>100</SamplingRate><Frequency>5</Frequency><Amplitude>1</Amplitude><ChannelCount>2</ChannelCount></SinusoidalSourceSettings>
  <SinusoidalSourceSettings><Tag>Sine B</Tag><Id>1</Id><SamplingRate>100</SamplingRate><Frequency>5</Frequency><Amplitude>2</Amplitude><ChannelCount>2</ChannelCount></SinusoidalSourceSettings>
  <SumBlockSettings><Tag>Sum</Tag><Id>2</Id><CurrPortCount>2</CurrPortCount></SumBlockSettings>
  <ScalarMultiplyBlockSettings><Tag>Gain</Tag><Id>3</Id><CurrPortCount>1</CurrPortCount><ScaleFactor>0.5</ScaleFactor></ScalarMultiplyBlockSettings>
  <Connections>
    <CascadeConnection><SourceId>0</SourceId><SinkId>2</SinkId><SinkPortNo>0</SinkPortNo></CascadeConnection>
    <CascadeConnection><SourceId>1</SourceId><SinkId>2</SinkId><SinkPortNo>1</SinkPortNo></CascadeConnection>
    <CascadeConnection><SourceId>2</SourceId><SinkId>3</SinkId><SinkPortNo>0</SinkPortNo></CascadeConnection>
  </Connections>
</CascadeDiagram>";

        private static CascadeDiagram Load(string xml)
        {
            var serializer = new XmlSerializer(typeof(CascadeDiagram), CascadeDiagram.SettingsAttributes);
            using var reader = new StringReader(xml);
            var diagram = (CascadeDiagram)serializer.Deserialize(reader);
            // The after-load check passes for every design used here, including ones the
            // before-run check rejects.
            Assert.True(diagram.CheckIntegrityAfterLoad(out _));
            return diagram;
        }

        [Fact]
        public void ADesignFileLoadsChecksAndBuildsItsEngines()
        {
            var diagram = Load(Design);

            Assert.Equal("Sine sum", diagram.DiagramName);
            Assert.Collection(diagram.BlockSettings,
                b => Assert.Equal(2, Assert.IsType<SinusoidalSourceSettings>(b).ChannelCount),
                b => Assert.Equal(2.0, Assert.IsType<SinusoidalSourceSettings>(b).Amplitude),
                b => Assert.IsType<SumBlockSettings>(b),
                b => Assert.Equal(0.5, Assert.IsType<ScalarMultiplyBlockSettings>(b).ScaleFactor));
            Assert.True(diagram.CheckIntegrityBeforeRun(out var msg), msg);

            var indicator = new Indicator();
            var controller = new ProcessingController(diagram, EngineKit.Services(), indicator);
            controller.Start();
            // The test waits until at least as many metadata reports as the design has blocks have
            // arrived before stopping the controller.
            Assert.True(EngineKit.WaitFor(() => indicator.MetaData.Count >= 4));
            controller.Stop();
        }

        [Fact]
        public void BrokenDesignsAreRejectedBeforeRunning()
        {
            // Removing the link into port 1 leaves Sum declaring two ports with only one inbound
            // connection.
            var missingPort = Load(Design.Replace(@"<CascadeConnection><SourceId>1</SourceId><SinkId>2</SinkId><SinkPortNo>1</SinkPortNo></CascadeConnection>", ""));
            Assert.False(missingPort.CheckIntegrityBeforeRun(out var msg));
            Assert.Equal("Port count of Block with Tag 'Sum' does not match its inbound connections.", msg);

            // Two inbound connections now use ports 0 and 2, and port 2 is past the count of two.
            var wrongPort = Load(Design.Replace("<SinkPortNo>1</SinkPortNo>", "<SinkPortNo>2</SinkPortNo>"));
            Assert.False(wrongPort.CheckIntegrityBeforeRun(out msg));
            Assert.Equal("Block with Tag 'Sum' has port number larger than number of its inbound connections.", msg);

            // A negative amplitude parses and loads, and is reported only by block validation
            // before running.
            var invalidBlock = Load(Design.Replace("<Amplitude>2</Amplitude>", "<Amplitude>-2</Amplitude>"));
            Assert.False(invalidBlock.CheckIntegrityBeforeRun(out msg));
            Assert.Equal("Block with Tag 'Sine B' has validation error: Amplitude can not be less than zero.", msg);

            // An id that is not a number makes Deserialize itself throw InvalidOperationException,
            // which Load does not catch.
            Assert.Throws<System.InvalidOperationException>(() => Load(Design.Replace("<Id>3</Id>", "<Id>three</Id>")));

            var single = new CascadeDiagram();
            single.BlockSettings.Add(new SinusoidalSourceSettings { Tag = "Sine", SamplingRate = 100, Frequency = 5, Amplitude = 1, ChannelCount = 1 });
            Assert.False(single.CheckIntegrityBeforeRun(out msg));
            Assert.Equal("There must be at least two blocks in a diagram.", msg);

            // A spectrum block rejects the page formatted output of another spectrum block.
            var spectra = PipelineTests.Chain("Spectra", new SinusoidalSourceSettings { SamplingRate = 100, Frequency = 5, Amplitude = 1, ChannelCount = 1 },
                new SpectrumBlockSettings { Scaling = 1, FFTLengthMs = 1000, FFTOverlapMs = 500 });
            // The second spectrum block's input is the first spectrum block's output, which is the
            // page formatted data the check refuses.
            spectra.BlockSettings.Add(new SpectrumBlockSettings { Id = 2, Tag = "Second", Scaling = 1, FFTLengthMs = 1000, FFTOverlapMs = 500 });
            spectra.Connections.Add(new CascadeConnection(1, 2));
            Assert.False(spectra.CheckIntegrityBeforeRun(out msg));
            Assert.Equal("Can not connect a block that outputs page formatted data to Spectrum Block", msg);
        }

        [Fact]
        public void EveryBlockThatMakesAnEngineCanStandInADesign()
        {
            var diagram = new CascadeDiagram { DiagramName = "All blocks" };
            // Every concrete settings subclass except SpectralVariableSettingsBase is created
            // through its parameterless constructor, so each one needs such a constructor to pass.
            diagram.BlockSettings.AddRange(typeof(ProcessingBlockSettingsBase).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(ProcessingBlockSettingsBase)) && !t.IsAbstract && t != typeof(SpectralVariableSettingsBase))
                .Select(t => (ProcessingBlockSettingsBase)Activator.CreateInstance(t)));
            var serializer = new XmlSerializer(typeof(CascadeDiagram), CascadeDiagram.SettingsAttributes);
            var xml = new StringWriter();
            serializer.Serialize(xml, diagram);

            var loaded = (CascadeDiagram)serializer.Deserialize(new StringReader(xml.ToString()));
            // The round trip must keep every block's type and its position in the list.
            Assert.Equal(diagram.BlockSettings.Select(b => b.GetType()), loaded.BlockSettings.Select(b => b.GetType()));
        }

        [Fact]
        public void ASurrogateBlockRunsTheServicesMiddleLayerFunction()
        {
            // The alien function of 022's services hands on its input unchanged at the Nordenix rate (256 Hz).
            var diagram = Load(Design.Replace("<ScalarMultiplyBlockSettings><Tag>Gain</Tag><Id>3</Id><CurrPortCount>1</CurrPortCount><ScaleFactor>0.5</ScaleFactor></ScalarMultiplyBlockSettings>",
                "<AlienFunctionSettings><Tag>User function</Tag><Id>3</Id><CurrPortCount>1</CurrPortCount></AlienFunctionSettings>"));
            Assert.IsType<AlienFunctionSettings>(diagram.BlockSettings[3]);
            diagram.BlockSettings.Add(new ArrayViewBlockSettings { Id = 4, Tag = "View", Scale = 1 });
            diagram.Connections.Add(new CascadeConnection(3, 4));
            var indicator = new Indicator();
            var controller = new ProcessingController(diagram, EngineKit.Services(), indicator);
            controller.Start();
            try
            {
                // The test waits for five outputs from the view block, so the peak check below
                // covers more than one chunk.
                Assert.True(EngineKit.WaitFor(() => indicator.Data.Count(d => d.BlockId == 4) >= 5));
                Assert.Equal(256.0, indicator.MetaData.First(m => m.BlockId == 3).MetaData.DataRate);
                // Sum of amplitudes 1 and 2 passes through: peaks of 3 on both channels.
                var peak = indicator.Data.Where(d => d.BlockId == 4).Max(d => d.Data.Data.Cast<double>().Max(Math.Abs));
                // The lower bound of 2.5 leaves room for samples that miss the exact crest of the
                // combined sine.
                Assert.InRange(peak, 2.5, 3.0001);
            }
            finally
            {
                // Stopping in finally ends the block loops even when an assert fails, so their
                // pool threads are not held into the next test.
                controller.Stop();
            }
        }
    }
}
