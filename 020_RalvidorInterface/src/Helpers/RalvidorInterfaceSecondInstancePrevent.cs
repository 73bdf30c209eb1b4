using System.Windows;
using Zalbezo.CoreUtils.Helpers;

namespace RalvidorInterface.Helpers
{
    /// <summary>
    /// Класс для предотвращения запуска второго окна приложения.
    /// </summary>
    public class RalvidorInterfaceSecondInstancePrevent : SecondInstancePreventBase
    {
        // Приложение
        private Application _application;

        public RalvidorInterfaceSecondInstancePrevent(string uniqueEventName, string uniqueMutexName, Application app) :
            base(uniqueEventName, uniqueMutexName)
        {
            _application = app;
        }

        /// <summary>
        /// Вызывается при попытки запуска второй копии приложения
        /// Выполнять действия для восстановления главного окна, например,
        /// Application.Current.MainWindow.WindowState = WindowState.Maximized;
        /// Application.Current.MainWindow.Show();
        /// </summary>
        public override void BringToForegroundApp()
        {
            // WPF windows may only be touched on the UI thread, so the restore is queued on the
            // dispatcher and runs asynchronously, after this method returns.
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                var mainWindow = Application.Current.MainWindow;
                // With no main window there is nothing to restore, so the request is dropped.
                if (mainWindow == null)
                    return;
                // Going through Minimized ensures the switch to Normal is a real state change.
                // This restores a minimized window and also a window that is already Normal.
                mainWindow.WindowState = WindowState.Minimized;
                mainWindow.Show();
                mainWindow.WindowState = WindowState.Normal;
            }));
        }

        /// <summary>
        /// Вызывается для закрытия приложения, например Application.Current.Shutdown();
        /// </summary>
        public override void ShutdownApp()
        {
            _application.Shutdown();
        }
    }

}
