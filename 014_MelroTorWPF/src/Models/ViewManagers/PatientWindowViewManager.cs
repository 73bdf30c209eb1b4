/*
 * Backs the patient window with patient create, read, update and delete operations against the
 * database service, a listing of a patient's recording files from the workspace, and a way to
 * stamp patient details into a recording file. Most database calls are wrapped so that a failure
 * shows an error box and the method returns null, false or nothing instead of throwing.
 * GetPatientsNoError returns null silently, and UpdateRecordingPatientInformation has no handling
 * at all. Each patient has a workspace folder named by formatting PatientFolderName with the
 * zero-padded five-digit id, which AddPatient creates after insert and GetPatientRecordingFiles
 * creates when it is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.CoreUtils.NFFile;
using Nordenix.CoreUtils.NFFile.Models;
using MelroTor.Data.Entities;
using MelroTor.WPF.Mappings;
using MelroTor.WPF.Models.Dtos.Patients;

namespace MelroTor.WPF.Models.ViewManagers
{
    public class PatientWindowViewManager : NFViewManagerBase
    {
        /// <summary>
        /// Fixed to false in the constructor, since this manager is not tied to a live recording.
        /// </summary>
        public override bool? isLiveManager { get; }

        public PatientWindowViewManager(NFServices services) : base(services)
        {
            isLiveManager = false;
        }

        /// <summary>
        /// Loads the patient by blocking on Result, reads the file, replaces its summary patient
        /// block with values mapped from the database record, and writes the file back to the same
        /// path. Exceptions from the lookup, the reader or the save propagate to the caller. The
        /// returned status is a freshly constructed default object.
        /// </summary>
        public NFXDocumentSaveStatus UpdateRecordingPatientInformation(string filePath, int patientId)
        {

            var repository = Services.PatientService;
            var patient = repository.GetAsync(x => x.Id == patientId).Result;
            var reader =
                new Nordenix.CoreUtils.NFFile.NordenixDocumentReader(null,
                    null);
            var nfxDocument = reader.CreateFromFilePath(filePath);
            var dto = patient.MaptoDTO();
            nfxDocument.DocumentSummary.PatientInfo = new PatientInformation()
            {
                Ethnicity = dto.Ethnicity,
                Gender = dto.Gender.ToString(),
                Handedness = dto.Handedness.ToString(),
                FirstName = dto.FirstName,
                LastName = dto.LastName,
                PatientId = dto.Id,
                DateOfBirth = Convert.ToDateTime(dto.BirthDate),
            };
            NordenixDocumentReader.SaveBinary(nfxDocument, filePath);

            return new NFXDocumentSaveStatus();
        }


        /// <summary>
        /// Runs the same query and mapping as GetPatients, but any exception yields null and no
        /// message box is shown.
        /// </summary>
        public async Task<List<PatientDto>> GetPatientsNoError()
        {
            try
            {
                var patients = await Services.PatientService.GetAllAsync(null);

                return new List<PatientDto>(patients.Select(x => x.MaptoDTO()));
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns one RecordingDto for each .nfx, .nfe or .nfb file found anywhere under the
        /// patient's folder and flags files whose embedded patient info differs from the database
        /// record. A missing folder is created and an empty list is returned. A database failure
        /// shows an error and also returns the empty list. For example, id 42 becomes "00042",
        /// which is formatted into PatientFolderName and appended to WorkspacePath after a
        /// backslash.
        /// </summary>
        public List<RecordingDto> GetPatientRecordingFiles(int patientId)
        {
            var allRecordings = new List<RecordingDto>();
            var patientPath = $"{patientId:d5}";
            var nameFormat = string.Format(Services.SettingsService.PatientFolderName, patientPath);
            var path = Services.SettingsService.WorkspacePath + "\\" + nameFormat;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            else
            {
                // EndsWith here is case-sensitive, so a file with an upper-case extension such as
                // .NFX is not listed. The query is deferred and runs only when the foreach starts.
                var nFiles = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories).Where(s => s.EndsWith(".nfx") || s.EndsWith(".nfe") || s.EndsWith(".nfb"));

                MelroTor.Data.Entities.Patient patient;
                try
                {
                    // Loaded once before the loop, and every file is compared against this single
                    // record.
                    patient = Services.PatientService.GetAsync(x => x.Id == patientId).Result;

                }
                catch (Exception e)
                {
                    Services.MessageBoxService.ShowError(e.Message, "Database Access Error");

                    return allRecordings;
                }



                foreach (string file in nFiles)
                {
                    // Any failure while reading or comparing one file adds an invalid entry
                    // carrying the exception message and moves on, so one bad file does not stop
                    // the listing.
                    try
                    {
                        var reader = new  NordenixDocumentReader(null,
                            null);


                        var nfxDocument = reader.CreateFromFilePath(file);

                        var tooltip = string.Empty;
                        var differenceFields = new List<string>();

                        // A missing summary or missing patient block falls to the else branch and
                        // is reported as a mismatch with no field list.
                        var pinfo = nfxDocument.DocumentSummary?.PatientInfo;

                        bool isNotMatch;

                        if (pinfo != null)
                        {
                            // Each field is checked separately and the names of differing fields
                            // are collected for the tooltip. String Equals is exact, so any case
                            // or whitespace difference counts. A null string field read from the
                            // file throws here and lands in the catch below.
                            if (pinfo.PatientId != patient.Id)
                            {
                                differenceFields.Add("Patient Id");
                            }

                            if (!pinfo.FirstName.Equals(patient.FirstName))
                            {
                                differenceFields.Add("First Name");
                            }

                            if (!pinfo.LastName.Equals(patient.LastName))
                            {
                                differenceFields.Add("Last Name");
                            }

                            if (!pinfo.Gender.Equals(patient.Gender.ToString()))
                            {
                                differenceFields.Add("Gender");
                            }

                            if (!pinfo.DateOfBirth.Equals(patient.BirthDate))
                            {
                                differenceFields.Add("Date Of Birth");
                            }

                            if (!pinfo.Ethnicity.Equals(patient.Ethnicity))
                            {
                                differenceFields.Add("Ethnicity");
                            }

                            if (!pinfo.Handedness.Equals(patient.Handedness.ToString()))
                            {
                                differenceFields.Add("Handedness");
                            }

                            isNotMatch = differenceFields.Any();

                            if (isNotMatch)
                            {
                                // For example, if only first name and gender differ, the tooltip
                                // reads "The patient information(First Name,Gender) in the file
                                // and the selected patient information do not match."
                                tooltip =
                                    $"The patient information({string.Join(",", differenceFields)}) in the file and the selected patient information do not match.";
                            }
                        }
                        else
                        {
                            tooltip = "The patient information in the file and the selected patient information do not match.";
                            isNotMatch = true;
                        }

                        // Date falls back to the current time when the file has no recording time.
                        // FileName is the path relative to the patient folder, so a file in a
                        // subfolder keeps that subfolder prefix.
                        allRecordings.Add(new RecordingDto
                        {
                            Description = nfxDocument.DocumentSummary?.RecordingInfo?.Comments,
                            IsNotMatchDBInformation = isNotMatch,
                            Tooltip = tooltip,
                            FilePath = file,
                            Length = SecondsToElapsedFormat(nfxDocument.RecordingData.MetaData.TotalTimeLength),
                            Date = (nfxDocument.DocumentSummary?.RecordingInfo?.RecordingTime != null)
                                ? nfxDocument.DocumentSummary.RecordingInfo.RecordingTime
                                : DateTime.Now,
                            FileName = file.Replace(path + "\\", "")
                        });

                    }
                    catch (Exception e)
                    {
                        // Unreadable files are marked with IsValid false rather than as
                        // mismatches. Their Date is the default DateTime and their length is
                        // empty.
                        allRecordings.Add(new RecordingDto
                        {
                            Description = string.Empty,
                            IsNotMatchDBInformation = false,
                            IsValid = false,
                            Tooltip = "Error message: "+e.Message,
                            FilePath = file,
                            Length = string.Empty,
                            Date = new DateTime(),
                            FileName = file.Replace(path + "\\", "")
                        });

                        System.Console.WriteLine(e.Message);
                    }
                }
            }
            return allRecordings;
        }

        /// <summary>
        /// Builds hh:mm:ss from the TimeSpan components. Whole days are dropped, so 90061 seconds
        /// (1 day, 1 h, 1 min, 1 s) gives "01:01:01", and fractions of a second are not shown.
        /// </summary>
        public string SecondsToElapsedFormat(double second)
        {
            var timespan = TimeSpan.FromSeconds(second);
            return string.Format("{0:D2}:{1:D2}:{2:D2}", timespan.Hours, timespan.Minutes, timespan.Seconds);
        }

        public async Task<List<PatientDto>> GetPatients()
        {
            try
            {
                var patients = await Services.PatientService.GetAllAsync(null);

                return new List<PatientDto>(patients.Select(x => x.MaptoDTO()));
            }
            catch (Exception e)
            {
                Services.MessageBoxService.ShowError(e.Message, "Database Access Error");

                return null;
            }

        }

        /// <summary>
        /// Blocks with Wait until the removal finishes, and shows failures in an error box without
        /// rethrowing. The patient's workspace folder is left in place.
        /// </summary>
        public void RemovePatient(Nordenix.Common.WPF.Models.Dtos.Patients.PatientDto patient)
        {

            try
            {
                Services.PatientService.RemoveAsync(patient.MaptoPatient()).Wait();
            }
            catch (Exception e)
            {
                Services.MessageBoxService.ShowError(e.Message, "Database Access Error");
            }
        }

        /// <summary>
        /// Inserts the patient, then re-reads it by first name, last name and birth date, and the
        /// Id of the re-read record names the workspace folder. If that lookup returns null, no
        /// folder is created here, and GetPatientRecordingFiles creates it later when it is listed.
        /// </summary>
        internal void AddPatient(Nordenix.Common.WPF.Models.Dtos.Patients.PatientDto addingPatient)
        {
            MelroTor.Data.Entities.Patient patient;
            try
            {
                Services.PatientService.AddAsync(addingPatient.MaptoPatient()).Wait();

                patient = Services.PatientService.Get(addingPatient.FirstName, addingPatient.LastName, addingPatient.BirthDate);
            }
            catch (Exception e)
            {
                Services.MessageBoxService.ShowError(e.Message, "Database Access Error");

                return;
            }

            if (patient != null)
            {
                var patientFolderName = $"{patient.Id:d5}";
                var nameFormat = string.Format(Services.SettingsService.PatientFolderName, patientFolderName);
                var path = Services.SettingsService.WorkspacePath + "\\" + nameFormat;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

            }
        }

        /// <summary>
        /// Returns false both when no matching patient exists and when the query fails, showing an
        /// error in the failure case.
        /// </summary>
        internal bool CheckPatient(PatientDto dto)
        {
            try
            {
                return Services.PatientService.Any(dto.MaptoPatient());
            }
            catch (Exception e)
            {
                Services.MessageBoxService.ShowError(e.Message, "Database Access Error");

                return false;
            }
        }

        /// <summary>
        /// Failures are shown in an error box and not rethrown, so the returned task completes
        /// normally either way.
        /// </summary>
        internal async Task UpdatePatient(PatientDto selectedPatient)
        {
            try
            {
                await Services.PatientService.UpdateAsync(selectedPatient.MaptoPatient());
            }
            catch (Exception e)
            {
                Services.MessageBoxService.ShowError(e.Message, "Database Access Error");
            }

        }

    }
}
