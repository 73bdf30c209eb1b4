using System;
using System.Diagnostics;
using System.Threading;
using Zalbezo.CoreUtils.Interfaces;

namespace Zalbezo.Common.WinServices
{
    /// <summary>
    /// A periodic timer with millisecond precision for streaming samples: Elapsed is raised on the timer's own
    /// thread every Interval ms, each tick scheduled from the start so that late ticks do not add up to drift.
    /// The last Resolution ms before a tick are waited out by spinning instead of sleeping.
    /// </summary>
    public class MultimediaTimer : IZalbezoTimer
    {
        private readonly object _lock = new object();
        private Thread _thread;
        private volatile bool _stopRequested;

        public int Interval { get; set; } = 10;

        public int Resolution { get; set; } = 1;

        public bool IsRunning { get; private set; }

        public event EventHandler Elapsed;

        public void Start()
        {
            lock (_lock)
            {
                if (IsRunning) return;
                if (Interval < 1) throw new InvalidOperationException("The interval must be at least 1 ms.");
                _stopRequested = false;
                _thread = new Thread(Run) { IsBackground = true, Name = nameof(MultimediaTimer), Priority = ThreadPriority.Highest };
                IsRunning = true;
                _thread.Start();
            }
        }

        /// <summary>Stops the ticks; waits for a running Elapsed handler unless called from it.</summary>
        public void Stop()
        {
            Thread thread;
            lock (_lock)
            {
                if (!IsRunning) return;
                _stopRequested = true;
                IsRunning = false;
                thread = _thread;
                _thread = null;
            }
            if (thread != Thread.CurrentThread) thread.Join();
        }

        public void Dispose()
        {
            Stop();
        }

        private void Run()
        {
            var clock = Stopwatch.StartNew();
            long tick = 0;
            while (!_stopRequested)
            {
                tick++;
                var due = tick * (double)Interval;
                double remaining;
                while ((remaining = due - clock.Elapsed.TotalMilliseconds) > 0 && !_stopRequested)
                {
                    if (remaining > Resolution) Thread.Sleep(Math.Max((int)(remaining - Resolution), 0));
                    else Thread.SpinWait(50);
                }
                if (_stopRequested) return;
                Elapsed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
