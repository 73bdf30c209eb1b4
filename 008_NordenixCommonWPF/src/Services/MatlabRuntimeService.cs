/*
 * Starts the MATLAB runtime at most once and gives every caller the same task, so concurrent and
 * later calls share one outcome. The lock guards only the creation of that task. Failures are
 * cached as well, so calling again does not retry a failed start. State moves from Initializing to
 * Ready or Failed, and Library is set only on success.
 */
using System;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.Results;

namespace Nordenix.Common.WPF.Services;

public class MatlabRuntimeService : Nordenix.CoreUtils.DataProcessing.IMatlabRuntimeService
{
    private readonly object _syncRoot = new();
    private Task<Result>? _initializationTask;

    public Nordenix.CoreUtils.DataProcessing.MatlabRuntimeState State { get; private set; }
    public Nordenix.CoreUtils.DataProcessing.INordenixMatlabLib? Library { get; private set; }

    public Task<Result> EnsureInitializedAsync()
    {
        lock (_syncRoot)
        {
            _initializationTask ??= InitializeAsync();
            return _initializationTask;
        }
    }

    private async Task<Result> InitializeAsync()
    {
        State = Nordenix.CoreUtils.DataProcessing.MatlabRuntimeState.Initializing;

        try
        {
            Library = await NordeNix.Common.ML2Wrapper.NordenixMatlabService.GetLib().ConfigureAwait(false);
            State = Nordenix.CoreUtils.DataProcessing.MatlabRuntimeState.Ready;
            return new Result { IsSuccessful = true, Information = "MATLAB runtime ready." };
        }
        catch (InvalidProgramException exception)
        {
            // InvalidProgramException is reported as a missing runtime; any other exception keeps
            // its own message.
            return Fail("MATLAB runtime is not installed.", exception);
        }
        catch (Exception exception)
        {
            return Fail("The MATLAB runtime failed to start: " + exception.Message, exception);
        }
    }

    private Result Fail(string information, Exception exception)
    {
        State = Nordenix.CoreUtils.DataProcessing.MatlabRuntimeState.Failed;
        return new Result { IsSuccessful = false, Information = information, Exception = exception };
    }
}
