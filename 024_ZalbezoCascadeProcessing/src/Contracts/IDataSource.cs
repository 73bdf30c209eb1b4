/*
 * Base contract for streaming sources: they can be disposed, paused and resumed, and they raise
 * events when the inlet resolves, when a message arrives and when an exception occurs.
 */
using System;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface IDataSource : IDisposable
    {
        event   EventHandler<InletResolvedEventArgs>    Resolved;
        event   EventHandler<MessageFromSourceEventArgs> MessageFromSource;
        event   EventHandler<TaskExceptionEventArgs>    ExceptionOccurred;

        void Pause();
        void Resume();
    }
}
