/*
 * Base class for processing blocks: a message-driven worker task that takes one chunk from each
 * input port and checks that the ports stay in step and that chunk indices follow on. It passes
 * the set to DoProcessing and raises the result as a numbered output chunk. Upstream code pushes
 * data with SendData and metadata with IncomingMetaData from its own threads, and _queueLock
 * guards the queues between those callers and the worker. Processing waits until metadata has
 * arrived on all ports, which also fixes how many leading samples are dropped. Pause and play
 * arrive as messages, and derived blocks override DoProcessing, DoIdleWork and GenerateMetaData.
 */
using Zalbezo.CoreUtils.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Zalbezo.CascadeProcessing.Settings;


namespace Zalbezo.CascadeProcessing
{

    public class ProcessingBlockBase : MessageCapableTaskModule<ProcessingBlockMessage>
    {
        public ProcessingBlockSettingsBase Settings { get; }
        public List<DataInputPort> InputPorts { get; set; }

        /// <summary>
        /// Columns of input dropped so far at start-up, counted against _data2Discard.
        /// </summary>
        private int _discardedDataCount;
        /// <summary>
        /// Columns to drop at start-up; zero until all metadata is in.
        /// </summary>
        private int _data2Discard;

        protected bool Paused;
        /// <summary>
        /// The Index that the next chunk on each port must carry; it advances once per consumed
        /// set.
        /// </summary>
        protected int InputDataIndex;
        /// <summary>
        /// Numbers outputs from both DoProcessing and DoIdleWork, starting at zero.
        /// </summary>
        private int _outputDataIndex;
        private bool _allMetaDataReceived;

        private int _dataFlowCountWithoutMetaData;
        /// <summary>
        /// Copied from settings and cleared by the first chunk with Index 0; after that, indices
        /// are checked strictly.
        /// </summary>
        private bool _ignoreDataIndexMismatch;

        /// <summary>
        /// Moves the expected input index on by one, outside the normal per-set increment.
        /// </summary>
        public void IncrementInputDataIndex()
        {
            InputDataIndex++;
        }

        /// <summary>
        /// Static and mutable, so changing either limit affects every block in the process.
        /// </summary>
        public static int SYNCERRORLIMIT = 1000;
        public static int DATAFLOW_WITHOUT_METADATA_LIMIT = 10;

        public event EventHandler<DataOutputReadyEventArgs> DataOutputReady;
        public event EventHandler<MetaDataEventArgs> MetaDataReady;
        protected event EventHandler<PlayPauseEventArgs> PlayPause;
        public event EventHandler<LogMessageEventArgs> MessageForLogger;

        private readonly object _queueLock = new object();
        /// <summary>
        /// One slot per input port, null until that port's metadata arrives.
        /// </summary>
        protected List<MetaDataEventArgs> InputMetaData;


