/*
 * Runs an action on a WPF dispatcher thread. When the application dispatcher exists, the action is
 * marshalled there. Otherwise a temporary background STA thread with its own dispatcher runs the
 * action and then shuts down. RunAsync completes or faults through a TaskCompletionSource when the
 * action's task ends. Run blocks the caller on an event and then rethrows any captured exception.
 */
using System.Windows;
using System.Windows.Threading;

namespace Nordenix.Common.WPF.Helpers;

public static class WpfExecution
{
    public static async Task RunAsync(Func<Task> action)
    {
        if (Application.Current?.Dispatcher is not null)
        {
            // Wait until the dispatched action and all the async continuations inside it complete.
            await Application.Current.Dispatcher.InvokeAsync(action).Task.Unwrap();
            return;
        }

        // RunContinuationsAsynchronously keeps code awaiting tcs.Task from running inline on the
        // STA thread inside SetResult, before that dispatcher is shut down.
        var tcs = new TaskCompletionSource<object?>(TaskCreationOptions.RunContinuationsAsynchronously);

        var thread = new Thread(() =>
        {
            try
            {
                var dispatcher = Dispatcher.CurrentDispatcher;
                dispatcher.BeginInvoke(async () =>
                {
                    try
                    {
                        // ConfigureAwait(true) so the continuation resumes on this STA dispatcher
                        await action().ConfigureAwait(true);
                        tcs.SetResult(null);
                    }
                    catch (Exception ex)
                    {
                        tcs.SetException(ex);
                    }
                    finally
                    {
                        // Shutting down in finally lets Dispatcher.Run return, so the thread ends
                        // whether the action succeeded or threw.
                        dispatcher.InvokeShutdown();
                    }
                });

                // Dispatcher.Run pumps this thread's queue, running the action queued just above,
                // and blocks until InvokeShutdown.
                Dispatcher.Run();
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
        });

        // STA is required for WPF objects, and a background thread cannot keep the process alive
        // if the dispatcher never shuts down.
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();

        await tcs.Task;
    }

    public static void Run(Action action)
    {
        if (Application.Current?.Dispatcher is not null)
        {
            // Invoke blocks until the action finishes and lets its exception propagate to the
            // caller.
            Application.Current.Dispatcher.Invoke(action);
            return;
        }

        Exception? capturedException = null;

        // Signalled from the dispatched action's finally, or from the outer catch if creating or
        // running the dispatcher fails.
        using var done = new ManualResetEventSlim(false);

        var thread = new Thread(() =>
        {
            try
            {
                var dispatcher = Dispatcher.CurrentDispatcher;
                dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        capturedException = ex;
                    }
                    finally
                    {
                        dispatcher.InvokeShutdown();
                        done.Set();
                    }
                });

                Dispatcher.Run();
            }
            catch (Exception ex)
            {
                capturedException = ex;
                done.Set();
            }
        });

        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();

        // capturedException is written before done.Set, so it is visible here once Wait returns.
        done.Wait();

        if (capturedException is not null)
            throw capturedException;
    }
}
