/*
 * Reads and imports patients across workspaces. ReadPatientsFromDB loads patients from an Access
 * file or through a database context and maps them to DTOs. ImportPatient adds a patient to the
 * current store or resolves an existing one's Id into the DTO. MovePatientRecordings then copies
 * recordings from the old workspace folder into the folder for that Id, so it must run after
 * ImportPatient has set the Id.
 */
using System.IO;
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.Common.WPF.Mappings;
using MelroTor.Data.Entities;
using MelroTor.Persistence;
using Prism.Ioc;
using MelroTor.Persistence.Services;
using MelroTor.Persistence.Interfaces;
using Zalbezo.Common.DataTypes.Results;
using Nordenix.Common.WPF.Persistence;
using Nordenix.Common.WPF.Models.Dtos;


namespace Nordenix.Suite.WPF.Models.ViewManagers;

public class WorkspaceViewManager : NFViewManagerBase
{
    public override bool? isLiveManager => false;

    public WorkspaceViewManager(NFServices services) : base(services)
    {
    }

    public async Task<List<PatientDto>> ReadPatientsFromDB(string? databasePath = default)
    {
        // A null or empty path falls back to the configured workspace database.
        if (string.IsNullOrEmpty(databasePath))
            databasePath = Services.SettingsService.SQLLiteFilePath;

        // This is a case-sensitive substring test: any path containing "accdb" goes to the Access
        // reader, whose errors are not caught here.
        if (databasePath.Contains("accdb"))
        {
            var patients = await new ACCDBReader(databasePath).GetPatients();
            return patients.ToList().Select(x => PatientMapping.MaptoDTO(x)).ToList();
        }
        else
        {
            var dbContext = ContainerLocator.Current.Resolve<ContextFactory>().CreateApplicationDbContext(databasePath);
            var serviceObject = new PatientService(dbContext);
            IEnumerable<Patient> patients = new List<Patient>();
            // Read errors are shown to the user, and an empty list is returned instead of
            // throwing.
            try
            {
                patients = await serviceObject.GetAllAsync();
            }
            catch (Exception exc)
            {
                Services.MessageBoxService.ShowError(exc.Message, "Database Access Error");
            }
            return patients.Select(x => PatientMapping.MaptoDTO(x)).ToList();
        }
        
    }

    public async Task ImportPatient(ImportPatientDto patientDto)
    {
        var patientService = ContainerLocator.Current.Resolve<IPatientService>();
        var patient = PatientMapping.MaptoPatient(patientDto);
        try
        {
            if (!patientDto.IsDuplicated)
            {
                // Zeroing the Id lets the store assign a fresh key; the new Id is read back from
                // the entity after AddAsync.
                patient.Id = 0;
                await patientService.AddAsync(patient);
                patientDto.Id = patient.Id;
            } else
            {
                // Duplicates are matched on first name, last name and birth date only, and the DTO
                // takes the existing record's Id.
                var existingPatient = await patientService.GetAsync(x =>
                    x.FirstName == patient.FirstName && 
                    x.LastName == patient.LastName && 
                    x.BirthDate == patient.BirthDate);
                patientDto.Id = existingPatient.Id;

            }
        }
        catch (Exception exc)
        {
            // Errors are shown, not rethrown, so on failure the DTO keeps whatever Id it already
            // had.
            Services.MessageBoxService.ShowError(exc.Message, "Database Access Error");
        }
    }

    public int MovePatientRecordings(string oldWorkspacePath, int oldPatientId, ImportPatientDto patientDto)
    {
        var patient = PatientMapping.MaptoPatient(patientDto);
        int numberOfFilesMoved = 0;
        var oldPath = Services.SettingsService.PatientRecordingFolderFullName(oldPatientId, oldWorkspacePath);
        if (!Directory.Exists(oldPath))
        {
            return numberOfFilesMoved;
        }
        // The destination uses the current workspace, since no workspace path is passed.
        var path = Services.SettingsService.PatientRecordingFolderFullName(patient.Id);
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        // move files
        var files = Directory.GetFiles(oldPath);

        // Only top-level files are copied, and the sources stay in place. A file already present
        // at the destination is skipped and not counted.
        foreach (string sourcePath in files) { 
            string fileName = Path.GetFileName(sourcePath);
            var destPath = Path.Combine(path, fileName);
            if (!File.Exists(destPath))
            {
                File.Copy(sourcePath, destPath);
                numberOfFilesMoved++;
            }
        }
        return numberOfFilesMoved;

    }

}