        /// <summary>
        /// base(true) gives the block a message queue for pause and play messages.
        /// </summary>
        protected ProcessingBlockBase(ProcessingBlockSettingsBase settings) : base(true)
        {
            Settings = settings;
            Paused = false;
            InputDataIndex = 0;
            _outputDataIndex = 0;
            _ignoreDataIndexMismatch = settings.IgnoreDataIndexMismatch;
        }
        protected sealed override bool HandleMessage(ProcessingBlockMessage msg)
        {
            // Any message other than Pause means play; the event fires only when the state
            // actually changes.
            bool pause = msg == ProcessingBlockMessage.Pause;
            if (Paused != pause)
            {
                Paused = pause;
                PlayPause?.Invoke(this, new PlayPauseEventArgs() { Paused = pause });
            }
            return true;
        }
        protected sealed override bool NormalWork()
        {
            // While paused, input stays queued unless the settings allow work during pause.
            if (Paused && !Settings.WorkDuringPauseAllowed)
            {
                Thread.Sleep(8);
                return true;
            }

            // True means this cycle produced output or saw cancellation, so idle work is skipped.
            if (_ProcessInputPorts())
                return true;

            double[,] idleWorkResult = DoIdleWork();
            if (idleWorkResult == null)
            {
                return true;
            }

            OnDataOutputReady(new DataOutputReadyEventArgs() { ProcResult = new DataFlow() { Index = _outputDataIndex, Data = idleWorkResult } });
            _outputDataIndex++;
            return true;
        }
        private bool _ProcessInputPorts() //reads input, and performs a processing step
        {
            //read input:

            //Check sync error
            if (InputPorts.IsNullOrEmpty())
                return false;

            int minInputPortSize = int.MaxValue;
            int maxInputPortSize = int.MinValue;

            //Read data
            List<double[,]> inputData;
            double[,] procResult;
            lock (_queueLock)
            {
                foreach (DataInputPort port in InputPorts)
                {
                    int thisPortQueueSize = port.IncomingData.Count;
                    if (minInputPortSize > thisPortQueueSize) minInputPortSize = thisPortQueueSize;
                    if (maxInputPortSize < thisPortQueueSize) maxInputPortSize = thisPortQueueSize;
                }
                // Example: queues holding 1000 and 0 chunks give a gap of 1000 and throw.
                if (maxInputPortSize - minInputPortSize >= SYNCERRORLIMIT)
                {
                    throw new DiagramException("Input Sync Error");
                }

                // An empty port means there is no full set yet.
                if (minInputPortSize <= 0)
                {
                    return false;
                }
                // Each cycle that has data but still lacks metadata counts toward the limit.
                if (!_allMetaDataReceived)
                {
                    _dataFlowCountWithoutMetaData++;
                    // The tenth such cycle throws; earlier ones leave the data queued and return
                    // false, which sends the cycle on to DoIdleWork.
                    if (_dataFlowCountWithoutMetaData >= DATAFLOW_WITHOUT_METADATA_LIMIT)
                    {
                        throw new DiagramException("Meta Data not received");
                    }
                    return false;
                }

                inputData = new List<double[,]>();

                foreach (DataInputPort port in InputPorts)
                {
                    // One chunk from each port, in port order, forms the set, so inputData[i]
                    // belongs to InputPorts[i].
                    DataFlow data = port.IncomingData.Dequeue();
                    // Example: with the flag set, chunks indexed 7 and 8 pass unchecked; a chunk
                    // with Index 0 resets the expected index to 0 and clears the flag, and every
                    // later chunk must then match.
                    if (_ignoreDataIndexMismatch && data.Index == 0) //special handling with manually updated source file.
                    {
                        InputDataIndex = data.Index;
                        _ignoreDataIndexMismatch = false;
                    }
                    else if (!_ignoreDataIndexMismatch && data.Index != InputDataIndex)
                    {
                        StringBuilder msg = new StringBuilder("Input Sync error. Mismatch with internal data index. ");
                        msg.Append("\ndata.Index=" + data.Index.ToString());
                        msg.Append("\nInputDataIndex=" + InputDataIndex.ToString());
                        throw new DiagramException(msg.ToString());
                    }
                    inputData.Add(data.Data);

                }
                // Incremented once per set rather than per port, so all ports share one index
                // sequence.
                InputDataIndex++; //Increment the counter
            }


            //initial data discard block
            if (_discardedDataCount < _data2Discard)
            {
                // Adds port 0's column count and drops the whole set, so only whole chunks are
                // discarded. With 500 columns to discard and 60-column chunks, nine chunks go (540
                // columns). Input indices still advance for dropped sets.
                _discardedDataCount += inputData[0].GetLength(1);
                return false;
            }

            //Task may have been cancelled while fetching input
            if (TaskCancelTokSrc.Token.IsCancellationRequested)
            {
                // Returning true skips processing and idle work; the set already dequeued is not
                // processed.
                TaskCancelled();
                return true;
            }

            //Do work
            lock (Settings)
            {
                // Holding the Settings lock keeps PlayTimePropertyChanged and metadata generation
                // from changing settings in the middle of a step.
                procResult = DoProcessing(inputData);

                if (procResult == null)
                {
                    // A null result emits nothing, and the cycle falls through to DoIdleWork.
                    return false;
                }
            }

            OnDataOutputReady(new DataOutputReadyEventArgs() { ProcResult = new DataFlow() { Index = _outputDataIndex, Data = procResult } });
            _outputDataIndex++;
            return true;
        }
        public List<int> GetInputDataQueueSizes()
        {
            if (InputPorts.IsNullOrEmpty())
                return null;

            List<int> inputDataLengths = new List<int>(InputPorts.Count);
            lock (_queueLock)
            {
                foreach (DataInputPort port in InputPorts)
                {
                    inputDataLengths.Add(port.IncomingData.Count);
                }
            }
            return inputDataLengths;
        }


