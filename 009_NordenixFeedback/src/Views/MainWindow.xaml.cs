using Nordenix.Common.License;
using Nordenix.Feedback.ViewModels;
using Prism.Ioc;
using Prism.Regions;
using Syncfusion.SfSkinManager;
using System;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.Windows.Tools.Controls;
namespace Nordenix.Feedback.Views
{
    /// <summary>
    /// MainWindow.xaml
    /// </summary>
    /// 
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            // Set before InitializeComponent so the Syncfusion theme applies to windows created
            // from here on.
            SfSkinManager.ApplyStylesOnApplication = true;
            InitializeComponent();

        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs once the window has closed, after the top menu's closing checks let it close.
            (DataContext as MainWindowViewModel)?.OnClosingCommand?.Execute();
            App.ApplicationCloses();
            // Force-ends the process, stopping any remaining windows or foreground threads.
            Environment.Exit(0);
        }
    }
}
