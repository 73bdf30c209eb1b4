/*
 * Runs a device refresh on a timer every 3000 ms until stopped, and makes each refresh hold one
 * lock object. Subclasses supply Refresh. The timer and RefreshDevices both go through that lock,
 * so a tick and a manual refresh never run at the same time. StopMonitoring also takes the lock,
 * so it waits for any refresh that is in progress.
 */
using System;
using System.Timers;

using Zalbezo.Common.DataTypes.Devices.Nordenix;

namespace Nordenix.CoreUtils.Devices
{
    public abstract class DeviceMonitorBase : IDisposable
    {
        private readonly object _lockDeviceMonitor;
        private readonly Timer _timer;
        /// <summary>
        /// StartMonitoring sets this flag outside the lock, and StopMonitoring clears it inside the
        /// lock.
        /// </summary>
        private bool _monitoring;

        protected DeviceMonitorBase()
        {
            _lockDeviceMonitor = new object();

            _timer = new Timer(3000);
            _timer.Elapsed += TimerOnElapsed;
        }

        private void TimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            lock (_lockDeviceMonitor)
            {
                if (!_monitoring)
                {
                    throw new Exception("monitoring???");
                }
                // The timer stops before the refresh and restarts in finally, so the next 3000 ms
                // interval starts only after Refresh returns, even if Refresh throws.
                _timer.Stop();
                try
                {
                    // Timer ticks have no protocol to pass, so they pass null.
                    RefreshDevices(null);
                }
                finally
                {
                    _timer.Start();
                }
            }
        }

        public void StartMonitoring()
        {
            if (_monitoring)
            {
                throw new Exception("Already monitoring.");
            }
            _monitoring = true;
            _timer.Start();
        }

        public void StopMonitoring()
        {
            lock (_lockDeviceMonitor)
            {
                if (!_monitoring)
                {
                    throw new Exception("not monitoring???");
                }
                _monitoring = false;
                _timer.Stop();
            }
        }

        public void RefreshDevices(object protocol)
        {
            lock (_lockDeviceMonitor)
            {                
                Refresh(protocol);
            }
        }

        protected abstract void Refresh(object protocol);

        /// <summary>
        /// Dispose disposes only the timer and leaves _monitoring as it was.
        /// </summary>
        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
