using Microsoft.EntityFrameworkCore;
using MelroTor.Data.Entities;
using MelroTor.Persistence.Interfaces;
using System.Linq.Expressions;
using Zalbezo.CoreUtils.Interfaces;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace MelroTor.Persistence.Services
{
    /// <summary>
    /// Service for managing patients. Implements IPatientService, IEntityRepository interface.
    /// </summary>
    public class PatientService : IPatientService
    {
        private readonly MelroTorDBContext _dbContext;

        /// <summary>
        /// Constructor for PatientService.
        /// </summary>
        /// <param name="context">Database context</param>
        public PatientService(MelroTorDBContext context)
        {
            _dbContext = context;
        }

        /// <summary>
        /// Adds a patient to the database.
        /// </summary>
        /// <param name="patient">Patient to be added.</param>
        public async Task AddAsync(Patient patient)
        {
            // SQLite assigns the Id on save; after startup numbering continues above 1000.
            _dbContext.Add(patient);
            await _dbContext.SaveChangesAsync();

            // Clear change tracker
            _dbContext.Entry(patient).State = EntityState.Detached;
        }

        /// <summary>
        /// Gets all patients from the database.
        /// </summary>
        /// <param name="exp">Optional parameter for filtering the data based on patient specified expression</param>
        /// <returns>List of patients</returns>
        public async Task<List<Patient>> GetAllAsync(Expression<Func<Patient, bool>> exp = null)
        {
            if (exp is null)
                return await _dbContext.Patients.ToListAsync();
            // Patients come back without their ReportData loaded.
            return await _dbContext.Patients.Where(exp).ToListAsync();
        }

        /// <summary>
        /// Gets the patient with the specified condition.
        /// </summary>
        /// <param name="exp">Expression used to find the patient</param>
        /// <returns>Patient found</returns>
        public async Task<Patient> GetAsync(Expression<Func<Patient, bool>> exp)
        {
            return await _dbContext.Patients.Where(exp).FirstOrDefaultAsync();

        }

        /// <summary>
        /// Removes a patient from the database.
        /// </summary>
        /// <param name="patient">Patient to be removed.</param>
        public async Task RemoveAsync(Patient patient)
        {
            // Same reason as in the report service: drop any tracked copy with this Id so Remove
            // can attach the given instance.
            var local = _dbContext
                        .Set<Patient>()
                        .Local
                        .FirstOrDefault(entry => entry.Id.Equals(patient.Id));

            if (local != null)
            {
                _dbContext.Entry(local).State = EntityState.Detached;
            }

            // Removing a patient also deletes that patient's assessment reports through the
            // cascade rule.
            _dbContext.Patients.Remove(patient);

            await _dbContext.SaveChangesAsync();
            _dbContext.Entry(patient).State = EntityState.Detached;
        }

        /// <summary>
        /// Updates the patient in the database.
        /// </summary>
        /// <param name="patient">Patient to be updated.</param>
        public async Task UpdateAsync(Patient patient)
        {
            // Returns without saving if no patient has this Id.
            var patientToUpdate = _dbContext.Set<Patient>().Find(patient.Id);
            if (patientToUpdate is null)
            {
                return;
            }

            // Id and ReportData are not copied; only these demographic and plan fields change.
            patientToUpdate.FirstName = patient.FirstName;
            patientToUpdate.LastName = patient.LastName;
            patientToUpdate.BirthDate = patient.BirthDate;
            patientToUpdate.Gender = patient.Gender;
            patientToUpdate.Handedness = patient.Handedness;
            patientToUpdate.Ethnicity = patient.Ethnicity;
            patientToUpdate.TreatmentPlan = patient.TreatmentPlan;

            await _dbContext.SaveChangesAsync();
            _dbContext.Entry(patientToUpdate).State = EntityState.Detached;
        }

        /// <summary>
        /// Checks if the patient exists in the database.
        /// </summary>
        /// <param name="patient">Patient to be found.</param>
        public bool Any(Patient patient)
        {
            // Names compare case-insensitively and birth dates compare exactly, so two people
            // named "Ann Lee" born on the same day count as one.
            return _dbContext.Patients.Any(x => x.FirstName.ToLower() == patient.FirstName.ToLower()
                                             && x.LastName.ToLower() == patient.LastName.ToLower()
                                             && x.BirthDate == patient.BirthDate);
        }

        /// <summary>
        /// Gets the patient with the specified first name, last name, and birth date.
        /// </summary>
        /// <param name="firstName"> First name of the patient.</param>
        /// <param name="lastName">Last name of the patient.</param>
        /// <param name="birthDate">Birth date of the patient.</param>
        public Patient Get(string firstName, string lastName, DateTime birthDate)
        {
            // Uses the same matching rule as Any; when several rows match, the first one found is
            // returned.
            return _dbContext.Patients.FirstOrDefault(x => x.FirstName.ToLower() == firstName.ToLower()
                                                        && x.LastName.ToLower() == lastName.ToLower()
                                                        && x.BirthDate == birthDate);
        }

        /// <summary>
        /// Gets the patient with the specified first name, last name, and birth date.
        /// </summary>
        /// <param name="id">Id of the patient.</param>
        /// <param name="firstName">First name of the patient.</param>
        /// <param name="lastName">Last name of the patient.</param>
        /// <param name="birthDate">Birth date of the patient.</param>
        public Patient Get(int id, string firstName, string lastName, DateTime birthDate)
        {
            // The Id must match together with name and birth date, so a correct Id with a changed
            // name returns null.
            return _dbContext.Patients.FirstOrDefault(x => x.Id == id
                                                        && x.FirstName.ToLower() == firstName.ToLower()
                                                        && x.LastName.ToLower() == lastName.ToLower()
                                                        && x.BirthDate == birthDate);
        }
    }
}
