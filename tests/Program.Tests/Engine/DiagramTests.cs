using System.IO;
using System.Xml.Serialization;
using Xunit;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Settings.MathOperations;
using Zalbezo.CascadeProcessing.Settings.Sources;

namespace Program.Tests.Engine
{
    // Block loops hold pool threads while they run, so the pipeline tests run one at a time.
    [Collection("Engine")]
    public class DiagramTests
    {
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
            Assert.True(EngineKit.WaitFor(() => indicator.MetaData.Count >= 4));
            controller.Stop();
        }

        [Fact]
        public void BrokenDesignsAreRejectedBeforeRunning()
        {
            var missingPort = Load(Design.Replace(@"<CascadeConnection><SourceId>1</SourceId><SinkId>2</SinkId><SinkPortNo>1</SinkPortNo></CascadeConnection>", ""));
            Assert.False(missingPort.CheckIntegrityBeforeRun(out var msg));
            Assert.Equal("Port count of Block with Tag 'Sum' does not match its inbound connections.", msg);

            var wrongPort = Load(Design.Replace("<SinkPortNo>1</SinkPortNo>", "<SinkPortNo>2</SinkPortNo>"));
            Assert.False(wrongPort.CheckIntegrityBeforeRun(out msg));
            Assert.Equal("Block with Tag 'Sum' has port number larger than number of its inbound connections.", msg);

            var invalidBlock = Load(Design.Replace("<Amplitude>2</Amplitude>", "<Amplitude>-2</Amplitude>"));
            Assert.False(invalidBlock.CheckIntegrityBeforeRun(out msg));
            Assert.Equal("Block with Tag 'Sine B' has validation error: Amplitude can not be less than zero.", msg);

            Assert.Throws<System.InvalidOperationException>(() => Load(Design.Replace("<Id>3</Id>", "<Id>three</Id>")));
        }
    }
}
