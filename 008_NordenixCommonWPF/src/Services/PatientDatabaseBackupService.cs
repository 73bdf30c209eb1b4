/*
 * Copies the SQLite patient database into a backup folder at most once per seven days, then keeps
 * only the eight newest backups. RunBackupIfDueAsync checks the enabled flag and the last backup
 * date in the settings service, then runs the copy on a worker thread. Failures are reported as a
 * warning dialog marshalled to the UI thread instead of propagating to the caller.
 */
using Nordenix.Common.WPF.Interfaces;
using Zalbezo.CoreUtils.Services.Interfaces;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Nordenix.Common.WPF.Services
{
    public class PatientDatabaseBackupService : IPatientDatabaseBackupService
    {
        private const int MaxBackups = 8;
        private static readonly TimeSpan BackupInterval = TimeSpan.FromDays(7);

        private readonly ICommonSettingsService _settingsService;
        private readonly IMessageBoxService _messageBoxService;

        public PatientDatabaseBackupService(
            ICommonSettingsService settingsService,
            IMessageBoxService messageBoxService)
        {
            _settingsService = settingsService;
            _messageBoxService = messageBoxService;
        }

        public async Task RunBackupIfDueAsync()
        {
            if (!_settingsService.BackupEnabled)
                return;

            // No recorded date means a backup is due. A backup taken six days ago is skipped, and
            // one taken seven or more days ago runs.
            if (_settingsService.LastBackupDate.HasValue &&
                DateTime.Now - _settingsService.LastBackupDate.Value < BackupInterval)
                return;

            await Task.Run(() => _performBackup());
        }

        private void _performBackup()
        {
            try
            {
                var sourceFile = _settingsService.SQLLiteFilePath;
                // A missing database returns without updating LastBackupDate, so the check repeats
                // on the next call.
                if (!File.Exists(sourceFile))
                    return;

                var backupFolder = _settingsService.BackupFolderPath;
                Directory.CreateDirectory(backupFolder);

                // The timestamp has one-second resolution. With overwrite false, a second backup
                // within the same second throws and ends up in the warning path.
                var timestamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
                var backupFileName = $"MelroTor_backup_{timestamp}.db";
                var destinationPath = Path.Combine(backupFolder, backupFileName);

                File.Copy(sourceFile, destinationPath, overwrite: false);

                _pruneOldBackups(backupFolder);

                // The date is stored only after the copy and prune succeed, so a failed backup is
                // retried on the next call.
                _settingsService.LastBackupDate = DateTime.Now;
            }
            catch (Exception ex)
            {
                // Must invoke on UI thread — we're inside Task.Run
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _messageBoxService.ShowWarning(
                        $"Automatic database backup failed: {ex.Message}\n\nYou can disable backups in Options > Database.",
                        "Backup Warning");
                });
            }
        }

        private static void _pruneOldBackups(string backupFolder)
        {
            var backups = Directory
                .GetFiles(backupFolder, "MelroTor_backup_*.db")
                .OrderByDescending(f => f) // lexicographic sort works for yyyy-MM-dd_HH-mm-ss format
                .ToList();

            // Keeps the newest eight names. With ten backups, the two oldest are deleted.
            foreach (var old in backups.Skip(MaxBackups))
            {
                try { File.Delete(old); }
                catch { /* Best-effort: don't fail the whole backup if a prune fails */ }
            }
        }
    }
}
