using MelroTor.WPF;
using Syncfusion.SfSkinManager;
using System;
using System.Windows;

namespace MelroTor.WPF.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            // Set before InitializeComponent so the Syncfusion skin applies to controls created
            // from the XAML.
            SfSkinManager.ApplyStylesOnApplication = true;
            InitializeComponent();
        }
        #endregion Constructor

        private void Window_Closed(object sender, EventArgs e)
        {
            App.ApplicationCloses();
            // Exit(0) ends the process even if other windows or foreground threads are still
            // running, after the app clears its resources.
            Environment.Exit(0);
        }
    }
}