        /// <summary>
        /// Returns the new port number, or -1 once MaxPortCount ports exist. Each call rebuilds
        /// InputMetaData with all slots null, so all ports must be added before any metadata
        /// arrives, or the earlier metadata is lost.
        /// </summary>
        public int AddInputPort(string[,] labelList)
        {
            if (InputPorts == null)
            {
                InputPorts = new List<DataInputPort>();
            }

            if (InputPorts.Count >= Settings.MaxPortCount)
            {
                return -1;
            }


            InputPorts.Add(new DataInputPort()
            {
                IncomingData = new Queue<DataFlow>(),
                LabelList = labelList
            });

            InputMetaData = new List<MetaDataEventArgs>();
            for (int i = 0; i < InputPorts.Count; i++)
            {
                InputMetaData.Add(null);
            }

            return InputPorts.Count - 1; //return the PortNo of the port that is just added. 
        }
        /// <summary>
        /// Callable from upstream threads; the enqueue shares _queueLock with the worker's reads. A
        /// negative portNo fails in the list indexer.
        /// </summary>
        public void SendData(int portNo, DataFlow newData)
        {
            if (InputPorts.IsNullOrEmpty())
                throw new DiagramException("Invalid SendData Operation: Block input ports not connected");

            if (portNo >= InputPorts.Count)
            {
                throw new DiagramException("Invalid SendData Operation: Port Number invalid.");
            }

            lock (_queueLock)
            {
                InputPorts[portNo].IncomingData.Enqueue(newData);
            }

        }
        /// <summary>
        /// Stores one port's metadata. Once every slot is filled, it enables processing, sets the
        /// start-up discard and forwards metadata downstream. Example: DataRate 250.7 truncates to
        /// 250, and InitialDataDiscardTime 2 gives 500 columns. A later call on any port repeats
        /// the discard setup and the forwarding.
        /// </summary>
        public virtual void IncomingMetaData(int portNo, MetaDataEventArgs e)
        {
            if (portNo >= InputPorts.Count)
            {
                throw new Exception("Invalid port number");
            }

            InputMetaData[portNo] = e;

            for (int i = 0; i < InputPorts.Count; i++)
            {
                if (InputMetaData[i] == null)
                    return; //wait until all MetaData is in!
            }

            _allMetaDataReceived = true;
            int dataRate = (int)InputMetaData[0].ProcMetaData.DataRate;
            _data2Discard = (int)Math.Round(dataRate * Settings.InitialDataDiscardTime);

            lock (Settings)
            {
                OnMetaDataReady(GenerateMetaData()); //Send metadata to all the next blocks.
            }

        }

        public int GetInputDataIndex()
        {
            return InputDataIndex;
        }

        protected virtual double[,] DoProcessing(List<double[,]> inputData)
        {
            return new double[1,1]; //blocks should redefine this method.
        }
        protected virtual double[,] DoIdleWork()
        {
            Thread.Sleep(8);
            return null;
        }
        /// <summary>
        /// By default, port 0's metadata is passed through unchanged.
        /// </summary>
        protected virtual MetaDataEventArgs GenerateMetaData()
        {
            return InputMetaData[0];
        }
        protected virtual void OnMetaDataReady(MetaDataEventArgs e)
        {
            MetaDataReady?.Invoke(this, e);
        }
        protected virtual void OnDataOutputReady(DataOutputReadyEventArgs e)
        {
            DataOutputReady?.Invoke(this, e);
        }

        protected virtual void LogNewMessage(LogMessageEventArgs e)
        {
            MessageForLogger?.Invoke(this, e);
        }

        /// <summary>
        /// Sets a settings property by name at run time. It throws if there is no such public
        /// property and silently ignores null values, read-only properties and values whose type is
        /// not exactly the property type, such as an int for a double property.
        /// </summary>
        public virtual void PlayTimePropertyChanged(string propertyName, object value)
        {
            lock (Settings)
            {
                System.Reflection.PropertyInfo pInfo = Settings.GetType().GetProperty(propertyName);
                if (pInfo == null)
                {
                    throw new Exception("Property Not found:" + propertyName);
                }
                if ((value != null) && (pInfo.SetMethod != null) && (value.GetType() == pInfo.PropertyType))
                {
                    pInfo.SetValue(Settings, value);
                }
            }
        }

        /// <summary>
        /// Returns the shortest column count across the ports; expects one array per port.
        /// </summary>
        protected int GetMinimumSampleLength(List<double[,]> inputData)
        {
            int minLength = inputData[0].GetLength(1);
            for (int i = 1; i < InputPorts.Count; i++)
            {
                int temp = inputData[i].GetLength(1);
                if (temp < minLength) minLength = temp;
            }

            return minLength;
        }
        /// <summary>
        /// Stacks all ports' rows in port order, cut to the shortest column count: inputs of 2×100
        /// and 3×80 give 5×80.
        /// </summary>
        protected double[,] Concatenate(List<double[,]> inputData)
        {
            int totalLen = inputData.Sum(d => d.GetLength(0));
            int minInputLength = GetMinimumSampleLength(inputData);
            double[,] concatenatedData = new double[totalLen, minInputLength];

            int index = 0;
            for (int i = 0; i < InputPorts.Count; i++)
            {
                for (int j = 0; j < inputData[i].GetLength(0); j++)
                {
                    for (int k = 0; k < minInputLength; k++)
                    {
                        concatenatedData[index, k] = inputData[i][j, k];
                    }
                    index++;
                }
            }
            return concatenatedData;
        }
        /// <summary>
        /// Places the array from the RowSum helper into a single row, one column per element.
        /// </summary>
        protected double[,] RowSum(double[,] inputdata)
        {
            double[] rowSum = inputdata.RowSum();

            //sum rows
            double[,] result = new double[1, rowSum.Length];
            for (int i = 0; i < rowSum.Length; i++)
            {
                result[0, i] = rowSum[i];
            }

            return result;
        }
    }
}
