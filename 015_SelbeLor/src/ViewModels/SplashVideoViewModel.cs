/*
 * Exposes the path of a video in a Media folder beside the executing assembly, plus a command that
 * closes whichever window is passed to it.
 */
using Zalbezo.Common.Windows;
using Zalbezo.Common.ViewModels.Base;
using Prism.Mvvm;
using System.Windows;
using System.IO;
using System.Reflection;
using Prism.Ioc;
using Prism.Regions;
using Zalbezo.CoreUtils.Services.Interfaces;
using SelbeLor.Interfaces;

namespace SelbeLor.ViewModels
{
    public class SplashVideoViewModel : BindableBase
    {
        #region Private
       
        /// <summary>
        /// Recomputed on every access from the running assembly's location, so it follows wherever
        /// the application is installed.
        /// </summary>
        private string _mediaFolder => Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Media");

        #endregion

        #region Commands

        public RelayCommand<Window> CloseWindowCommand { get; }

        #endregion

        #region Public

        public string VideoPath => Path.Combine(_mediaFolder, "DrLorlarenCommercial.mp4");

        #endregion

        #region Constructors

        public SplashVideoViewModel()
        {
            CloseWindowCommand = new RelayCommand<Window>(CloseWindow);
        }

        private static void CloseWindow(Window window)
        {
            // A null parameter does nothing instead of throwing.
            window?.Close();
        }        

        #endregion
    }
}
