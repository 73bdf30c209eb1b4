/*
 * Starts the desktop application: Velopack first processes install, update and uninstall hooks,
 * then a marker file decides whether the user agreement dialog must be shown. Only after the
 * agreement is accepted, now or on an earlier run, is the WPF App created and run. Declining ends
 * Main without starting the App. Any exception thrown along this path ends in a message box
 * showing the exception text.
 */
using Nordenix.Suite.WPF.Helpers;
using Nordenix.Suite.WPF.Views;
using Prism.Mvvm;
using System;
using System.IO;
using Nordenix.Common.Scenarios.Controllers;
using Velopack;
using Velopack.Locators;

namespace Nordenix.Suite.WPF
{
    public class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                var velopackApp = VelopackApp.Build();

                // On uninstall, the shared common folder is deleted recursively unless the test
                // channel is active. Any error from the delete is swallowed, so the uninstall
                // carries on.
                velopackApp.OnBeforeUninstallFastCallback(v =>
                {
                    if (ApplicationHelper.IsTestChannel())
                        return;
                    try { Directory.Delete(CommonAppResourcesController.CommonFolder, true); }
                    catch (Exception) { }
                });
                // Run is called before any window is created, because Velopack may handle an
                // install or update hook here and exit the process.
                velopackApp.Run();

                //check if agreement accepted
                string accepted = ApplicationHelper.GetEulaAcceptancePath();
                // Only the file's existence is checked; the UTC timestamp written into it is never
                // read back here.
                if (!File.Exists(accepted))
                {
                    var win = new UserAgreementWindow();
                    bool accept = win.ShowDialog() == true;

                    // ShowDialog returns a nullable bool, so both false and null count as
                    // declining.
                    if (!accept)
                        return;

                    // The directory is created first because WriteAllText does not create missing
                    // folders.
                    Directory.CreateDirectory(Path.GetDirectoryName(accepted));  
                    File.WriteAllText(accepted, DateTime.UtcNow.ToString("O"));
                }

                //showing the agreement window is mostly a remedy that WPF sometimes doesn't know which is
                //the first window, and this way we can guarantee which is the first
                App app = new App();
                app.InitializeComponent();
                app.Run();
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show("Unhandled exception: " + e.ToString());
            }
        }
    }
}
