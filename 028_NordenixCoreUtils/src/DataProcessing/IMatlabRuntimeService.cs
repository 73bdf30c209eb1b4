using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.Results;

namespace Nordenix.CoreUtils.DataProcessing
{
    /// <summary>
    /// Interface for managing the MATLAB Runtime library
    /// </summary>
    public interface IMatlabRuntimeService
    {
        /// <summary>
        /// Gets the current state of the MATLAB Runtime (Not Started, Initializing, Ready, Failed)
        /// </summary>
        MatlabRuntimeState State { get; }

        /// <summary>
        /// Gets the NordenixMatlabLib instance, or null if not ready
        /// </summary>
        INordenixMatlabLib Library { get; }

        /// <summary>
        /// Ensures the MATLAB Runtime is initialized. If already initialized, returns success.
        /// If initialization is in progress, waits for it to complete.
        /// </summary>
        /// <returns>Result indicating success or failure of initialization</returns>
        Task<Result> EnsureInitializedAsync();
    }
}
