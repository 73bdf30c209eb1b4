/*
 * Supplies the commands of the top menu: opening the options dialog, closing the main window, and
 * opening release notes, help and the user manual. Those files are read from the
 * GenesisSleepHelpFiles folder in the program's base directory. A failure to open a file is shown
 * as an error dialog rather than thrown to the caller.
 */
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.GenesisSleep.WPF.Views;
using Prism.Commands;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace Nordenix.GenesisSleep.WPF.ViewModels
{
    public class TopMenuViewModel
    {
        private readonly IMessageBoxService _messageBoxService;

        public DelegateCommand OptionsCommand { get; }
        public DelegateCommand ExitCommand { get; }
        public DelegateCommand ReleaseNotesCommand { get; }
        public DelegateCommand HelpCommand { get; }
        public DelegateCommand UserManualCommand { get; }

        /// <summary>
        /// Constructor for this object
        /// </summary>
        public TopMenuViewModel(IMessageBoxService messageBoxService)
        {
            _messageBoxService = messageBoxService;

            OptionsCommand = new DelegateCommand(new Action(_optionsCommandHandler));
            ExitCommand = new DelegateCommand(new Action(_exitCommandHandler));
            HelpCommand = new DelegateCommand(new Action(_helpCommandHandler));
            UserManualCommand = new DelegateCommand(new Action(_userManualCommandHandler));
            ReleaseNotesCommand = new DelegateCommand(new Action(_releaseNotesCommandHandler));
        }

        private void _releaseNotesCommandHandler()
        {
            // HtmlHelper reports failure through its result, so IsSuccessful is checked and the
            // stored exception's message is shown.
            var result = HtmlHelper.OpenHtml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GenesisSleepHelpFiles", "ReleaseNotes.html"));
            if (result.IsSuccessful == false)
            {
                _messageBoxService.ShowError(result.Exception.Message, "Help Error");
            }
        }

        private void _optionsCommandHandler()
        { 
            var optionWindow = new Options();
            // Modal: the menu waits until the options window closes.
            optionWindow.ShowDialog();
        }

        private void _exitCommandHandler()
        {
            // MainWindow can be null, in which case nothing is closed.
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Close();
            }
        }

        private void _helpCommandHandler()
        {
            // Same pattern as the release notes: the result is checked and its exception message
            // is shown under the caption "Help Error".
            var result = HtmlHelper.OpenHtml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GenesisSleepHelpFiles", "GenesisSleepHelp.html"));
            if (result.IsSuccessful == false)
            { 
                _messageBoxService.ShowError(result.Exception.Message, "Help Error");
            }
        }

        private void _userManualCommandHandler()
        {
            try
            {
                var pdfPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GenesisSleepHelpFiles", "GenesisSleepUserManual.pdf");
                var psi = new ProcessStartInfo
                {
                    FileName = pdfPath,
                    UseShellExecute = true  // Ensures that the default PDF viewer is used
                };

                // Process.Start throws if the file is missing or no program can open it; the catch
                // turns that into an error dialog.
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                _messageBoxService.ShowError(ex.Message, "User Manual Error");
            }
        }
    }
}
