using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.Scenarios.Helpers;
using MelroTor.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace MelroTor.Persistence.Initializers
{
    /// <summary>
    /// Initializer class to handle the initialization of the database during application startup.
    /// Implements IDatabaseInitializer interface.
    /// </summary>
    public class DatabaseInitializer : IDatabaseInitializer
    {
        private readonly IMessageBoxService _messageBoxService;
        private readonly MelroTorDBContext _context;

        /// <summary>
        /// Constructor for DatabaseInitializer.
        /// </summary>
        /// <param name="context">Database context</param>
        /// <param name="messageBoxService">Message box service</param>
        public DatabaseInitializer(MelroTorDBContext context, IMessageBoxService messageBoxService)
        {
            _context = context;
            _messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Ensures that the database folder exists, applies migrations and sets the patient id sequence.
        /// </summary>
        /// <param name="databaseFilePath">Path to the database file</param>
        public async Task EnsureDatabaseCreated(string databaseFilePath)
        {
            // The path is treated as a folder; only the directory is created here, and the
            // database file itself is created by the migration.
            if (!Directory.Exists(databaseFilePath))
            {
                try
                {
                    Directory.CreateDirectory(databaseFilePath);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    await NordenixLogHelper.LogForDiagnosticsAsync(e, "Error occurred during database access. User informed.");

                    // Most probably file is already locked by some other process or not accessible.
                    _messageBoxService.ShowError("Error occurred during database access. The database location: " + databaseFilePath + "is not accessible and also, I could not create a new folder there. Please make sure that the database path is accessible:\n" + e.Message, "Database Access Error");

                    // Migrations are skipped when the folder cannot be made, because the database
                    // file could not be placed there.
                    return;
                }

                // Reaching this point means the folder was missing, so a previously used database
                // may not be at this location.
                _messageBoxService.ShowWarning("New patient database created at:\n" + databaseFilePath + "\nIf this is your first time running Nordenix Suite, you can ignore this message. If you already had a database, there was no database at the specified location and I created a new one.\nIf you think that this is an error, Open NF EEG, go to Home->Database and check database path. ");
            }

            // Apply pending migrations
            try
            {
                // Creates the file and tables if missing and brings an existing schema up to the
                // latest migration.
                await _context.Database.MigrateAsync();
            }
            catch (Exception et)
            {
                _messageBoxService.ShowError($"Database Migrate Failed. Reason: {et.Message}\n. Make sure that the database file is on an accessible path.", "Database Error");
                // The sequence update is skipped, because the Patients table may not exist.
                return;
            }

            // Set highest historical patient id to 1000
            try
            {
                // Runs on every start and sets seq to 1000, so the next patient gets Id 1001 or
                // higher. This only has an effect once the Patients row exists in SQLITE_SEQUENCE.
                await _context.Database.ExecuteSqlRawAsync("UPDATE SQLITE_SEQUENCE SET seq = 1000 WHERE name = 'Patients'");
            }
            catch (Exception ex)
            {
                // A failure here is only logged, and startup continues.
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Sequence set to 1000 failed.", false);
            }
        }
    }
}
