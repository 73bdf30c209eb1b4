/*
 * Runs an EEG assessment one incoming chunk at a time and coordinates it over LSL with a separate
 * patient-view application. Each chunk is filtered, converted to a montage, passed through a state
 * machine and then reported through CeregramUpdate. In Idle the controller looks for the event
 * stream on this host and moves to Ready2Start once it is found. StartAssessment sends Start and
 * waits in Starting for an accepting event, after which Assessment records raw samples and events
 * to a session XDF file until a closing event arrives. StopAssessment sends Stop and waits in
 * Stopping. StartAssessment relies on the event stream having been found first, because its XDF
 * header uses that stream's info.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;
using static Zalbezo.CoreUtils.Lsl.liblsl;
using Zalbezo.CoreUtils.Lsl.MetaData;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Zalbezo.CoreUtils.XDF;
using Nordenix.Common.CascadeProcessing;
using Nordenix.CoreUtils.Assessment;
using Nordenix.CoreUtils.NFFile;

namespace Nordenix.CoreUtils.Ceregram
{
    public class CeregramController: EEGChunkedProcessor
    {

        private readonly CeregramControllerSettings _settings;
        private readonly IDSPServices _dspService;
        private readonly IMontageConverter _montageConverter;
        /// <summary>
        /// Samples consumed since the last StartAssessment. Divided by SRate, it gives the Time
        /// reported in each update.
        /// </summary>
        private int _sampleIndex;
        /// <summary>
        /// Counts chunks, not seconds, spent waiting in Starting or Stopping. The real timeout
        /// therefore depends on chunk size and sample rate.
        /// </summary>
        private int _timeoutCounter;
        /// <summary>
        /// Start commands re-sent during the current Starting phase. Reaching three ends the
        /// attempt.
        /// </summary>
        private int _retryCounter;
        /// <summary>
        /// Ready2Start only probes for the event stream on wall-clock seconds that are divisible by
        /// this value.
        /// </summary>
        private const int DiscoveryCheckIntervalSeconds = 3;

        /// <summary>
        /// Every assessment writes to this same fixed file name inside the session folder.
        /// </summary>
        private string SessionXDFPath => Path.Combine(_settings.SessionFolder, SessionXDFFileName); 

        /// <summary>
        /// Built lazily on the first chunk and sized from that chunk's channel count.
        /// </summary>
        MultiChannelIIRFilterBase _filter;
        private CeregramState _state;
        public const string SessionXDFFileName = "CeregramSession.xdf"; // the XDF filename of the session.

        /// <summary>
        /// Raised from _updateState on every transition. Data is always null.
        /// </summary>
        public EventHandler<CeregramNewStateArgs> NewState;

        /// <summary>
        /// Logs the transition to the console before raising NewState with the old and new states.
        /// </summary>
        private void _updateState(CeregramState newState)
        {
            Console.WriteLine("State: " + _state.ToString() + " -> " + newState.ToString());
            var oldState = _state;
            _state = newState;

            NewState?.Invoke(this, new CeregramNewStateArgs()
            {
                NewState = newState,
                OldState = oldState,
                Data = null
            });
        }

        /// <summary>
        /// Reports whether the patient-view event stream still resolves. Outside the probing
        /// seconds it returns true without looking, so a lost stream is noticed within about three
        /// seconds. Within a probing second, every chunk repeats the lookup.
        /// </summary>
        private bool _eventStreamExist()
        {
            if (DateTime.Now.Second % CeregramController.DiscoveryCheckIntervalSeconds != 0)
                return true;
            StreamInfo[] result = liblsl.resolve_stream("name", EventStreamName, 1, 0);
            return result is not null && result.Length != 0;
        }

        /// <summary>
        /// Inlet for the patient-view events. It is created in Idle once the stream is found on
        /// this host, and is null until then.
        /// </summary>
        StreamInlet _eventStreamInlet;
        const string EventStreamName = "CeregramEvents"; // this must match the stream name in Ceregram application. 
        StreamInfo _commandStreamInfo;
        StreamOutlet _commandStreamOutlet;
        StreamOutlet _eegStreamOutlet;
        StreamInfo _eventStreamInfo; 
        /// <summary>
        /// Reads one integer event, waiting up to timeout seconds. Returns -1 when there is no
        /// inlet, no sample arrived, the sample is more than 10 seconds old on the local clock, or
        /// the stream was lost. Every event it returns is also appended to XDF stream 2 while a
        /// writer is open.
        /// </summary>
        int _getEventFromPatientView(double timeout = 0.0)
        {
            if (_eventStreamInlet is null)
                return -1;

            // receive event from the patient view
            int[] sample = new int[1];
            try
            {
                double t = _eventStreamInlet.pull_sample(sample, timeout);
                // pull_sample returns a zero timestamp when nothing arrived within the timeout.
                if (t <= 0)
                {
                    return -1;
                }

                double localClock = liblsl.local_clock();
                // time_correction maps the sender's timestamp onto this machine's clock. Example:
                // local clock 105.0, timestamp 90.0 and correction 2.0 give an age of 13 s, so the
                // event is dropped.
                double actualArrivalTime = t + _eventStreamInlet.time_correction();

                if (localClock - actualArrivalTime > 10)
                {
                    Console.WriteLine("Event arrival time is too old");
                    return -1;
                }
            }
            catch (LostException e)
            {
                Console.WriteLine("Lost event stream");
                return -1;
            }

            _xdfWriter?.WriteIntegerChunk(2, new List<int[]>(1) { sample }, null);
            return sample[0];
        }

        /// <summary>
        /// Returns fixed patient details, which fill the XDF metadata in _startAssessment.
        /// </summary>
        private PatientInformation _getPatientInformation()
        {
            return new PatientInformation()
            {
                FirstName = "John",
                LastName = "Smith",
                Ethnicity = "Caucasian",
                DateOfBirth = new DateTime(1980,1,1)
            }; ;
          
        }

      

        XDFWriter _xdfWriter;
        
        /// <summary>
        /// Closes the XDF file if one is open and clears the field. A repeated call does nothing,
        /// and _startAssessment can then open a new writer.
        /// </summary>
        void _finalizeXDF()
        {
            _xdfWriter?.Dispose();
            _xdfWriter = null;
        }

        /// <summary>
        /// Handles one chunk whose rows are channels and whose columns are samples. Filtering and
        /// the montage run in every handled state, so updates keep flowing even when no assessment
        /// is active.
        /// </summary>
        protected override  void ConsumeEEGData(EEGChunk chunk)
        {
            
            int ch = chunk.Data.GetLength(0);
            int ns = chunk.Data.GetLength(1);
            _sampleIndex += ns;

            if (_filter is null)
            {
                _filter = _dspService.CreateMultiChannelIIRFilter(new FilterPackIIRSettings(NotchType.Notch60Hz,true
                    ,1.0,48.0,true,3.0), ch,_settings.SRate);
            }

            var filteredData = _filter.Filter(chunk.Data);

            // The montage is built from filtered data and only goes out through CeregramUpdate.
            // The XDF file receives the unfiltered chunk.Data instead.
            var montage = _montageConverter.Convert(filteredData, new MontageOutputSetting
            {
                IncludeHR = false,
                OutputView = ChannelViewType.ViewA
            });


            switch (_state)
            {
                // Only a stream published from this machine's host name is accepted, so a patient
                // view running on another host is ignored.
                case CeregramState.Idle:
                    {
                        // check for ceregramEvent
                        StreamInfo[] res = liblsl.resolve_stream("name", EventStreamName, 1, 0);
                        if (res is null || res.Length == 0)
                            break;

                        var localHost = Dns.GetHostName();
                        StreamInfo streamIndoFiltered = res.FirstOrDefault(info => info.hostname().Equals(localHost));
                        if (streamIndoFiltered is null)
                            break;

                        _eventStreamInlet = new StreamInlet(streamIndoFiltered, max_buflen: 1, flush: true);
                        // Captured here and later written as the header of XDF stream 2.
                        _eventStreamInfo = _eventStreamInlet.info();
                        _updateState(CeregramState.Ready2Start);
                        break;
                    }

                // Waits here for StartAssessment. If the event stream stops resolving, the state
                // falls back to Idle to search again.
                case CeregramState.Ready2Start:
                    {
                        if (_eventStreamExist())
                            break;

                        // set the connection lost
                        _updateState(CeregramState.Idle);
                        break;
                    }
                // Entered from _startAssessment after a Start command has been pushed.
                case CeregramState.Starting:
                    {
                        Console.WriteLine("[Starting] ");

                        int evt = 0;
                        bool rv = false;
                        // Drains every queued event, with each pull waiting up to 50 ms. One of
                        // the four accepting codes anywhere in the batch is enough to move on.
                        while (evt != -1)
                        {
                            evt = _getEventFromPatientView(0.05);
                            if (evt != -1)
                            {
                                Console.WriteLine("Event Received: " + evt.ToString());
                            }
                            if (evt == 99 || evt == 200 || evt == 701 || evt == 705)
                                rv = true;

                        }
                        if (rv)
                        {
                            _updateState(CeregramState.Assessment);
                            break;
                        }
                      
                        // counting unsuccessful transition time out.
                        _timeoutCounter += 1;

                        // 200 chunks without an accepting event count as one timeout. With
                        // 32-sample chunks at 256 Hz, that is 200 × 32 / 256 = 25 seconds.
                        const int timeOutIterations = 200;
                        if (_timeoutCounter < timeOutIterations)
                            break;

                        _timeoutCounter = 0;
                        _retryCounter += 1;

                        const int maxRetries = 3;
                        // The third timeout ends the attempt: the state returns to Idle and the
                        // partly written XDF is closed.
                        if (_retryCounter >= maxRetries) // stop after 3 retries
                        {
                            Console.WriteLine("Timeout after 3 re-tries");
                            _updateState(CeregramState.Idle);

                            _finalizeXDF();
                            break;
                        }

                        Console.WriteLine("Timeout. Retrying: " + _retryCounter.ToString());

                        // Otherwise Start is re-sent and a fresh 200-chunk wait begins.
                        _commandStreamOutlet.push_chunk(new string[1, 1] { { "Start" } });

                        break;
                    }

                // Polls one event per chunk without waiting and records the raw chunk as XDF
                // stream 1 until a closing event arrives.
                case CeregramState.Assessment:
                    {
                        int evt = _getEventFromPatientView(0.0);

                        if (evt != -1)
                        {
                            Console.WriteLine("Event Received: " + evt.ToString());
                        }

                        const int verticalBacktrack = 704;
                        const int verticalBacktrackDecline = 703;

                        // check for backtrack
                        if (evt == verticalBacktrack)
                        {
                            // Code 704 closes the XDF file and ends in Done.
                            _finalizeXDF();
                            _updateState(CeregramState.Done);
                            break;
                        }

                        // Code 703 also closes the file, but returns to Idle.
                        if (evt == verticalBacktrackDecline)
                        {
                            _finalizeXDF();
                            _updateState(CeregramState.Idle);
                            break;
                        }

                        // The current chunk is written only when neither closing code arrived.
                        _xdfWriter?.WriteDoubleChunk(1, chunk.Data);
                        break;
                    }

                // Entered from _stopAssessment. Waits up to 100 chunks for code 702, then returns
                // to Idle either way.
                case CeregramState.Stopping:
                    {
                        // counting unsuccessful transition time out.
                        _timeoutCounter += 1;

                        const int timeOutIterations = 100;
                        if (_timeoutCounter >= timeOutIterations)
                        {
                            _updateState(CeregramState.Idle);
                            break;
                        }
                        int evt = _getEventFromPatientView(0.0);
                        if (evt != -1)
                        {
                            Console.WriteLine("Event Received: " + evt.ToString());
                        }

                        const int continueToNextJob = 702;
                        if (evt != continueToNextJob)
                            break;
                        _updateState(CeregramState.Idle);
                        break;
                    }

                default:
                    throw new ArgumentException("Invalid state");
               
            }

            // Raised for every chunk in every handled state. Time uses the cumulative sample
            // count: 512 samples at 256 Hz gives 2.0 s.
            CeregramUpdate?.Invoke(this, new CeregramUpdateArgs()
            {
                FilteredReferencedData = montage,
                Time = (double)_sampleIndex / _settings.SRate
            });

           
        }

        
        /// <summary>
        /// Produces one XDF channel entry per configured label, in label order.
        /// </summary>
        private EEGChannel[] _generateXdfEegChannels()
        {
            var labels = _settings.ChannelLabels;
            int numCh = labels.Count; 
            var chs = new EEGChannel[numCh];
            for (int chIndex = 0; chIndex < numCh; chIndex++)
            {
                chs[chIndex] = new EEGChannel()
                {
                    Label = labels[chIndex]
                    
                };
            }
            
            return chs;
        }
        public EventHandler<CeregramUpdateArgs> CeregramUpdate;

        /// <summary>
        /// The base is given the channel count taken from the number of labels.
        /// </summary>
        public CeregramController(CeregramControllerSettings settings):
            base(settings.EEGDataSource,settings.SRate, settings.ChannelLabels.Count)
        {
            _settings = settings;
            _dspService = settings.DSPService;
            _montageConverter = settings.MontageConverter;
            _state = CeregramState.Idle;
            // The command outlet is opened at construction, with a source id built from the host
            // name, so it already exists before any Start or Stop is pushed.
            string hostName = Dns.GetHostName();
            _commandStreamInfo = new StreamInfo("CeregramCommand", "Command", 1, 0.0,
                            channel_format_t.cf_string, hostName + "CeregramCommand");

            _commandStreamOutlet = new StreamOutlet(_commandStreamInfo);
            
               
        }

        public void StartAssessment()
        {
            base.SafeCall(_startAssessment);
        }

        /// <summary>
        /// Opens the session XDF with stream headers for EEG (id 1), events (id 2) and commands (id
        /// 3), resets the counters, sends Start and enters Starting. The event header uses
        /// _eventStreamInfo, which is only set once Idle has found the event stream.
        /// </summary>
        void _startAssessment()
        {
            PatientInformation subject = _getPatientInformation();

            
            LSLEEGMetaData eegStreamMetaData = new LSLEEGMetaData()
            {
                Channels = _generateXdfEegChannels(),
                NFX = new XDFNFXMetaData()
                {
                    RecordingType = "Ceregram",
                    RecordingTime = DateTime.Now.ToString(CultureInfo.InvariantCulture),
                    Ethnicity = subject.Ethnicity,
                    FirstName = subject.FirstName,
                    LastName = subject.LastName,
                    DOB = subject.DateOfBirth.ToString(CultureInfo.InvariantCulture),
                    Comments = "no comment",
                    DeviceSerialNo = "123"
                }
            };

           




            LSLStreamInfo lslStreamInfo = new LSLStreamInfo()
            {
                ChannelCount = eegStreamMetaData.Channels.Length,
                Type = "EEG",
                NominalSamplingRate = _settings.SRate,
                Description = eegStreamMetaData,
                Name = "Nordenix EEG",
                ChannelFormat = "double64",
                SourceId = "NoSourceId"
            };

           

            _eegStreamOutlet = new liblsl.StreamOutlet(lslStreamInfo.ToInletInfo());

            // Throws if a writer is still open, for example on a second start with no closing
            // event or stop in between.
            if (_xdfWriter is not null)
              throw new Exception("bug: XDF writer must be null here.");
            _xdfWriter = new XDFWriter(SessionXDFPath);
            _xdfWriter.WriteStreamHeader(lslStreamInfo, 1);
            // The event header is written with id 2 and the command header with id 3.
            _xdfWriter.WriteStreamHeader(LSLStreamInfo.FromInletInfo(_eventStreamInfo), 2);
            _xdfWriter.WriteStreamHeader(LSLStreamInfo.FromInletInfo(_commandStreamInfo), 3);
            // Time in later updates restarts from zero.
            _sampleIndex = 0;

            _timeoutCounter = 0;
            _retryCounter = 0;
            _commandStreamOutlet.push_chunk(new string[1, 1] { { "Start" } });

            _updateState(CeregramState.Starting);
        }
      
        public void StopAssessment()
        {
            base.SafeCall(_stopAssessment);
        }
      

        /// <summary>
        /// Closes the XDF file before sending Stop, so nothing more is recorded while waiting in
        /// Stopping. The timeout counter restarts for that wait.
        /// </summary>
        void _stopAssessment()
        {
            _finalizeXDF();
            _timeoutCounter = 0;
            _commandStreamOutlet.push_chunk(new string[1, 1] { { "Stop" } });
            _updateState(CeregramState.Stopping);
        }

        /// <summary>
        /// Returns early when already disposed. Otherwise it releases the command outlet and the
        /// event inlet, then the base, and finally any open XDF writer.
        /// </summary>
        public override void Dispose()
        {
            if (Disposed)
                return;
            _commandStreamOutlet?.Dispose();
            _eventStreamInlet?.Dispose(); 
            base.Dispose();
            _finalizeXDF();
        }
    }
}
