/*
 * Wraps a System.Timers.Timer behind IZalbezoTimer and re-raises each tick of the inner timer as
 * this object's own Elapsed event, with this object as sender and empty arguments. IsRunning
 * reflects only the last Start or Stop call, not the inner timer's own state.
 */
using System;

using System.Timers;

namespace Zalbezo.CoreUtils.Interfaces
{
    public class BasicTimer : IZalbezoTimer
    {
        readonly System.Timers.Timer _timer;

        public BasicTimer()
        {
            _timer = new System.Timers.Timer();
            _timer.Elapsed += _timer_Elapsed;
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (Elapsed != null)
            {
                Elapsed(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
        }

        public int Interval
        {
            // The inner interval is a double in milliseconds and is truncated to int, so 250.7
            // reads back as 250.
            get { return (int)_timer.Interval; }
            set { _timer.Interval = value; }
        }

        public void Start()
        {
            _timer.Start();
            _isRunning = true;
        }

        public void Stop()
        {
            _timer?.Stop();
            _isRunning = false;
        }

        private bool _isRunning = false;

        public int Resolution { get; set; }

        public bool IsRunning
        {
            get { return _isRunning; }
        }

        public event EventHandler Elapsed;
    }
}
