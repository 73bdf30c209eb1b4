using Zalbezo.CoreUtils.Interfaces;
using MelroTor.Data.Entities;

namespace MelroTor.Persistence.Interfaces
{
    /// <summary>
    /// Service for managing patients. Extends IEntityRepository interface.
    /// </summary>
    public interface IPatientService : IEntityRepository<Patient>
    {
        /// <summary>
        /// Checks if the patient exists in the database.
        /// </summary>
        /// <param name="patient">Patient to be found.</param>
        bool Any(Patient patient);

        /// <summary>
        /// Gets the patient with the specified first name, last name, and birth date.
        /// </summary>
        /// <param name="firstName">First name of the patient.</param>
        /// <param name="lastName">Last name of the patient.</param>
        /// <param name="birthDate">Birth date of the patient.</param>
        Patient Get(string firstName, string lastName, DateTime birthDate);

        /// <summary>
        /// Gets the patient with the specified first name, last name, and birth date.
        /// </summary>
        /// <param name="id">Id of the patient.</param>
        /// <param name="firstName">First name of the patient.</param>
        /// <param name="lastName">Last name of the patient.</param>
        /// <param name="birthDate">Birth date of the patient.</param>
        Patient Get(int id, string firstName, string lastName, DateTime birthDate);
    }
}
