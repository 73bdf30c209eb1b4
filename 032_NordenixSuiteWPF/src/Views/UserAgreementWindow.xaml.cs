/*
 * Shows the bundled EULA HTML in a WebView2 browser. Accept or Decline sets DialogResult, which
 * Program reads from ShowDialog to decide whether the app starts.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;

namespace Nordenix.Suite.WPF.Views
{
    public partial class UserAgreementWindow : Window
    {
        public UserAgreementWindow()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Navigation waits until the WebView2 core has finished initializing.
            await Browser.EnsureCoreWebView2Async();

            // Load bundled EULA HTML file
            string htmlPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NFEULA.html");
            Browser.Source = new Uri(htmlPath);
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            // True is the only result Program treats as acceptance.
            DialogResult = true;
            Close();
        }

        private void Decline_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
