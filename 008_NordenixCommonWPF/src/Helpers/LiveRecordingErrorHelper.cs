/*
 * Decides how a live-recording exception reaches the user. Known special exceptions get their
 * prepared message; everything else is logged for diagnostics and, if ExceptionHelper allows,
 * shown in a generic error dialog. Dialogs are queued on the UI dispatcher without being awaited,
 * so the method can return before they appear.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.CoreUtils.ErrorHandling;

namespace Nordenix.Common.WPF.Helpers
{
    /// <summary>
    /// Turns an exception raised by a live recording into the right user message, and logs
    /// diagnostics for exceptions that are not a known special case.
    /// </summary>
    public static class LiveRecordingErrorHelper
    {
        public static async Task ReportAsync(Exception ex, IMessageBoxService messageBox)
        {
            var notification = SpecialExceptionUserNotifications.FindSpecialException(ex);
            // Special exceptions are not logged. The caption is matched exactly and
            // case-sensitively, so the offline-mode notice is added only for device connection
            // errors.
            if (notification != null)
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    messageBox.ShowError(notification.UserMsg, notification.Caption);

                    if (notification.Caption.Equals("Device Connection Error."))
                    {
                        messageBox.ShowInformation("I will transition to offline mode now. If you want, you can save the data recorded until now.", "You can save the data!");
                    }
                });

                return;
            }

            // Logging is awaited before any dialog is queued, and it happens even when the user is
            // then shown nothing.
            await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Live Recording Exception", false, null, true);

            if (!ExceptionHelper.ShowMessageToUser(ex))
            {
                return;
            }

            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // The formatted exception text follows the fixed explanatory preamble.
                var message = ExceptionHelper.FormatExceptionString(ex);
                message = "Realtime engine have experienced an error.\nI will try to send a diagnostic message to the development team so that they can have a look at it.\nI recommend you also to contact them and tell when and under which condition this error happened.\nBetter to take a screen shot now and throw at their face :-).\n------------------------------\n\n" + message;
                messageBox.ShowError(message, "Oops!!! Santa Barbara, we have a problem.");
            });
        }
    }
}
