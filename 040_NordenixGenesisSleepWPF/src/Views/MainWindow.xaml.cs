using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.GenesisSleep.WPF.Interfaces;
using Nordenix.Common.WPF.Models;
using Nordenix.Common.WPF.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Nordenix.GenesisSleep.WPF.Services;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.GenesisSleep.WPF.ViewModels;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Syncfusion.SfSkinManager;

namespace Nordenix.GenesisSleep.WPF.Views
{
    public partial class MainWindow : Window
    {
        #region Windows 11 Chrome Colors

        // draws caption + borders in dark palette so the title bar matches the app content
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;
        // composites a backdrop behind the window (Mica / Acrylic). Caller supplies the value.
        private const int DWMWA_SYSTEMBACKDROP_TYPE = 38;
        // value for DWMSBT_MAINWINDOW = Mica
        private const int DWMSBT_MAINWINDOW = 2;

        /// <summary>
        /// Returns an HRESULT that is ignored; attributes the OS does not support simply have no
        /// effect.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int dwAttribute, ref int pvAttribute, int cbAttribute);

        #endregion

        public MainWindow()
        {
            // Set before InitializeComponent so the Syncfusion theme styles apply to the controls
            // this window creates.
            SfSkinManager.ApplyStylesOnApplication = true;
            InitializeComponent();
        }

        /// <summary>
        /// The HWND exists only from this point on, so DWM attributes cannot be set any earlier.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            ApplyDarkChrome();
        }

        // Windows 11 dark chrome: ImmersiveDarkMode redraws caption + borders in dark colors,
        // then the Mica backdrop type is requested.
        private void ApplyDarkChrome()
        {
            try
            {
                var hwnd = new WindowInteropHelper(this).Handle;

                int dark = 1;
                // Size argument is 4 bytes: one int written as a BOOL with value 1.
                DwmSetWindowAttribute(hwnd, DWMWA_USE_IMMERSIVE_DARK_MODE, ref dark, System.Runtime.InteropServices.Marshal.SizeOf<int>(dark));

                int mica = DWMSBT_MAINWINDOW;
                // Requests the Mica backdrop; older Windows builds do not recognise attribute 38.
                DwmSetWindowAttribute(hwnd, DWMWA_SYSTEMBACKDROP_TYPE, ref mica, System.Runtime.InteropServices.Marshal.SizeOf<int>(mica));
            }
            catch
            {
                // silently ignore because we may be running on a non-Windows 11 OS for some reason
            }
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
