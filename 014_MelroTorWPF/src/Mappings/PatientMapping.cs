/*
 * Converts patient data between the Patient database entity, the PatientDto used by the views and
 * ImportPatientDto by copying fields into a new object. Each method is an extension method on its
 * source type. The two entity mappings copy the same eight fields, Id included. Color is carried
 * only by the PatientDto-to-ImportPatientDto step.
 */
using Nordenix.Common.WPF.Models.Dtos.Patients;
using MelroTor.Data.Entities;

namespace MelroTor.WPF.Mappings
{
    public static class PatientMapping
    {
        /// <summary>
        /// Id is copied as is; AddPatientAsync resets it to 0 after calling this before saving a
        /// new row.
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
        /// Reverse of MaptoPatient. Color is never assigned here, so it keeps whatever PatientDto
        /// gives it on construction.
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
        /// This overload is picked by the receiver type, so MaptoDTO on a PatientDto lands here
        /// and, unlike the entity mapping, also copies Color.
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
