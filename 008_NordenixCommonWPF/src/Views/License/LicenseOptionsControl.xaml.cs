/*
 * Code-behind for a license options control whose only behavior is opening the hyperlinks in its
 * XAML outside the application.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;



namespace Nordenix.Common.WPF.Views.License
{
    /// <summary>
    /// Interaction logic for LicenseOptionsControl.xaml
    /// </summary>
    public partial class LicenseOptionsControl : UserControl
    {
        #region xaml events
        public LicenseOptionsControl()
        {
            InitializeComponent();
        }


        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the operating system choose the handler for the link's URI.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            // Marking the event handled stops the navigation request from routing further.
            e.Handled = true;
        }
        #endregion
    }
}
