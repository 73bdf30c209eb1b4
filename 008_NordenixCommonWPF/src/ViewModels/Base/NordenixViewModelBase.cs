/*
 * Base view model that resolves the event aggregator and message box service from the Prism
 * container and subscribes to the common and patient inter-component events on the UI thread. It
 * also starts a background worker that takes messages queued by AddMsg, in order, and passes each
 * to Consume on that worker thread, not on the UI thread. Dispose unsubscribes both events, then
 * completes and disposes the queue. The container must be ready before any subclass is
 * constructed.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Models.Events;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;

namespace Nordenix.Common.WPF.ViewModels.Base;

public abstract class NordenixViewModelBase : BindableBase, IDisposable
{
    protected readonly IEventAggregator EventAggregator;
    protected readonly IMessageBoxService MessageBoxService;
    protected NordenixViewModelBase()
    {
        EventAggregator = ContainerLocator.Current.Resolve<IEventAggregator>();
        MessageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>();
        EventAggregator.GetEvent<CommonInterComponentEvent>()
            .Subscribe(CommonInterComponentEventSubscription, ThreadOption.UIThread);
       
        EventAggregator.GetEvent<PatientInterComponentEvent>()
            .Subscribe(PatientInterComponentEventSubscription, ThreadOption.UIThread);

        // The queue must exist before the worker starts, because the worker reads it at once.
        _cq = new();
        // The worker blocks its thread-pool thread for the view model's lifetime, waiting for
        // messages.
        Task.Factory.StartNew(new Action(() =>
            {
                try
                {
                    // This will block until an item is added.
                    // This enumerable will finish when CompleteAdding is called and the queue is empty
                    foreach (var m in _cq.GetConsumingEnumerable())
                    {
                        Consume(m);
                    }
                }
                catch (ObjectDisposedException)
                {
                    /* ignore */
                }
            }))
            .ContinueWith(
                async c => 
                { 
                    // Any other exception from Consume ends the loop and faults the task; the
                    // continuation logs it, and later messages are not consumed.
                    if (c.Exception != null)
                    {
                        await NordenixLogHelper.LogForDiagnosticsAsync(c.Exception, "VM concurrent queue.");
                    }
                });
    }

    /// <summary>
    /// What each Code means is decided by the subclass's Consume override.
    /// </summary>
    protected class ViewModelMessage
    {
        public int Code { get; set; }
        public object Data { get; set; }
    }

    /// <summary>
    /// Returns immediately after queuing; once Dispose has run, adding throws because the queue is
    /// completed and disposed.
    /// </summary>
    protected void AddMsg(int code, object data = null)
    {
        _cq.Add(new ViewModelMessage
        {
            Code = code,
            Data = data,
        });
    }

    protected virtual void Consume(ViewModelMessage msg)
    {
    }

    readonly BlockingCollection<ViewModelMessage> _cq;
    
    /// <summary>
    /// Add here all Common Events that could be invoked on current
    /// component's subscriptions.
    /// </summary>
    protected virtual void CommonInterComponentEventSubscription(CommonInterComponentEventArgs eventArgs)
    {
        OnCommonInterComponentEvent(eventArgs);
    }

    /// <summary>
    /// Handle here all Common Events for this component
    /// </summary>
    /// <param name="eventArgs"></param>
    protected virtual void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
    {
        // The base class reacts only to Dummy; other event types are ignored unless an override
        // handles them.
        switch (eventArgs.EventType)
        {
            case CommonInterComponentEventType.Dummy:
                MessageBoxService.ShowInformation("Handling dummy event");
                break;
        }
    }
    
    /// <summary>
    /// Add here all Patient Events that could be invoked on current
    /// component's subscriptions.
    /// </summary>
    protected virtual void PatientInterComponentEventSubscription(PatientInterComponentEventArgs eventArgs)
    {
        OnPatientInterComponentEvent(eventArgs);
    }

    /// <summary>
    /// Handle here all Patient Events for this component
    /// </summary>
    /// <param name="eventArgs"></param>
    protected virtual void OnPatientInterComponentEvent(PatientInterComponentEventArgs eventArgs)
    {
    }

    /// <summary>
    /// Loops until the file is no longer locked, returning true, or until the user picks "Cancel
    /// Report", returning false. Any other dialog result repeats the lock check.
    /// </summary>
    protected bool CheckFileInUseProcess(string reportFullPath)
    {
        bool locked = true;
        do
        {
            locked = FileSystemHelper.IsFileLocked(new FileInfo(reportFullPath));

            if (locked)
            {
                var res = MessageBoxService.ShowOkCancel(
                    $"I can not access the file {Path.GetFileName(reportFullPath)} because another process uses it. The file may still be open in the office application. Please close the open document and try again. ",
                    "Recording file in use.", CustomDialogIcons.Exclamation,
                    new[] { "Try Again", "Cancel Report" }, 500, 500);
                // Cancel is the second button, "Cancel Report"; "Try Again" goes round the loop for
                // another lock check.
                if (res == CustomDialogResults.Cancel)
                {
                    MessageBoxService.ShowInformation("Report Cancelled");
                    return false;
                }
            }

        } while (locked);

        return true;
    }
    
    public virtual void Dispose()
    {
        // Unsubscribing first stops further event callbacks before the queue is shut down.
        EventAggregator.GetEvent<CommonInterComponentEvent>()
            .Unsubscribe(CommonInterComponentEventSubscription);
        
        EventAggregator.GetEvent<PatientInterComponentEvent>()
            .Unsubscribe(PatientInterComponentEventSubscription);
        
        // CompleteAdding lets the consumer's enumeration end once the queue is empty.
        _cq.CompleteAdding();
        _cq.Dispose();
    }
}
