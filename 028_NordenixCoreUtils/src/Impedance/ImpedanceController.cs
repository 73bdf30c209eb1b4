/*
 * Polls one or more impedance devices on a timer and raises ImpedanceUpdate with a flat array of
 * channel values and an increasing index. Start attaches the tick handler and switches the devices
 * to measurement mode. Each tick stops the timer, reads every device under a lock and restarts the
 * timer, so reads never overlap. Dispose cancels, takes the same lock and releases the timer and
 * devices. Eight failed reads in a row stop polling and raise ErrorOccurred.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Zalbezo.CoreUtils.Interfaces;

namespace Nordenix.CoreUtils.Impedance
{
    public class ImpedanceController : IDisposable
    {
        /// <summary>
        /// Read on every tick, so switching between impedance and contact-voltage readings takes
        /// effect on the next read.
        /// </summary>
        public bool ReadImpedance { get; set; } = true;

        public EventHandler<ImpedanceUpdateArgs> ImpedanceUpdate;

        public EventHandler<Exception> ErrorOccurred;

        /// <summary>
        /// A successful read resets the counter, so only failures in a row count toward this limit.
        /// </summary>
        private const int MaxConsecutiveReadErrors = 8;

        private const int ReadErrorWaitMs = 100;

        private readonly object _timerLock = new();
        private readonly CancellationTokenSource _cts = new();
        private readonly IReadOnlyList<ImpedanceDeviceChannels> _devices;
        private readonly IZalbezoTimer _timer;
        private int _index;
        private int _readErrorCount;
        private bool _disposed;

        public IReadOnlyList<string> ChannelLabels { get; }

        public ImpedanceController(IReadOnlyList<ImpedanceDeviceChannels> devices, int readIntervalMs, IZalbezoTimer timer)
        {
            if (devices == null || devices.Count == 0)
            {
                throw new ArgumentException("No impedance device.", nameof(devices));
            }

            _devices = devices;
            _timer = timer;
            _timer.Interval = readIntervalMs;
            // Labels are joined in device order, the same order _readAll uses for values. Each
            // device needs as many labels as ChannelMap entries.
            ChannelLabels = devices.SelectMany(d => d.ChannelLabels).ToList();
        }

        public void Start()
        {
            lock (_timerLock)
            {
                // Resets the update index, so each Start numbers its readings from zero.
                _index = 0;
                _timer.Elapsed += _timerOnElapsed;
                _timer.Start();
            }

            foreach (var d in _devices)
            {
                d.Device.Switch2ImpedanceMeasurementMode();
            }
        }

        private void _timerOnElapsed(object sender, EventArgs e)
        {
            // Checked once before taking the lock, for a quick exit, and again inside it, because
            // Dispose may cancel while a tick waits for the lock.
            if (_cts.IsCancellationRequested)
            {
                return;
            }

            try
            {
                ImpedanceUpdateArgs result;
                lock (_timerLock)
                {
                    if (_cts.IsCancellationRequested)
                    {
                        return;
                    }

                    // Stopping the timer during a read prevents another tick from starting before
                    // this one finishes.
                    _timer.Stop();

                    double[] values;
                    try
                    {
                        values = _readAll();
                        _readErrorCount = 0;
                    }
                    catch (Exception)
                    {
                        // A failure caused by shutdown returns quietly and leaves the timer
                        // stopped.
                        if (_cts.IsCancellationRequested)
                        {
                            return;
                        }

                        _readErrorCount++;
                        if (_readErrorCount >= MaxConsecutiveReadErrors)
                        {
                            throw;
                        }

                        // After a failure below the limit, the handler waits 100 ms, restarts the
                        // timer and raises no update.
                        Thread.Sleep(ReadErrorWaitMs);
                        _timer.Start();
                        return;
                    }

                    if (_cts.IsCancellationRequested)
                    {
                        return;
                    }

                    result = new ImpedanceUpdateArgs
                    {
                        Index = _index,
                        Values = values
                    };

                    _index++;
                    _timer.Start();
                }

                // Raised outside the lock, so a slow handler cannot hold up Dispose. An exception
                // thrown by a handler reaches the outer catch, which stops polling.
                ImpedanceUpdate?.Invoke(this, result);
            }
            catch (Exception exception)
            {
                if (_timer.IsRunning)
                {
                    _timer.Stop();
                }

                ErrorOccurred?.Invoke(this, exception);
            }
        }

        /// <summary>
        /// Takes column 0 of each device's matrix at the rows named by its ChannelMap, appending
        /// devices one after another.
        /// </summary>
        private double[] _readAll()
        {
            var values = new List<double>(ChannelLabels.Count);
            foreach (var device in _devices)
            {
                var vs = ReadImpedance
                    ? device.Device!.GetImpedance(_cts)
                    : device.Device!.GetContactVoltages(_cts);
                foreach (var channel in device.ChannelMap)
                {
                    values.Add(vs[channel, 0]);
                }
            }

            return values.ToArray();
        }

        /// <summary>
        /// A second call does nothing. Cancelling first lets an in-flight tick exit early, and the
        /// lock waits for any read still running. Devices are disposed here, so the controller owns
        /// them.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _cts.Cancel();

            lock (_timerLock)
            {
                if (_timer.IsRunning)
                {
                    _timer.Stop();
                }

                _timer.Elapsed -= _timerOnElapsed;
                _timer.Dispose();

                foreach (var device in _devices)
                {
                    device.Device.Dispose();
                }
            }

            _cts.Dispose();
        }
    }
}
