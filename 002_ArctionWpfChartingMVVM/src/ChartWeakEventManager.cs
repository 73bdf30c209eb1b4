/*
 * Routes two kinds of events to listeners that are held only weakly: the system session-switch
 * event, which is kept under a null source, and each DispatcherTimer's Tick, which is kept under
 * that timer. The base class calls StartListening when a source gets its first listener and
 * StopListening once its list is empty, so each source's event is hooked only once.
 */
using Microsoft.Win32;
using System;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Media;
using System.Windows;
using System.Collections.Concurrent;

namespace Arction.Wpf.ChartingMVVM
{
    public class ChartWeakEventManager : System.Windows.WeakEventManager
    {
        /// <summary>
        /// Returns the one manager registered for this type, creating and registering it on first
        /// use so that every static add and remove call shares the same listener tables.
        /// </summary>
        static ChartWeakEventManager CurrentManager
        {
            get
            {
                var managerType = typeof(ChartWeakEventManager);
                ChartWeakEventManager manager = (ChartWeakEventManager)GetCurrentManager(managerType);

                if (manager == null)
                {
                    manager = new ChartWeakEventManager();
                    SetCurrentManager(managerType, manager);
                }
                return manager;
            }
        }

        public static void AddListener(IWeakEventListener listener)
        {
            // A null source stands for the session-switch event; StartListening and
            // OnSessionSwitch use the same null key.
            CurrentManager.ProtectedAddListener(null, listener);
        }

        public static void RemoveListener(Type source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(null, listener);
        }

        public static void AddListener(DispatcherTimer source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(DispatcherTimer source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        void OnSessionSwitch(object sender, EventArgs e)
        {
            // Delivers under the null key rather than the sender, because session-switch listeners
            // were registered with a null source.
            DeliverEvent(null, e);
        }

        void OnTick(object sender, EventArgs e)
        {
            // The timer is passed as the source, so only listeners added for that timer receive
            // its ticks.
            DeliverEvent(sender, e);
        }

        protected override void StartListening(object source)
        {
            if (source == null)
                SystemEvents.SessionSwitch += OnSessionSwitch;
            else
            {
                DispatcherTimer t = source as DispatcherTimer;
                // A source that is neither null nor a DispatcherTimer gets no handler attached.
                if (t != null)
                    t.Tick += OnTick;
            }
        }

        protected override void StopListening(object source)
        {
            if (source == null)
                SystemEvents.SessionSwitch -= OnSessionSwitch;
            else
            {
                DispatcherTimer t = source as DispatcherTimer;
                if (t != null)
                    t.Tick -= OnTick;
            }
        }
    }
}
