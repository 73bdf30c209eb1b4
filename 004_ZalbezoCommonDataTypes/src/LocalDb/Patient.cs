/*
 * Holds one patient's personal, evaluator and clinical-history details and their sessions, and
 * derives a display name, age, age group and an identifier hash from them. CalcAge, and through it
 * IsAdult, measure age at the evaluation date DOE, while CalcAgeGroup measures it at the present
 * moment. The identifier hash depends only on the full name and DOB.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.Common.DataTypes.LocalDb
{

    public class Patient
    {
        public int Id { get; set; }
        // Diagnosis
        public string Diagnosis;

        #region Patient related properties

        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public DateTime DOB { get; set; }
        public string Email1 { get; set; }
        public string Email2 { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }

        public GenderType Gender { get; set; }

        public HandednessType Handedness { get; set; }

        public double Weight { get; set; }

        public double Height { get; set; }
        #endregion

        #region Evaluator related properties
        public string Clinic { get; set; }
        public string LocationOfEvaluation { get; set; }
        public string Superviser { get; set; }
        public string Administrator { get; set; }
        #endregion

        #region Clinical history realted properties
        //Clinical history
        public string MedicalHistory { get; set; }
        public string Medications { get; set; }
        public string HeadInjuryHistory { get; set; }
        public string OtherHistory { get; set; }
        #endregion

        #region Diagnosis

        public PatientDiagnosis PatientDiagnosis { get; set; }
        #endregion

        public static string diagADD = "Attention deficit disorder";
        public static string diagADDHyper = "Attention deficit disorder with hyperactivity";
        public static string diagLearning = "Learning problem";
        public static string diagConcussion = "Concussion / brain injury";
        public static string diagDepression = "Depression";
        public static string diagAnxiety = "Anxiety";
        public static string diagPTSD = "Post traumatic stress disorder";
        public static string diagChronicPain = "Chronic pain condition";
        public static string diagAutism = "Autism";
        public static string diagSchizophrenia = "Schizophrenia";
        public static string diagDementia = "Dementia";
        public static string diagBipolar = "Bipolar";

        public List<Session> Sessions;

        /// <summary>
        /// Gives a new patient an empty session list and fixed defaults; DOE is left unset.
        /// </summary>
        public Patient()
        {
            Sessions = new List<Session>();
            DOB = new DateTime(2000, 1, 1);
            Handedness = HandednessType.Right;
            Gender = GenderType.Male;
        }



        #region New

        /// <summary>
        /// MiddleName is trimmed and followed by a space only when it is not blank, so a blank or
        /// null middle name yields "First Last" with a single space.
        /// </summary>
        public string FullName => FirstName + " " + MiddleName?.Trim() + (string.IsNullOrWhiteSpace(MiddleName) ? string.Empty : " ") + LastName;

        public DateTime DOE { get; set; }

        /// <summary>
        /// Age is measured at the date of evaluation (DOE), in whole calendar years. Only an age
        /// of 15 or more counts as adult.
        /// </summary>
        public bool IsAdult => CalcAge() > 14;

        public int CalcAge()
        {
            // Whole calendar years from birth to evaluation. An unset DOE makes the result
            // negative.
            var age = DOE.Year - DOB.Year;
            // Subtracts one when the birthday falls later in the year than the evaluation day:
            // someone born in June and evaluated in May fifteen calendar years later gets 14.
            return DOB > DOE.AddYears(-age) ? age - 1 : age;
        }

        public PatientAgeGroup CalcAgeGroup()
        {
            // Unlike CalcAge, this measures age at the current local time rather than at DOE, so
            // the group of a stored record can change over time.
            var ageinYears = DateTime.Now.Year - DOB.Year;
            if (DOB > DateTime.Now.AddYears(-ageinYears)) ageinYears--;
            if (ageinYears < 6)
                return PatientAgeGroup.Grade1;
            if (ageinYears > 14)
                return PatientAgeGroup.Adult_14_Plus;
            switch (ageinYears)
            {
                case 6: return PatientAgeGroup.Grade1;
                case 7: return PatientAgeGroup.Grade2;
                case 8: return PatientAgeGroup.Grade3;
                case 9: return PatientAgeGroup.Grade4;
                // Only ages 10 to 14 reach here; ages under 6 and age 6 both map to Grade1.
                default: return PatientAgeGroup.Adult_10_14;
            }
        }

        /// <summary>
        /// DOB uses the current culture's short date format, and the text ends with a newline.
        /// </summary>
        public string GetShortPatientInfo() => FullName + Environment.NewLine + "DOB: " + DOB.ToShortDateString() + Environment.NewLine;

        #endregion

        /// <summary>
        /// Parts are not zero-padded: month 3, day 7 gives "&lt;year&gt;-3-7".
        /// </summary>
        public string GetFormattedDOE() => string.Format("{0}-{1}-{2}", DOE.Year, DOE.Month, DOE.Day);

        public override string ToString()
        {
            return FullName;
        }


        public string GetIdentifierHash()
        {
            // The birth date enters as yyyyMMdd, so changing any name part or DOB changes the
            // hash.
            var fullData = FullName + " " + DOB.ToString("yyyyMMdd");
            using (var sha1 = new SHA1Managed())
            {
                // This is one implementation of the abstract class SHA1.
                var hash = BitConverter.ToString(sha1.ComputeHash(Encoding.Unicode.GetBytes(fullData))).Replace("-", string.Empty);
                // The result is SHA-1 over the UTF-16 bytes, as 40 uppercase hex characters once
                // the dashes are removed.
                return hash;
            }
        }
    }


}
