/*
 * Code-behind for the main WPF window; closing it ends the whole process with exit code zero.
 */
using System;
using System.Windows;

namespace SelbeLor.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Environment.Exit(0);
        }
    }
}
