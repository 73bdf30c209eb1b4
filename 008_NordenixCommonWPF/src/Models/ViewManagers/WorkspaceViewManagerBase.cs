/*
 * Manages the workspace and its patient data. It switches the workspace folder and creates its
 * SQLite database when absent, and reads patient lists from either an Access file or a SQLite
 * database. It also adds or matches imported patients and copies a patient's recording files into
 * the current workspace. Read and import failures are shown through a message box service from the
 * Prism container instead of being thrown. MovePatientRecordings takes its destination from the
 * DTO's id, which ImportPatient fills in, so the import comes first.
 */
using Zalbezo.CoreUtils.Services.Interfaces;
using MelroTor.Persistence;
using System.IO;
using System.Linq;
using MelroTor.Data.Entities;
using Nordenix.Common.WPF.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;
using Nordenix.Common.WPF.Persistence;
using Nordenix.Common.WPF.Mappings;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.Common.WPF.Models.DocumentManagers;
using Prism.Ioc;
using Microsoft.EntityFrameworkCore;
using Exception = System.Exception;

namespace Nordenix.Common.WPF.Models.ViewManagers
{
    public class WorkspaceViewManagerBase : NFViewManagerBase
    {
        /// <summary>
        /// Resolved once in the constructor from the Prism container locator and used only to show
        /// database errors.
        /// </summary>
        private readonly IMessageBoxService _messageBoxService;

        public WorkspaceViewManagerBase(NFServices viewServices) : base(viewServices)
        {
            _messageBoxService = Prism.Ioc.ContainerLocator.Current.Resolve<IMessageBoxService>();
        }

        public string CurrentDatabaseDir => Services.SettingsService.SQLLiteFilePath;

        public string CurrentWorkspace()
        {
            return Services.SettingsService.WorkspacePath;
        }
        /// <summary>
        /// The workspace path is set first because the SQLite path is read from settings after the
        /// change; a missing database file is created by the migrations, so that the next start's
        /// migration finds them applied.
        /// </summary>
        public void ChangeWorkspace(string path)
        {
            Services.SettingsService.WorkspacePath = path;
            if (!File.Exists(Services.SettingsService.SQLLiteFilePath))
            {
                var db = Prism.Ioc.ContainerLocator.Current.Resolve<ContextFactory>()
                    .CreateApplicationDbContext(Services.SettingsService.SQLLiteFilePath);
                // Migrate creates the database file and applies all migrations to it.
                db.Database.Migrate();
            }
        }

        public async Task<List<PatientDto>> ReadPatientsFromDB(string databasePath = null)
        {
            // Null or empty falls back to the SQLite file held in settings.
            if (string.IsNullOrEmpty(databasePath))
                databasePath = Services.SettingsService.SQLLiteFilePath;
            // Any path containing the text accdb anywhere, matched case-sensitively, goes to the
            // Access reader; exceptions on that branch are not caught here.
            if (databasePath.Contains("accdb"))
            {
                // Try to read through the OLEDB interface
                var reader = new ACCDBReader(databasePath);
                var accdbPatients = (await reader.GetPatients()).ToList();
                return accdbPatients.Select(x => PatientMapping.MaptoDTO(x)).ToList();
            }
            var dbContext = Prism.Ioc.ContainerLocator.Current.Resolve<ContextFactory>()
                .CreateApplicationDbContext(databasePath);
            var patientService = new MelroTor.Persistence.Services.PatientService(dbContext);
            IEnumerable<Patient> patients = new List<Patient>();

            // On failure the error is shown and the empty initial list is returned, so callers get
            // an empty result rather than an exception.
            try
            {
                patients = await patientService.GetAllAsync();
            }
            catch (Exception e)
            {
                _messageBoxService.ShowError(e.Message, "Database Access Error");
            }

            return patients.Select(x => PatientMapping.MaptoDTO(x)).ToList();
        }

        public async Task ImportPatient(ImportPatientDto patientDto)
        {
            var patientService = Prism.Ioc.ContainerLocator.Current.Resolve<MelroTor.Persistence.Interfaces.IPatientService>();
            var patient = PatientMapping.MaptoPatient(patientDto);
            try
            {
                if(!patientDto.IsDuplicated)
                {
                    // Clearing the id lets the store assign a new key; after AddAsync the assigned
                    // id is copied back into the DTO.
                    patient.Id = 0;
                    await patientService.AddAsync(patient);
                    patientDto.Id = patient.Id;
                }
                else
                {
                    // Duplicates are matched by first name, last name and birth date only; the
                    // caller's row takes the looked-up patient's id.
                    var pat = await patientService.GetAsync(x => x.FirstName == patient.FirstName && x.LastName == patient.LastName && x.BirthDate == patient.BirthDate);
                    patientDto.Id = pat.Id;
                }
            }
            catch (Exception e)
            {
                _messageBoxService.ShowError(e.Message, "Database Access Error");
            }

        }



        /// <summary>
        /// Copies top-level files from the old patient folder, leaving the originals in place, and
        /// returns the number copied. Example: three old files, one already present at the
        /// destination, returns 2; a missing old folder returns 0 and creates nothing.
        /// </summary>
        public int MovePatientRecordings(string oldWorkspacePath, int oldPatientId, ImportPatientDto patientDto)
        {
            var importedPatient = PatientMapping.MaptoPatient(patientDto);
            int fileCount = 0;
            // The old folder is derived from the patient's id under the old workspace.
            var oldFolder = Services.SettingsService.PatientRecordingFolderFullName(oldPatientId, oldWorkspacePath);
            if (!Directory.Exists(oldFolder))
                return fileCount;
            // The destination uses the imported id and passes null instead of a workspace path.
            var newFolder = Services.SettingsService.PatientRecordingFolderFullName(importedPatient.Id, null);
            if (!Directory.Exists(newFolder))
                Directory.CreateDirectory(newFolder);
            foreach (var file in Directory.GetFiles(oldFolder))
            {
                var fileName = Path.GetFileName(file);
                var newFilePath = Path.Combine(newFolder, fileName);
                // Files already at the destination are left unchanged and not counted.
                if (File.Exists(newFilePath))
                    continue;
                File.Copy(file, newFilePath);
                fileCount++;

            }
            return fileCount;
        }
    }
}
