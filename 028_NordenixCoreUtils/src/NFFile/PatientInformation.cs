using Nordenix.CoreUtils.NFFile.Models;
using Newtonsoft.Json;
using Zalbezo.CoreUtils;
using Zalbezo.CoreUtils.Helpers;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Nordenix.CoreUtils.NFFile
{
    /// <summary>
    /// Patient details stored with a recording and serialized to XML.
    /// </summary>
    [Serializable]
    [XmlType("patient-info")]
    public class PatientInformation
    {
        /// <summary>
        /// first name
        /// </summary>
        [XmlElement("first-name")]
        public string FirstName { get; set; }

      

        /// <summary>
        /// last name
        /// </summary>
        [XmlElement("last-name")]
        public string LastName { get; set; }

        /// <summary>
        /// patient id
        /// </summary>
        [XmlElement("patient-id")]
        public int PatientId { get; set; }

        /// <summary>
        /// gender
        /// </summary>
        [XmlElement("gender")]
        public string Gender { get; set; }

        /// <summary>
        /// full name
        /// </summary>
        [XmlIgnore]
        public string FullName => FirstName + " " + LastName;

        public string GetEDFLocalPatientIdentificationString()
        {
            string ret;
            ret = "ID" + PatientId.ToString();
            // Any gender other than "Male" (case-insensitive) is written as "F". A null Gender
            // throws.
            string s = Gender.Equals("Male", StringComparison.InvariantCultureIgnoreCase) ? "M" : "F";
            ret += " " + s;
            // Example result: "ID0 M 01-Jan-2000 Unknown_Unknown". Spaces inside names are not
            // replaced here.
            ret += " " + DateOfBirth.ToString("dd-MMM-yyyy");
            ret += " " + FirstName + "_" + LastName;
            return ret;
        }

        /// <summary>
        /// data of birth
        /// </summary>
        [XmlElement("date-of-birth")]
        public DateTime DateOfBirth { get; set; }

        /// <summary>
        /// handedness
        /// </summary>
        [XmlElement("handedness")]
        public string Handedness { get; set; }

        /// <summary>
        /// ethnicity
        /// </summary>
        [XmlElement("ethnicity")]
        public string Ethnicity { get; set; }

        /// <summary>
        /// treatment plan
        /// </summary>
        [XmlElement("treatment-plan")]
        public string TreatmentPlan { get; set; } = string.Empty;

        #region public methods

        /// <summary>
        /// check if the object can be saved to document
        /// </summary>
        /// <returns></returns>
        public NFXDocumentSaveStatus CanSave()
        {
            var errorFields = new List<string>();
            // Only the names are required; the other fields may be empty.
            if (FirstName.IsNullOrEmpty())
                errorFields.Add("First Name");
            if (LastName.IsNullOrEmpty())
                errorFields.Add("Last Name");
            // date is a structure and cannot be null
            var a = DateOfBirth;
            if (errorFields.Count > 0)
                return
                    new NFXDocumentSaveStatus("Patient information has missing fields (" +
                        string.Join(", ", errorFields) + ") \n\n\n");
            return new NFXDocumentSaveStatus();
        }

        /// <summary>
        /// Every field is compared exactly, and the strings are case-sensitive.
        /// </summary>
        public bool IsSame(PatientInformation info)
        {
            if (info == null)
                return false;
            return info.Ethnicity == Ethnicity &&
                   info.Gender == Gender &&
                   info.Handedness == Handedness &&
                   info.FirstName == FirstName &&
                   info.LastName == LastName &&
                   info.PatientId == PatientId &&
                   info.TreatmentPlan == TreatmentPlan &&
                   info.DateOfBirth == DateOfBirth;
        }
        /// <summary>
        /// sets default values to missing fields
        /// </summary>
        public void SetMissingFields()
        {
            if (FirstName.IsNullOrEmpty())
                FirstName = "Unknown";
            if (LastName.IsNullOrEmpty())
                LastName = "Unknown";
            // date has to define because datetste is structre cannot be null
            var a = DateOfBirth;
        }

        #endregion

        #region static methods

        /// <summary>
        /// gets default patient information
        /// </summary>
        /// <returns></returns>
        public static PatientInformation GetDefaultPatientInfo()
        {
            return new PatientInformation
            {
                FirstName = "Unknown",
                LastName = "Unknown",
                PatientId = 0,
                Gender = "Male",
                DateOfBirth = Convert.ToDateTime("1/1/2000"),
                Handedness = "Right",
                Ethnicity = "Unknown",
                TreatmentPlan = "Unknown"
            };
        }

        /// <summary>
        /// gets the patient object from the given file (NFE OR NFB)
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static PatientInformation FromNfeOrNfbFile(NfeOrNfbFile file)
        {
            string first, last;
            // Splits the stored full name into first and last name. TreatmentPlan is not present
            // in the metadata and stays empty.
            first = Zalbezo.CoreUtils.Helpers.FormattingHelper.GetNameLastNameFromFullName(file.MetaData.PatientName, out last);
            var pi = new PatientInformation()
            {
                FirstName = first,
                LastName = last,
                PatientId = file.MetaData.PatientId,
                Gender = file.MetaData.Sex,
                DateOfBirth = Convert.ToDateTime(file.MetaData.DOB),
                Handedness = file.MetaData.Handedness,
                Ethnicity = file.MetaData.Ethnicity
            };
            return pi;
        }
        // Date dob is the structure and if we dont fill in it it is 01/01/0001 00:00:00
        public bool IsDOBValid()
        {
            var dob = new DateTime(1900, 1, 1);
            // The upper bound is exclusive here, unlike IsRecordingTimeValid, so a date of birth
            // equal to now fails.
            return DateOfBirth >= dob && DateOfBirth < DateTime.Now;
        }
        #endregion
    }
}
