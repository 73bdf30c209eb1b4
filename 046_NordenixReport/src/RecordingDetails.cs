using System;
using System.Linq;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.Report
{
    /// <summary>
    /// Holds patient related information. It is used to show patient information
    /// in report as well as, in the case of Comparison report, the database operations.
    /// </summary>
    public class RecordingDetails
    {
        /// <summary>
        /// First name.
        /// </summary>
        public string PatientFirstName { get; set; }

        /// <summary>
        /// Last name.
        /// </summary>
        public string PatientLastName { get; set; }

        /// <summary>
        /// PatientID.
        /// </summary>
        public int PatientID { get; set; }

        /// <summary>
        /// Date of birth.
        /// </summary>
        public DateTime DOB { get; set; }

        /// <summary>
        /// Gender.
        /// </summary>
        public string Gender { get; set; }

        /// <summary>
        /// True if female.
        /// </summary>
        public bool IsFemale
        {
            // Gender must not be null here; FillGaps or GetADummyRecordingDetail ensure that. The
            // check uses the current culture.
            get { return Gender.ToLower().Contains("female"); }
        }

        /// <summary>
        /// Handedness
        /// </summary>
        public string Handedness { get; set; }

        /// <summary>
        /// Race
        /// </summary>
        public string Ethnicity { get; set; }

        /// <summary>
        /// Condition
        /// </summary>
        public string Condition { get; set; }

        /// <summary>
        /// Channel count
        /// </summary>
        public int ChannelCount { get; set; }

        /// <summary>
        /// Sampling rate
        /// </summary>
        public int SamplingRate { get; set; }

        /// <summary>
        /// The device type that created the recording.
        /// </summary>
        public string DeviceType { get; set; }

        /// <summary>
        /// Full name
        /// </summary>
        public string FullName
        {
            get
            {
                // A missing name part leaves a single space on that side, so call FillGaps first
                // to get "Unknown Unknown".
                return PatientFirstName + " " + PatientLastName;
            }
        }

        /// <summary>
        /// Age (at the time of report generation).
        /// </summary>
        public int AgeAtReportTime
        {
            get
            {
                // Uses the current local time, so the result changes between runs.
                return DateTime.Now.GetAge(DOB);
            }
        }

        /// <summary>
        /// Fills any gaps (e.g. null or empty fields) in the patient report model
        /// with default values.
        /// </summary>
        public void FillGaps()
        {
            // Fills only the null or empty text fields. DOB, PatientID, ChannelCount and
            // SamplingRate are left as they are.
            if (PatientFirstName.IsNullOrEmpty())
            {
                PatientFirstName = "Unknown";
            }
            if (PatientLastName.IsNullOrEmpty())
            {
                PatientLastName = "Unknown";
            }
            if (Gender.IsNullOrEmpty())
            {
                Gender = "Unknown";
            }
            if (Handedness.IsNullOrEmpty())
            {
                Handedness = "Unknown";
            }
            if (Ethnicity.IsNullOrEmpty())
            {
                Ethnicity = "Unknown";
            }
            if (Condition.IsNullOrEmpty())
            {
                Condition = "Unknown";
            }
        }

        /// <summary>
        /// Placeholder patient details. PatientID -1 marks a record that has no real patient.
        /// </summary>
        public static RecordingDetails GetADummyRecordingDetail()
        {
            return new RecordingDetails
            {
                Condition = "Unknown",
                DOB = DateTime.Parse("1/1/2000"),
                Ethnicity = "Unknown",
                Gender = "Unknown",
                Handedness = "Unknown",
                PatientFirstName = "Unknown",
                PatientID = -1,
                PatientLastName = "Unknown"
            };
        }
    }
}
