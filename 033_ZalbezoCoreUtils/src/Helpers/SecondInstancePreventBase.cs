using System.Threading;

namespace Zalbezo.CoreUtils.Helpers
{
    /// <summary>
    /// The process that first owns the named mutex keeps running and listens on a named event.
    /// Later processes signal that event and shut down.
    /// </summary>
    public abstract class SecondInstancePreventBase
    {

        readonly string _uniqueEventName;
        readonly string _uniqueMutexName;
        Mutex _mutex;

        EventWaitHandle _bringToForegroundEvent;
        public abstract void ShutdownApp();
        public abstract void BringToForegroundApp();

        public SecondInstancePreventBase(string uniqueEventName, string uniqueMutexName)
        {
            _uniqueEventName = uniqueEventName;
            _uniqueMutexName = uniqueMutexName;
        }

        public void CheckSecondInstance()
        {
            // Asks for initial ownership. firstInstance is true only when this call created the
            // mutex, and so owns it.
            _mutex = new Mutex(true, _uniqueMutexName, out bool firstInstance);
            // Both roles open the event by the same name, so a later process's Set reaches the
            // first process's listener.
            _bringToForegroundEvent = new EventWaitHandle(false, EventResetMode.AutoReset, _uniqueEventName);

            System.GC.KeepAlive(_mutex);	// Important, to ensure the Mutex does not become GCed and get released somewhere along the way ...

            if (!firstInstance)
            {
                // The mutex was likely just released by the other process but the release might not have 
                // propagated across all cores & threads of the system, so this second instance might still 
                // capture the mutex as not owned.  A best-effort but not necessarily a guarantee that it will 
                // have a chance to acquire the mutex.
                try
                {
                    _mutex.WaitOne(0);   // Artificially but usefully burn an Unlocked check here to propagate release state
                }
                catch (AbandonedMutexException)
                {
                    // Mutex was a dangling abandoned one -- and the code above might have captured it 
                    // as not owned since there is no memory barrier mechanism & no guarantee that this thread 
                    // & core will recognize other core's/thread release state otherwise.
                    // Since MSDN reports that an AbandonedMutexException means this thread then owns the mutex -- 
                    // we set firstInstance to true.
                    firstInstance = true;
                }
            }

            if (firstInstance)
            {
                // An auto-reset event wakes this loop once per Set. BringToForegroundApp runs on
                // this worker thread, not on the caller's thread.
                var thread = new Thread(() =>
                    {
                        while (_bringToForegroundEvent.WaitOne())
                        {
                            BringToForegroundApp();
                        }
                    })
                {
                    // Background, so the listener never keeps the process alive.
                    IsBackground = true,
                };
                thread.Start();
            }
            else
            {
                // Signal before shutting down so the running instance is raised even though this
                // one exits.
                _bringToForegroundEvent.Set();
                ShutdownApp();
            }

        }
    }
}
