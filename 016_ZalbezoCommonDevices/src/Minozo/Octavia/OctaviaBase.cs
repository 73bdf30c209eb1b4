/*
 * Keeps one generating flag and one disposed flag for a single device. Start throws if generation
 * is already running, and StopBase throws if the object is disposed or not started.
 */
using System;

namespace Zalbezo.Common.Devices.Minozo.Octavia
{
    public class OctaviaBase
    {
        private bool _generating;
        private bool _disposed;

        protected OctaviaBase()
        {
            _generating = false;
            _disposed = false;
        }

        protected void CheckDisposed()
        {
            if (_disposed) throw new Exception("disposed");
        }

        /// <summary>
        /// Start does not check disposal, so callers run CheckDisposed first.
        /// </summary>
        protected void Start()
        {
            if (_generating) throw new Exception("already generating.");
            _generating = true;
        }

        protected void StopBase()
        {
            if (_disposed) throw new Exception("disposed");
            if (!_generating) throw new Exception("not started.");
            _generating = false;
        }

        protected void DisposeBase()
        {
            _disposed = true;
        }
    }
}
