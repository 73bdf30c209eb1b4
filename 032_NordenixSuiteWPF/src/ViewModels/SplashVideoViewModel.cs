/*
 * Picks a random .mp4 file from the splash screen folder and exposes its path for the view. When
 * no video is found, the path is empty and a close request is queued at idle priority. That timing
 * lets the view subscribe to RequestClose before it fires.
 */
using Zalbezo.Common.ViewModels.Base;
using Nordenix.Suite.WPF.Controllers;
using Prism.Mvvm;
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace Nordenix.Suite.WPF.ViewModels
{
    public class SplashVideoViewModel : BindableBase
    {
        public event Action RequestClose;

        public RelayCommand<Window> CloseWindowCommand { get; }
        public string VideoPath { get; }

        public SplashVideoViewModel()
        {
            CloseWindowCommand = new RelayCommand<Window>(_closeWindowCommandHandler);
            VideoPath = _getRandomSplashVideoPath();
            // The check is deferred because the constructor runs before any listener can attach to
            // RequestClose; invoking it immediately would reach no one.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (string.IsNullOrEmpty(VideoPath))
                    RequestClose?.Invoke();
            }, DispatcherPriority.ApplicationIdle);
            RaisePropertyChanged(nameof(VideoPath));
        }

        private void _closeWindowCommandHandler(Window window)
        {
            window?.Close();
        }

        /// <summary>
        /// Returns an empty string when the folder is missing or holds no .mp4 files.
        /// </summary>
        private string _getRandomSplashVideoPath()
        {
            string folder = Path.Combine(SuiteAppResourcesController.SplashScreenFolder);

            if (!Directory.Exists(folder))
                return string.Empty;

            string[] files = Directory.GetFiles(folder, "*.mp4");
            if (files.Length == 0)
                return string.Empty;

            // Next(n) returns a value from 0 to n-1, so three files give an index of 0, 1 or 2.
            int idx = new Random().Next(files.Length);
            return files[idx];
        }
    }
}
