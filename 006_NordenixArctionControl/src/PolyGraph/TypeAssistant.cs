/*
 * Debounces input: each TextChanged call restarts a one-shot timer, so Idled fires once, on a
 * thread-pool thread, WaitingMilliSeconds after the last call.
 */
using System;
using System.Threading;

namespace Nordenix.Arction.Control.PolyGraph
{
    public class TypeAssistant
    {
        private readonly Timer _waitingTimer;
        public int WaitingMilliSeconds { get; set; }

        public event EventHandler Idled = (a, b) => { };

        public TypeAssistant(int waitingMilliSeconds = 100)
        {
            WaitingMilliSeconds = waitingMilliSeconds;
            _waitingTimer = new Timer(p => { Idled(this, EventArgs.Empty); });
        }

        public void TextChanged()
        {
            _waitingTimer.Change(WaitingMilliSeconds, Timeout.Infinite);
        }
    }
}
