/*
 * Connects the single-instance base class to WPF. On request it either brings the current
 * application's main window to the front or shuts down the application given to the constructor.
 */
using Zalbezo.CoreUtils.Helpers;
using System.Windows;

namespace Zalbezo.Common.WPF.Helpers
{
    public class SecondInstancePrevent : SecondInstancePreventBase
    {
        private readonly Application _application;

        public SecondInstancePrevent(string uniqueEventName, string uniqueMutexName, Application app) :
            base(uniqueEventName, uniqueMutexName)
        {
            _application = app;
        }

        public override void BringToForegroundApp()
        {
            if (Application.Current == null) return;
            if (Application.Current.Dispatcher == null) return;

            // BeginInvoke queues the work on the UI thread and returns at once. The main window is
            // checked inside the queued work because it may still be null when that work runs.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                if (Application.Current.MainWindow == null)
                    return;

                WindowHelper.BringToForeground(Application.Current.MainWindow);
            });
        }

        public override void ShutdownApp()
        {
            _application.Shutdown();
        }
    }
}
