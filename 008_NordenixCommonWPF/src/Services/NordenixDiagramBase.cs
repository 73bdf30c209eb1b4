/*
 * Base for block diagrams that run through a ProcessingController, which a derived constructor
 * must assign before Start is called. Start subscribes a block-exception handler and then starts
 * the controller. The handler stops the controller, raises BlockExceptionEvent, and then either
 * shows a known user notification or logs the exception and may show a generic error. Dialogs are
 * posted to the WPF dispatcher instead of being shown from the handler's thread. The other methods
 * forward to the controller, addressing settings to blocks by Id and setting name.
 */
using System;
using System.Windows;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Nordenix.CoreUtils.CascadeProcessing;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.CoreUtils.ErrorHandling;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.Helpers;
using Prism.Ioc;

namespace Nordenix.Common.WPF.Services;

[Obsolete("Block diagram base. Use the live recording controllers in Nordenix.CoreUtils.LiveRecording.")]
public class NordenixDiagramBase : NFCascadeDiagramBase, INordenixDiagramBase
{
    public event EventHandler BlockExceptionEvent;

    protected ProcessingController Controller;
    protected readonly IIndicatorDataReceiver DataReceiver;

    protected NordenixDiagramBase(IIndicatorDataReceiver dataReceiver)
    {
        DataReceiver = dataReceiver;
    }

    public void Start()
    {
        // Each call to Start adds another handler, so on an instance started more than once, the
        // handler runs once for every earlier Start.
        Controller.BlockException += async (_, args) =>
        {
            Controller.Stop();
            BlockExceptionEvent?.Invoke(null, null);

            IMessageBoxService messageBox = ContainerLocator.Current.Resolve<IMessageBoxService>();
            // A recognised exception skips diagnostic logging; when its caption marks a device
            // connection error, a second message about saving the data recorded so far follows.
            SpecialUserNotificationInfo? notification = SpecialExceptionUserNotifications.FindSpecialException(args.Ex);
            if (notification != null)
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    messageBox.ShowError(notification.UserMsg, notification.Caption);
                    if (notification.Caption.Equals("Device Connection Error."))
                    {
                        messageBox.ShowInformation("I will transition to offline mode now. If you want, you can save the data recorded until now.",
                            "You can save the data!");
                    }
                });
                return;
            }

            // Unrecognised exceptions are logged first, and ExceptionHelper.ShowMessageToUser
            // decides whether the user sees them.
            await NordenixLogHelper.LogForDiagnosticsAsync(args.Ex, "Block Exception. Block ID:" + args.BlockTag, false);
            if (ExceptionHelper.ShowMessageToUser(args.Ex))
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    string message = ExceptionHelper.FormatExceptionString(args.Ex);
                    message = "Realtime engine have experienced an error.\nI will try to send a diagnostic message to the development team so that they can have a look at it.\nI recommend you also to contact them and tell when and under which condition this error happened.\nBetter to take a screen shot now and throw at their face :-).\n------------------------------\n\n" + message;
                    messageBox.ShowError(message, "Oops!!! Santa Barbara, we have a problem.");
                });
            }
        };

        Controller.Start();
    }
    public void Stop() => Controller.Stop();
    public void Resume() => Controller.Resume();
    public void Pause() => Controller.Pause();

    public void JumpToSpecificTimeInPlayback(int eegSourceBlockId, double value)
        => Controller.UpdateBlockSettings(eegSourceBlockId, "Jump", value);

    /// <summary>
    /// Unlike the playback jump, the marker target is the fixed block Id 25 instead of a parameter.
    /// </summary>
    public void SendPredefinedMarker(PredefinedMarkerRequest request)
        => Controller.UpdateBlockSettings(25, "SendPredefinedMarker", request);

    public void CancelLastPredefinedMarker()
        => Controller.UpdateBlockSettings(25, "CancelLastPredefinedMarker", null);

    /// <summary>
    /// Returns null unless a derived diagram overrides it.
    /// </summary>
    public virtual object PullDataFromDiagramControl(string key)
    {
        return null;
    }
}
