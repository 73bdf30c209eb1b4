/*
 * Connects patient screens to the patient database service and to the open document's patient
 * information. Database calls go through an IPatientService and map entities to PatientDto and
 * back. All of them except the add path catch any exception, and most show it in an error box, so
 * callers get null or false instead of an exception. Document methods read or write
 * PatientInformation through the document service, with enums stored as text. Adding a patient
 * stores it, looks it up again to learn its Id, and creates a workspace folder for that Id.
 */
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.WPF.Mappings;
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.CoreUtils.NFFile;
using MelroTor.Data.Entities;
using MelroTor.Persistence.Interfaces;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Nordenix.Common.WPF.Models.ViewManagers
{
    public class BasePatientWindowViewManager : NFViewManagerBase
    {
        private readonly IPatientService _patientService;
        private readonly IMessageBoxService _messageBoxService;

        /// <summary>
        /// Both services come from Prism's global container rather than from viewServices, so they
        /// must be registered there before this runs.
        /// </summary>
        public BasePatientWindowViewManager(NFServices viewServices) : base(viewServices)
        {
            _messageBoxService = Prism.Ioc.ContainerLocator.Current.Resolve<IMessageBoxService>();
            _patientService = Prism.Ioc.ContainerLocator.Current.Resolve<IPatientService>();
        }

        #region Static-Methods
        /// <summary>
        /// Only the hour, minute and second components are formatted, two digits each, and
        /// fractions are dropped: 3725.9 seconds gives "01:02:05".
        /// </summary>
        public string SecondsToElapsedFormat(double second)
        {
            var timeSpan = TimeSpan.FromSeconds(second);

            return $"{timeSpan.Hours:D2}:{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}";
        }

        #endregion

        #region Public-Methods
        //=================== Database ===================

        public async Task<List<PatientDto>> GetPatients()
        {
            try
            {
                // On failure the error is shown and null is returned. Callers must therefore tell
                // null (failure) apart from an empty list (no patients).
                return new List<PatientDto>((await _patientService.GetAllAsync()).Select(x =>
                {
                    return x.MaptoDTO();
                }));
            }
            catch (Exception e)
            {
                _messageBoxService.ShowError(e.Message, "Database Access Error");
                return null;
            }
        }

        /// <summary>
        /// Uses the same mapping as GetPatients, but a failure yields null without showing a
        /// message.
        /// </summary>
        public async Task<List<PatientDto>> GetPatientsNoError()
        {
            try
            {
                return new List<PatientDto>((await _patientService.GetAllAsync()).Select(x =>
                {
                    return x.MaptoDTO();
                }));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task RemovePatient(PatientDto patient)
        {
            try
            {
                await _patientService.RemoveAsync(patient.MaptoPatient());
            }
            catch (Exception e)
            {
                _messageBoxService.ShowError(e.Message, "Database Access Error");
            }
        }

        public bool CheckPatient(PatientDto dto)
        {
            try
            {
                // An exception shows the error and reports false, which looks the same to callers
                // as "no such patient".
                return _patientService.Any(dto.MaptoPatient());
            }
            catch (Exception e)
            {
                _messageBoxService.ShowError(e.Message, "Database Access Error");

                return false;
            }
        }

        public async Task UpdatePatient(PatientDto selectedPatient)
        {
            try
            {
                await _patientService.UpdateAsync(selectedPatient.MaptoPatient());
            }
            catch (Exception e)
            {
                _messageBoxService.ShowError(e.Message, "Database Access Error");
            }
        }

        public PatientDto GetPatientInformationAsync(PatientDto current)
        {
            // Reads the patient from the current document, not the database. If the document holds
            // none, a placeholder is returned instead of null: "Unknown" texts, a fixed birth
            // date, Male, NotSelected and Id 0.
            var patientInformation = Services.DocumentService.GetPatientInformation();

            if (patientInformation != null)
            {
                return new PatientDto()
                {
                    BirthDate = patientInformation.DateOfBirth,
                    Ethnicity = patientInformation.Ethnicity,
                    FirstName = patientInformation.FirstName,
                    Gender = patientInformation.Gender.ToEnum<GenderType>(),
                    Handedness = patientInformation.Handedness.ToEnum<HandednessType>(),
                    LastName = patientInformation.LastName,
                    Id = patientInformation.PatientId,
                    TreatmentPlan = patientInformation.TreatmentPlan
                };
            }
            else
            {
                var Unknown = "Unknown";
                return new PatientDto()
                {
                    BirthDate = new DateTime(2000, 01, 01),
                    Ethnicity = Unknown,
                    FirstName = Unknown,
                    Gender = GenderType.Male,
                    Handedness = HandednessType.NotSelected,
                    LastName = Unknown,
                    Id = 0,
                    TreatmentPlan = Unknown
                };
            }
        }

        public void SetPatientInformationToDocument(PatientDto dto)
        {
            // A null DTO leaves the document unchanged. Enums are written as their names, such as
            // "NotSelected", which is the form GetPatientInformationAsync turns back with ToEnum.
            if (dto == null) return;

            var information = new PatientInformation
            {
                DateOfBirth = dto.BirthDate,
                Ethnicity = dto.Ethnicity,
                FirstName = dto.FirstName,
                Gender = dto.Gender.ToString(),
                Handedness = dto.Handedness.ToString(),
                LastName = dto.LastName,
                PatientId = dto.Id,
                TreatmentPlan = dto.TreatmentPlan
            };

            Services.DocumentService.SetPatientInformation(information);
        }

        public async Task<PatientDto> GetPatientFromDBAsync(string firstName, string lastName, DateTime dateOfBirth)
        {
            Patient patient = null;

            try
            {
                // Matches on exact first name, last name and birth date. A failed query shows an
                // error and falls through, so it also returns null.
                patient = await _patientService.GetAsync(x =>
                    x.FirstName == firstName &&
                    x.LastName == lastName &&
                    x.BirthDate == dateOfBirth);
            }
            catch (Exception e)
            {
                Services.MessageBoxService.ShowError(e.Message, "Database Access Error");
            }

            if (patient == null) return null;

            return patient.MaptoDTO();
        }

        public async Task<PatientDto> AddPatientAsync(PatientDto patientInformation)
        {
            // This method catches nothing, so a failure in AddAsync or Get reaches the caller and
            // no folder is created.
            var newPatient = patientInformation.MaptoPatient();

            await _patientService.AddAsync(newPatient);

            //Create Patient Folder
            var retrievedPatient = _patientService.Get(newPatient.FirstName, newPatient.LastName, newPatient.BirthDate);
            // The patient is re-read by name and birth date to get its stored Id, and the folder
            // is made only if that lookup finds it.
            if (retrievedPatient != null)
            {
                _createPatientFolder(retrievedPatient.Id);
            }

            return newPatient.MaptoDTO();
        }

        private void _createPatientFolder(int patientId)
        {
            // The Id is padded to five digits and put into the configured pattern. For example, Id
            // 42 becomes "00042", and with a pattern of PID{0}Data the folder is
            // WorkspacePath\PID00042Data. An existing folder is left as it is.
            var patientIdAsString = $"{patientId:d5}";
            var patientDataFolderName = string.Format(Services.SettingsService.PatientFolderName, patientIdAsString);
            var patientDataFolder = Services.SettingsService.WorkspacePath + "\\" + patientDataFolderName;
            if (!Directory.Exists(patientDataFolder))
            {
                Directory.CreateDirectory(patientDataFolder);
            }
        }

        public async Task<PatientDto> AddPatientAndLinkToDocumentAsync(PatientDto patientInformation)
        {
            // If adding throws, the document is not updated.
            var addedPatientInformation = await AddPatientAsync(patientInformation);

            SetPatientInformationToDocument(addedPatientInformation);

            return addedPatientInformation;
        }
        #endregion
    }
}
