/*
 * Legacy subject record with a name, a birth date and free text, plus a mapper that turns it into
 * PatientInformation and fills gaps from the default patient info.
 */
using Zalbezo.CoreUtils.Helpers;
using Nordenix.CoreUtils.NFFile;
using System;


namespace Nordenix.CoreUtils.DataProcessing
{
    public class SubjectInfo 
    {
        public string FirstName { get; set; }
        public string MiddleName { get; set; }

        public string LastName { get; set; }
        public DateTime? DateOfBirth { get; set; }

        public string Information { get; set; }

        public SubjectInfo() { }

        public bool IsValid()
        {
            // Valid only with non-empty first and last names and a birth date. The middle name and
            // Information are optional.
            if(FirstName.IsNullOrEmpty() ||
                LastName.IsNullOrEmpty() ||
                DateOfBirth == null
                )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copy constructor that copies all five properties from subject.
        /// </summary>
        public SubjectInfo(SubjectInfo subject)
        {
            this.FirstName = subject.FirstName;
            this.LastName = subject.LastName;
            this.MiddleName = subject.MiddleName;
            this.DateOfBirth = subject.DateOfBirth;
            this.Information = subject.Information;
        }
    }

    internal static class SubjectInfoMapper
    {
        private static readonly DateTime FallbackDob = new DateTime(2000, 1, 1);

        /// <summary>
        /// A null source returns the default info. An empty name or a missing birth date takes the
        /// default's value, Information becomes TreatmentPlan, and the other fields are set to zero
        /// or empty strings.
        /// </summary>
        public static PatientInformation MapFromSubjectInfo(SubjectInfo source)
        {
            var defaultInfo = PatientInformation.GetDefaultPatientInfo();
            if (source == null)
            {
                return defaultInfo;
            }

            return new PatientInformation
            {
                FirstName = source.FirstName.IsNullOrEmpty() ? defaultInfo.FirstName : source.FirstName,
                LastName = source.LastName.IsNullOrEmpty() ? defaultInfo.LastName : source.LastName,
                DateOfBirth = source.DateOfBirth ?? defaultInfo.DateOfBirth,
                PatientId = 0,
                Gender = string.Empty,
                Handedness = string.Empty,
                Ethnicity = string.Empty,
                TreatmentPlan = source.Information ?? string.Empty
            };
        }
    }
}
