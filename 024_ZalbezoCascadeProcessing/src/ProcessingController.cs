/*
 * Builds block engines from a diagram's settings, subscribes to their events, and routes each
 * block's output and metadata to the sink blocks named by the diagram's connections. Indicator
 * data and log messages go to an indicator receiver. Create runs in the constructor: it
 * instantiates blocks in diagram order, adds one input port per incoming connection, and fills
 * Sinks keyed by source block Id. Start optionally prepares a session recording folder, then
 * starts blocks at once or through a 500 ms polling timer that honours each block's StartDelay.
 * Stop sets the stopping flag, stops the blocks and marks the controller as unable to restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sinks;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;

namespace Zalbezo.CascadeProcessing
{
    /// <summary>
    /// Controls Instances of Processing Blocks.
    /// - Instantiates and initializes pipeline of processing blocks.
    /// - Handles the transfer of data between them.
    /// - Determines stopping and starting/pausing criteria.
    /// </summary>
    public class ProcessingController
    {
        protected readonly CascadeDiagram _diagram;
        /// <summary>
        /// Engines are held in the same order as _diagram.BlockSettings, so an index found with
        /// FindIndex on BlockSettings also selects the matching engine here.
        /// </summary>
        protected List<ProcessingBlockBase> Blocks;
        protected readonly IIndicatorDataReceiver _indicatorDataReceiver;
        protected readonly ICascadeProcessingServices _services;

        private readonly XmlSerializer _serializer;
        /// <summary>
        /// Set at the end of Stop; once true, Start throws, so one controller runs at most one
        /// session.
        /// </summary>
        public bool Stopped { get; private set; }

        /// <summary>
        /// One outgoing connection target: the engine that receives the data and the input port
        /// number it arrives on.
        /// </summary>
        protected class SinkListItem
        {
            public ProcessingBlockBase Sinkblock { get; set; }

            public int PortNo { get; set; }
        }

        /// <summary>
        /// Keyed by the source block's settings Id. Every block gets an entry, empty when nothing
        /// is connected to its output, so lookups by sender Id in the handlers find a list.
        /// </summary>
        protected Dictionary<int, List<SinkListItem>> Sinks;

        private void Create()
        {
            Blocks = new List<ProcessingBlockBase>();
            foreach (var setting in _diagram.BlockSettings)
            {
                // Any positive StartDelay sends Start down the timer path for all blocks, not only
                // the delayed ones.
                if (setting.StartDelay > 0)
                    DelayedStart = true;
                var block = setting.FromSettingsBase(_services);
                Blocks.Add(block);
                // Handlers are attached here, before Start runs any block task.
                block.DataOutputReady += OnBlockDataOutputReady;
                block.TaskExceptionOccurred += OnBlockTaskException;
                block.MetaDataReady += OnBlockOnMetaData;
                block.MessageForLogger += OnBlockLogMessage;
            }

            foreach (var connection in _diagram.Connections)
            {
                // Each connection adds one input port to its sink block, so a block fed by two
                // connections ends up with two ports. A negative return from AddInputPort aborts
                // construction with a DiagramException.
                var sinkIdx = _diagram.BlockSettings.FindIndex((b) => b.Id == connection.SinkId);
                if (Blocks[sinkIdx].AddInputPort(new[,] { { "a" }, { "b" } }) < 0)
                    throw new DiagramException("Port Count Exceeded: " + Blocks[sinkIdx]?.ToString());
            }

            var blockCount = Blocks.Count;
            Sinks = new Dictionary<int, List<SinkListItem>>();
            for (var i = 0; i < blockCount; i++)
            {
                // Every connection whose SourceId is this block's Id becomes a target entry. For
                // example, connections 1→2 on port 0 and 1→3 on port 1 give Sinks[1] = [(block 2,
                // port 0), (block 3, port 1)].
                var curr_connections = _diagram.Connections.FindAll((c) => c.SourceId == _diagram.BlockSettings[i].Id);

                Sinks.Add(_diagram.BlockSettings[i].Id, new List<SinkListItem>());
                foreach (var connection in curr_connections)
                {
                    var sinkIdx = _diagram.BlockSettings.FindIndex((b) => b.Id == connection.SinkId);
                    Sinks[_diagram.BlockSettings[i].Id].Add(
                        new SinkListItem() { Sinkblock = Blocks[sinkIdx], PortNo = connection.SinkPortNo }
                    );
                }
            }
        }

        protected virtual void OnBlockOnMetaData(object sender, MetaDataEventArgs metaDataEventArgs)
        {
            var senderBlockSettings = ((ProcessingBlockBase)sender).Settings;
            // A source-ended notice that is not a restart ends the whole pipeline: the controller
            // stops and only the indicator receiver is told, without forwarding to sinks.
            if (metaDataEventArgs.ProcMetaData.MetaData is SourceEndedEventArgs
                    sourceEndedEventArgs && !sourceEndedEventArgs.Restarting)
            {
                Stop();
                _indicatorDataReceiver.MetaDataArrived(senderBlockSettings.Id, metaDataEventArgs.ProcMetaData);
                return;
            }

            GetSenderBlockIndex(sender);

            // Guards against metadata arriving before Create has built the sink map.
            if (Sinks == null)
                return;

            foreach (var sink in Sinks[senderBlockSettings.Id])
            {
                sink.Sinkblock.IncomingMetaData(sink.PortNo, metaDataEventArgs);
            }

            _indicatorDataReceiver.MetaDataArrived(senderBlockSettings.Id, metaDataEventArgs.ProcMetaData);
        }

        protected void OnBlockTaskException(object sender, TaskExceptionEventArgs evArgs)
        {
            Exception exceptionForTheEntirePipeline;

            // Stop sets _stopping, so exceptions caused by the shutdown itself take the second
            // branch. The first exception stops the pipeline and is reported unchanged. Later ones
            // are replaced by an exception built by ExceptionHelper.CreateNFException from the
            // original, with a message saying it occurred while stopping.
            if (!_stopping)
            {
                exceptionForTheEntirePipeline = evArgs.Ex;
                Stop();
            }
            else
            {
                exceptionForTheEntirePipeline = ExceptionHelper.CreateNFException("block exception while stopping.", evArgs.Ex, false, true);
            }

            var block = (ProcessingBlockBase)sender;

            // Raised in both cases, tagged with the failing block's settings Tag.
            BlockException?.Invoke(this, new BlockExceptionEventArgs() { BlockTag = block.Settings.Tag, Ex = exceptionForTheEntirePipeline });
        }

        protected void OnBlockLogMessage(object sender, LogMessageEventArgs logMessageEventArgs)
        {
            var senderBlockSettings = ((ProcessingBlockBase)sender).Settings;
            _indicatorDataReceiver.NewLogMessage(senderBlockSettings.Id, logMessageEventArgs);
        }

        protected int GetSenderBlockIndex(object sender)
        {
            return Blocks.FindIndex((block) => block == (ProcessingBlockBase)sender);
        }
        /// <summary>
        /// Event Handler for Block's Output Data Ready.
        /// Send data to Sink Blocks. 
        /// Fire Indicator Event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="evArgs"></param>
        protected virtual void OnBlockDataOutputReady(object sender, DataOutputReadyEventArgs evArgs)
        {
            // Once Stop has begun, output is dropped and nothing more is sent to sinks or the
            // indicator receiver.
            if (_stopping)
                return;

            var senderBlockSettings = ((ProcessingBlockBase)sender).Settings;
            foreach (var sink in Sinks[senderBlockSettings.Id])
            {
                // Each running sink gets its own deep copy of the result, so sinks fed by one
                // source do not share an object. A sink that is not running yet, for example one
                // still waiting for its start delay, only has its input data index advanced.
                if (sink.Sinkblock.IsRunning == true)
                {
                    sink.Sinkblock.SendData(sink.PortNo, evArgs.ProcResult.DeepCopy());
                }
                else
                {
                    sink.Sinkblock.IncrementInputDataIndex();
                }
            }

            // The indicator receiver gets the original result, not a copy, and only for blocks
            // whose settings declare an indicator.
            if (senderBlockSettings.HasIndicator)
            {
                _indicatorDataReceiver.NewDataArrived(senderBlockSettings.Id, evArgs.ProcResult);
            }
        }

        public string SessionFolderPath { get; private set; } = null;

        /// <summary>
        /// Builds the session folder as &lt;save
        /// dir&gt;/&lt;AppName&gt;Recording_&lt;name&gt;_&lt;local timestamp&gt;/. Runs of
        /// whitespace in the diagram name become underscores, so "My  Demo" becomes "My_Demo", and
        /// a null name becomes "DN". A non-empty DataSavePath on the diagram replaces the save
        /// directory from the services settings.
        /// </summary>
        private void PrepareRecordingSetup()
        {
            var sett = _services.GetSettings();
            var dateStr = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
            var dnName = _diagram.DiagramName ?? "DN";
            dnName = System.Text.RegularExpressions.Regex.Replace(dnName, @"\s+", "_");
            var sessionFolderName = $"{sett.AppName}Recording_{dnName}_{dateStr}/";
            var path = sett.SaveDirectoryPath;
            if (!_diagram.DataSavePath.IsNullOrEmpty())
            {
                path = _diagram.DataSavePath;
            }

            SessionFolderPath = Path.Combine(path, sessionFolderName);

            if (!Directory.Exists(SessionFolderPath))
                Directory.CreateDirectory(SessionFolderPath);

            // When enabled, the diagram is serialized to <name>.design inside the session folder.
            // Any exception is written to the console and rethrown, so Start fails before any
            // block is started.
            if (sett.ShouldSaveDiagram)
            {
                try
                {
                    var fileStream = File.Create(Path.Combine(SessionFolderPath, $"{dnName}.design"));
                    _serializer.Serialize(fileStream, _diagram);
                    fileStream.Close();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    throw;
                }
            }

            // Each saver block is told the session folder through the same play-time property path
            // that UpdateBlockSettings uses.
            foreach (var block in Blocks.OfType<SaverBlockEngineBase>())
            {
                block.PlayTimePropertyChanged(SaverBlockEngineBase.SavePathPropertyName, SessionFolderPath);
            }
        }

        /// <summary>
        /// Create an Engine object that instantiates and manages the pipeline
        /// of the processing blocks. 
        /// </summary>
        /// <param name="diagram"></param>
        /// <param name="services"></param>
        /// <param name="indicatorDataReceiver"></param>
        /// <param name="attrOverrides"></param>
        public ProcessingController(CascadeDiagram diagram,
            ICascadeProcessingServices services,
            IIndicatorDataReceiver indicatorDataReceiver,
            XmlAttributeOverrides attrOverrides = null)
        {
            _services = services;
            _diagram = diagram;
            _indicatorDataReceiver = indicatorDataReceiver;

            // Create runs before the serializer is built, so a diagram with too many connections
            // on a block fails here with a DiagramException.
            Create();
            try
            {
                if (attrOverrides == null)
                {
                    // Without caller overrides, the diagram's own SettingsAttributes shape the XML
                    // used for saved .design files.
                    attrOverrides = CascadeDiagram.SettingsAttributes;
                }

                _serializer = new XmlSerializer(typeof(CascadeDiagram), attrOverrides);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        public event EventHandler<BlockExceptionEventArgs> BlockException;

        /// <summary>
        /// Set at the start of Stop and never cleared. The handlers read it to drop output and to
        /// classify exceptions, and the delay timer reads it to stop starting blocks.
        /// </summary>
        bool _stopping = false;
        public IZalbezoTimer StartDelayTimer;
        /// <summary>
        /// Milliseconds counted by the delay timer, advanced by one interval per check.
        /// </summary>
        public int DelayTime;
        /// <summary>
        /// Set by Create when any block has a positive StartDelay.
        /// </summary>
        public bool DelayedStart;

        /// <summary>
        /// Starts all block engines.
        /// If found any Saver Processing Blocks, then,
        /// prepare the recording location.
        /// </summary>
        public void Start()
        {
            // Blocks have had StopTask called and the stopped state is final, so a new controller
            // is needed.
            if (Stopped == true)
                throw new Exception(
                    "Processing can not be re-started after stopped. The controller object is required to be re-created.");

            if (Blocks.OfType<SaverBlockEngineBase>().Any())
            {
                PrepareRecordingSetup();
            }

            // for the delayed start feature
            if (DelayedStart)
            {
                StartDelayTimer = _services.CreateTimer();
                StartDelayTimer.Interval = 500;
                StartDelayTimer.Elapsed += StartDelayTimerElapsed;
                StartDelayTimer.Start();
                // Called once directly so blocks need not wait for the first tick. DelayTime
                // becomes 500 on this call, so every block with StartDelay below 500 ms, including
                // 0, starts immediately.
                StartDelayTimerElapsed(null, null);
                return;
            }

            foreach (var block in Blocks)
            {
                block.StartTask();
            }
        }

        /// <summary>
        /// A block starts on the first check where StartDelay &lt; DelayTime. For example,
        /// StartDelay 1200 fails at 500 and 1000 and starts at 1500. Any block found not running
        /// keeps delay_finished false for that check.
        /// </summary>
        public void StartDelayTimerElapsed(object sender, EventArgs e)
        {

            bool delay_finished = true;
            DelayTime += StartDelayTimer.Interval;

            foreach (var block in Blocks)
            {
                // Once stopping has begun, blocks that are not running neither hold the timer open
                // nor get started.
                if (!_stopping && !block.IsRunning)
                {
                    delay_finished = false;
                    if (block.Settings.StartDelay < DelayTime)
                    {
                        block.StartTask();
                    }
                }
            }
            // The timer is released only on a check that finds every block already running, one
            // check after the last start, or on the first check after stopping has begun.
            if (delay_finished)
            {
                // Resetting DelayTime lets a later timer count from zero.
                DelayTime = 0;
                StartDelayTimer.Stop();
                StartDelayTimer.Elapsed -= StartDelayTimerElapsed;
                StartDelayTimer.Dispose();
            }
        }

        private void MonitorTimerOnElapsed(object sender, EventArgs e)
        {
            var info = "";
            foreach (var block in Blocks)
            {
                var q = block.GetInputDataQueueSizes();
                if (!q.IsNullOrEmpty())
                {
                    info += "[" + block.Settings.Id + ":" + q[0];
                    for (int i = 1; i < q.Count; i++)
                    {
                        info += ", " + q[i];
                    }

                    info += "]\t";
                }
            }
        }

        public void Stop()
        {
            // Setting the flag first makes data and exceptions raised during the shutdown take the
            // stopping paths in the handlers.
            _stopping = true;
            foreach (var block in Blocks)
            {
                try
                {
                    // Blocks are stopped in diagram order. The first StopTask that throws ends the
                    // loop with an ApplicationException naming that block, so later blocks are not
                    // stopped and Stopped stays false.
                    block.StopTask();
                }
                catch (Exception e)
                {
                    throw new ApplicationException("Could not stop block:" + block.Settings.Tag, e);
                }
            }
            GC.Collect();

            Stopped = true;
        }

        public void Pause()
        {
            // Pause and resume are only messages to each block; the controller keeps no paused
            // state of its own.
            foreach (var block in Blocks)
            {
                block.SendMessage(ProcessingBlockMessage.Pause);
            }
        }

        public void Resume()
        {
            foreach (var block in Blocks)
            {
                block.SendMessage(ProcessingBlockMessage.Resume);
            }
        }

        /// <summary>
        /// Forwards a play time property change to the block engine with the given id.
        /// </summary>
        /// <param name="blockId"></param>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        public virtual void UpdateBlockSettings(int blockId, string propertyName, object value)
        {
            // Matched on the settings Id, the same key used in Sinks; the first matching engine is
            // used.
            var engine = Blocks.FirstOrDefault(x => x.Settings.Id == blockId);
            if (engine == null)
            {
                throw new Exception("Engine not found. Id=" + blockId);
            }

            engine.PlayTimePropertyChanged(propertyName, value);
        }

    }

}
