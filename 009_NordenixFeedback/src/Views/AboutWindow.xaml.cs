/*
 * Code-behind of the About dialog: after the XAML loads, it fills in the product label, makes the
 * EEGLAB element visible and writes the entry assembly's version into the version text block.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Nordenix.Feedback.Views
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();

            net6Text.Text = "Nordenix Feedback Net8";
            containsEEGLAB.Visibility = Visibility.Visible;

            Assembly assembly = Assembly.GetEntryAssembly();
            var version = assembly.GetName().Version;
            this.version.Text = $"Version {version}";
        }
    }
}
