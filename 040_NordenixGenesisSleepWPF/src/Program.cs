/*
 * Entry point: runs Velopack's startup handling, then creates App, loads its XAML and runs it; any
 * exception escaping is shown in a message box.
 */
using System;
using System.Windows;

namespace Nordenix.GenesisSleep.WPF
{
    public class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                Velopack.VelopackApp.Build().OnFirstRun((v) => { }).Run();

                var app = new App();
                app.InitializeComponent();
                app.Run();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unhandled exception: " + ex.ToString());
            }
        }
    }
}
