/*
 * Wraps an IEEGDataSource as a pipeline source block by wiring its events in the constructor.
 * Source exceptions and messages are relayed to the block's exception and log events, and pause
 * and resume requests are passed to the source. On a successful resolve the sampling rate is
 * stored and published as metadata before streaming starts with the block's cancellation source; a
 * failed resolve raises an exception event instead. Each data event becomes one output chunk
 * tagged with a running index that TaskLoopInitialWork resets to zero.
 */
using System;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Engines.Sources
{
    public class EEGSourceBlock : ProcessingBlockBase
    {
        private int _tIndex;
        protected readonly IEEGDataSource DataSource;
        /// <summary>
        /// Stays 0 until a successful Resolved event sets it.
        /// </summary>
        protected double SamplingRate;
        public EEGSourceBlock(ProcessingBlockSettingsBase settings, IEEGDataSource source) : base(settings)
        {
            DataSource = source;
            DataSource.ExceptionOccurred += (sender, args) =>
                                            {
                                                RaiseExceptionEvt(args);
                                            };
   
            DataSource.NewEEGData += EEGDataSourceOnNewEEGData;
            DataSource.Resolved += (sender, args) => {
                                 if (args.Success) {
                                    SamplingRate = args.SamplingRate;
                                    // The rate metadata is raised before StartEEGStream, so
                                    // listeners know the rate before the first chunk can arrive.
                                    OnMetaDataReady(new MetaDataEventArgs
                                    {
                                        ProcMetaData = new BlockMetaData()
                                        {
                                            DataRate = SamplingRate,
                                        },

                                    });
                                    //start streaming
                                    DataSource.StartEEGStream(TaskCancelTokSrc);
                                 }
                                 else
                                 {
                                     RaiseExceptionEvt(new TaskExceptionEventArgs {
                                         Ex = new Exception("Can not resolve EEG stream.")
                                     });
                                 }


            };

            DataSource.MessageFromSource += (sender, args) =>
                                            {
                                                LogNewMessage(new LogMessageEventArgs
                                                {
                                                    Message = args.Message
                                                });
                                            };


            PlayPause += (sender, args) =>
                         {
                             if (args.Paused)
                             {
                                 DataSource.Pause();
                             }
                             else
                             {
                                 DataSource.Resume();
                             }
                         };

        }

        protected override bool TaskLoopInitialWork()
        {
            _tIndex = 0;

            return true;
        }
        private void EEGDataSourceOnNewEEGData(object sender, SourceDataEventArgs sourceDataEventArgs)
        {
            // Data arriving while paused is treated as an error rather than dropped, and the
            // exception is thrown inside the source's NewEEGData invocation.
            if (Paused)
            {
                throw new Exception("Received EEG Data on pause state.");
            }
            OnDataOutputReady(new DataOutputReadyEventArgs
            {
                
                ProcResult = new DataFlow {
                    Index = _tIndex,Data = sourceDataEventArgs.Data
                }
            });

            // The index counts chunks, not samples: the third chunk gets Index 2 whatever its
            // column count.
            _tIndex++;
        }

        protected override void TaskCancelled()
        {
            // Cancellation disposes the data source passed to the constructor.
            DataSource.Dispose();
        }
    }
}
