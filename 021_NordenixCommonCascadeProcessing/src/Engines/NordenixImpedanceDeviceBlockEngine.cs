/*
 * Polls an impedance device on a timer and emits one column of per-channel values per reading.
 * TaskLoopInitialWork resets the index, announces a data rate of 1, starts the timer and switches
 * the device into impedance mode. Each tick stops the timer, reads either impedances or contact
 * voltages, reorders them through ChannelMap, emits them and restarts the timer. A lock and a
 * cancellation token coordinate ticks with TaskCancelled, which cancels first and then waits for
 * any running tick before disposing the timer and device.
 */
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Interfaces;
using System;
using System.Threading;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.Common.CascadeProcessing.Engines
{
    public class NordenixImpedanceDeviceBlockEngine : ProcessingBlockBase
    {
        private readonly INordenixImpedanceDevice _impedanceDevice;
        private readonly IZalbezoTimer _timer;
        private int _timeIndex;
        private readonly object _lockTimer;
        private int _impedanceReadErrorCount;
        /// <summary>
        /// Never replaced, so once TaskCancelled cancels it, every later tick on this instance
        /// returns early.
        /// </summary>
        private readonly CancellationTokenSource _cts;

        public NordenixImpedanceDeviceBlockEngine(ProcessingBlockSettingsBase settings, INordenixImpedanceDevice qCheck, IZalbezoTimer timer) : base(settings)
        {
            _impedanceDevice = qCheck;
            _timer = timer;
            _lockTimer = new object();
            _cts = new CancellationTokenSource();
        }

        protected override bool TaskLoopInitialWork()
        {
            var settings = (NordenixImpedanceBlockSettings)Settings;

            lock (_lockTimer)
                _timeIndex = 0;

            _timer.Interval = settings.ReadIntervalms;
            _timer.Elapsed += TimerOnElapsed;

            OnMetaDataReady(new MetaDataEventArgs()
            {
                ProcMetaData = new BlockMetaData()
                {
                    DataRate = 1
                }
            });

            _timer.Start();

            _impedanceDevice.Switch2ImpedanceMeasurementMode();

            return true;
        }

        private void TimerOnElapsed(object sender, EventArgs e)
        {
            if (Paused)
                return;

            if (_cts.IsCancellationRequested)
                return;

            try
            {
                lock (_lockTimer)
                {
                    if (_cts.IsCancellationRequested)
                        return;

                    // Stopping the timer inside the lock keeps readings from overlapping while a
                    // slow device call runs; it restarts only after the result is handled.
                    _timer.Stop();

                    if (_cts.IsCancellationRequested)
                        return;

                    var settings = (NordenixImpedanceBlockSettings)Settings;

                    double[,] impedanceValues;
                    try
                    {
                        // Passing the token lets cancellation interrupt a pending device read.
                        impedanceValues = settings.ReadImpedance ? _impedanceDevice.GetImpedance(_cts) : _impedanceDevice.GetContactVoltages(_cts);
                        _impedanceReadErrorCount = 0;
                    }
                    catch (Exception)
                    {
                        // A failure caused by cancellation ends the tick quietly, without counting
                        // as an error or restarting the timer.
                        if (_cts.IsCancellationRequested)
                            return;

                        ++_impedanceReadErrorCount;
                        // Up to seven consecutive failures are retried after a 100 ms pause; the
                        // eighth is rethrown to the outer catch, which stops the timer and raises
                        // an exception event. A successful read resets the count.
                        if (_impedanceReadErrorCount >= 8)
                        {
                            throw;
                        }

                        Thread.Sleep(100);
                        _timer.Start();
                        return;
                    }

                    var res = new double[settings.ChannelMap.Length, 1];
                    for (var i = 0; i < settings.ChannelMap.Length; ++i)
                    {
                        // ChannelMap gives, for each output row, the device row to copy; a map of
                        // 3, 0 puts device row 3 first and row 0 second.
                        res[i, 0] = impedanceValues[settings.ChannelMap[i], 0];
                    }

                    if (_cts.IsCancellationRequested)
                        return;

                    OnDataOutputReady(new DataOutputReadyEventArgs()
                    {
                        ProcResult = new DataFlow()
                        {
                            Index = _timeIndex,
                            Data = res
                        }
                    });

                    _timer.Start();
                    // The index counts emitted readings, starting at 0.
                    _timeIndex++;
                }
            }
            catch (Exception ex)
            {
                if (_timer.IsRunning)
                    _timer.Stop();

                RaiseExceptionEvt(new TaskExceptionEventArgs() { Ex = ex });
            }
        }

        protected override void TaskCancelled()
        {
            _cts.Cancel();

            // Taking the same lock as the tick waits for any reading in progress to finish before
            // the timer and device are disposed.
            lock (_lockTimer)
            {
                if (_timer.IsRunning)
                    _timer.Stop();

                _timer.Elapsed -= TimerOnElapsed;

                _timer.Dispose();

                _impedanceDevice.Dispose();
            }
        }
    }
}
