/*
 * Tracks a generating flag for each chain and device, plus a disposed flag, and throws on invalid
 * transitions. Subclasses assign Generating and set ConnectedToCANInterface. Start and StopBase
 * require each device to alternate between start and stop.
 */
using System;
using System.Collections.Generic;

namespace Zalbezo.Common.Devices.Minozo.Octavia
{
    public class MultiStimDevicesBase
    {
        protected bool ConnectedToCANInterface;
        /// <summary>
        /// Indexed as [chain][device]. It stays null until a subclass assigns it, and Start and
        /// StopBase report that case as "connect first."
        /// </summary>
        protected List<List<bool>> Generating;
        private bool _disposed;

        protected MultiStimDevicesBase()
        {
            _disposed = false;
        }

        protected void CheckDisposed()
        {
            if (_disposed) throw new Exception("disposed");
        }

        protected void Start(int iChain, int iDevice)
        {
            if (Generating == null) throw new Exception("connect first.");
            if (Generating[iChain][iDevice]) throw new Exception("already generating.");
            Generating[iChain][iDevice] = true;
        }

        protected void StopBase(int iChain, int iDevice)
        {
            if (_disposed) throw new Exception("disposed");
            if (Generating == null) throw new Exception("connect first.");
            if (!Generating[iChain][iDevice]) throw new Exception("not started.");
            Generating[iChain][iDevice] = false;
        }

        protected void DisposeBase()
        {
            _disposed = true;
        }
    }
}
