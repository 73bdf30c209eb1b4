/*
 * Holds the state that the LSL device class shares between its caller and its acquisition task:
 * the outlet, mode, sampling rate, the public events and two flags. StopSignal and StartedFlag
 * each have their own lock because one thread sets them while the other polls them.
 */
using System;
using System.Collections.Generic;
using static Zalbezo.CoreUtils.Lsl.liblsl;

namespace Zalbezo.Common.Devices.Ralvidor.LSLBased
{
    public abstract class RalvidorDeviceLSLBase
    {
        protected StreamOutlet Outlet;
        protected RalvidorMode Mode;
        public EventHandler<List<Tuple<string, double>>> ImpedanceEvent;
        public EventHandler DataAcquiredEvent;

        protected double SamplingRate;

        private readonly object _stopSignalLock;
        private bool _stopSignal;
        protected bool StopSignal
        {
            get { lock (_stopSignalLock) { return _stopSignal; } }
            set { lock (_stopSignalLock) { _stopSignal = value; } }
        }

        private readonly object _startedFlagLock;
        private bool _startedFlag;
        protected bool StartedFlag
        {
            get { lock (_startedFlagLock) { return _startedFlag; } }
            set { lock (_startedFlagLock) { _startedFlag = value; } }
        }
        
        /// <summary>
        /// Subclasses decide where status and error text goes.
        /// </summary>
        public abstract void AddMessage(string message);

        protected RalvidorDeviceLSLBase()
        {
            _stopSignalLock = new object();
            _startedFlagLock = new object();
        }
    }
}
