/*
 * Tracks which of three session buttons the user picked and highlights it: a click first turns
 * every button light gray, then turns the clicked one light green and stores the matching
 * SessionMode in SelectedSessionType. Picking the protocol designer also opens
 * ProtocolDesignerWindow as a modal dialog.
 */
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Feedback.Models.Enums;
using Nordenix.Feedback.Views;
using Prism.Ioc;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Nordenix.Feedback.Controls
{
    public partial class SessionSelectionControl : UserControl
    {
        /// <summary>
        /// Null until the first matching click; after that it holds the most recent choice, and
        /// nothing here clears it.
        /// </summary>
        public SessionMode? SelectedSessionType { get; private set; }
        private readonly IAppService _appService;

        public SessionSelectionControl(IAppService appService)
        {
            InitializeComponent();
            _appService = appService;
        }

        /// <summary>
        /// One handler serves all three buttons and tells them apart by reference equality on
        /// sender. A sender that matches none of them leaves every button gray and
        /// SelectedSessionType unchanged.
        /// </summary>
        private void SessionButton_Click(object sender, RoutedEventArgs e)
        {
            // Resetting first guarantees at most one button is green, whichever was clicked
            // before.
            ResetButtonStyles();

            if (sender == NewSessionButton)
            {
                NewSessionButton.Background = Brushes.LightGreen;
                SelectedSessionType = SessionMode.NewSession;
            }

            else if (sender == OpenSessionButton)
            {
                OpenSessionButton.Background = Brushes.LightGreen;
                SelectedSessionType = SessionMode.OpenSession;
            }

            else if (sender == LaunchProtocolDesignerButton)
            {
                LaunchProtocolDesignerButton.Background = Brushes.LightGreen;
                SelectedSessionType = SessionMode.ProtocolDesigner;
                // The highlight and SelectedSessionType are set before the dialog opens, so they
                // already reflect the choice while it is shown.
                _launchProtocolDesignerCommandHandler();

            }

        }

        private void _launchProtocolDesignerCommandHandler() {
            var designerWindow = new ProtocolDesignerWindow();
            // ShowDialog blocks until the designer window closes, so the click handler does not
            // return before then.
            designerWindow.ShowDialog();
        }

        private void ResetButtonStyles()
        {
            NewSessionButton.Background = Brushes.LightGray;
            OpenSessionButton.Background = Brushes.LightGray;
            LaunchProtocolDesignerButton.Background = Brushes.LightGray;
        }
    }
}
