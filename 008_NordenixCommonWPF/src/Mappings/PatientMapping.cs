/*
 * Converts patient data between the UI-side PatientDto, the persisted Patient entity and the
 * ImportPatientDto through extension methods that copy fields one by one. Each call builds a new
 * object and leaves its source unchanged.
 */
using Nordenix.Common.WPF.Models.Dtos.Patients;
using MelroTor.Data.Entities;

namespace Nordenix.Common.WPF.Mappings
{
    public static class PatientMapping
    {
        /// <summary>
        /// Copies the demographic fields, treatment plan and Id from the DTO into a new entity.
        /// Color is not carried over. A null dto throws a NullReferenceException on the first field
        /// read.
        /// </summary>
        public static Patient MaptoPatient(this PatientDto dto)
        {
            return new Patient()
            {
                BirthDate = dto.BirthDate,
                Ethnicity = dto.Ethnicity,
                FirstName = dto.FirstName,
                Gender = dto.Gender,
                Handedness = dto.Handedness,
                LastName = dto.LastName,
                TreatmentPlan = dto.TreatmentPlan,
                Id = dto.Id
            };
        }

        /// <summary>
        /// Builds a PatientDto from the entity. Color is left unset because the entity side of this
        /// mapping has none.
        /// </summary>
        public static PatientDto MaptoDTO(this Patient x)
        {
            return new PatientDto()
            {
                BirthDate = x.BirthDate,
                Ethnicity = x.Ethnicity,
                FirstName = x.FirstName,
                LastName = x.LastName,
                Gender = x.Gender,
                Handedness = x.Handedness,
                TreatmentPlan = x.TreatmentPlan,
                Id = x.Id
            };
        }

        /// <summary>
        /// This overload shares the MaptoDTO name with the entity mapping. The compiler picks it
        /// when the receiver is a PatientDto. It is also the only mapping here that copies Color.
        /// </summary>
        public static ImportPatientDto MaptoDTO(this PatientDto x)
        {
            return new ImportPatientDto()
            {
                Color = x.Color,
                BirthDate = x.BirthDate,
                Ethnicity = x.Ethnicity,
                FirstName = x.FirstName,
                Gender = x.Gender,
                Handedness = x.Handedness,
                LastName = x.LastName,
                TreatmentPlan = x.TreatmentPlan,
                Id = x.Id
            };
        }
    }
}
