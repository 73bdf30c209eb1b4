using Nordenix.Common.Scenarios.Interfaces;

namespace MelroTor.Persistence.Interfaces
{
    /// <summary>
    /// Service for database initialization.
    /// </summary>
    public interface IDatabaseInitializer
    {
        /// <summary>
        /// Any failure is reported to the user rather than thrown.
        /// </summary>
        Task EnsureDatabaseCreated(string databaseFilePath);
    }
}
