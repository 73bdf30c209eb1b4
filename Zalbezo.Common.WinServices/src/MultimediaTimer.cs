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
        /// <summary>Raised by each Start and Stop; a tick thread runs only while the number it started with is current.</summary>
        private int _run;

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
                IsRunning = true;
                var run = ++_run;
                new Thread(() => Run(run)) { IsBackground = true, Name = nameof(MultimediaTimer), Priority = ThreadPriority.Highest }.Start();
            }
        }

        /// <summary>Stops the ticks; an Elapsed handler already running finishes, and none follows it.</summary>
        public void Stop()
        {
            lock (_lock)
            {
                if (!IsRunning) return;
                _run++;
                IsRunning = false;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Run(int run)
        {
            var clock = Stopwatch.StartNew();
            long tick = 0;
            while (Volatile.Read(ref _run) == run)
            {
                tick++;
                var due = tick * (double)Interval;
                double remaining;
                while ((remaining = due - clock.Elapsed.TotalMilliseconds) > 0 && Volatile.Read(ref _run) == run)
                {
                    if (remaining > Resolution) Thread.Sleep(Math.Max((int)(remaining - Resolution), 0));
                    else Thread.SpinWait(50);
                }
                if (Volatile.Read(ref _run) != run) return;
                Elapsed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
