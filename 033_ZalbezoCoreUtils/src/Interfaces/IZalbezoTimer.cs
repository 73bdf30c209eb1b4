/*
 * Disposable timer with interval, resolution, start, stop, a running flag and an Elapsed event.
 */
using System;

namespace Zalbezo.CoreUtils.Interfaces
{
    public interface IZalbezoTimer : IDisposable
    {
        int Interval { get; set; }
        int Resolution { get; set; }
        void Start();
        void Stop();
        bool IsRunning { get; }
        event EventHandler Elapsed;
    }
}
