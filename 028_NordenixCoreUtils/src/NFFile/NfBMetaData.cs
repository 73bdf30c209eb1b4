/*
 * Patient and recording details carried in the header of NfeOrNfbFile. Each string is written
 * after its label and read back as the text between the first and second tab of its line, so a
 * value holding a tab or line break does not come back intact. PatientId and DOB are parsed, and
 * RecordingDateTime keeps its default when the date and time lines do not parse.
 */
using System;

namespace Nordenix.CoreUtils.NFFile
{
    public class NfBMetaData
    {
        public string PatientName { get; set; }

        public int PatientId { get; set; }

        public string Sex { get; set; }

        public DateTime DOB { get; set; }

        public string Handedness { get; set; }

        public string Ethnicity { get; set; }

        public string Diagnosis { get; set; }

        public string RecordingType { get; set; }

        public string EyesOpenClosed { get; set; }

        public string Clinician { get; set; }

        public string Technician { get; set; }

        public string Comments { get; set; }

        public string VideoFilterOrder { get; set; }

        public string VideoFilterFL { get; set; }

        public string VideoFilterFH { get; set; }

        public string NotchFilterEnabled { get; set; }

        public string NotchFilterOrder { get; set; }

        public string NotchFilterFL { get; set; }

        public string NotchFilterFH { get; set; }

        public DateTime RecordingDateTime { get; set; }

        /// <summary>
        /// Returns filled-in sample values. DOB is parsed from text using the current culture, and
        /// RecordingDateTime is set to the current local time.
        /// </summary>
        public static NfBMetaData Default()
        {
            return new NfBMetaData()
            {
                PatientName = "David Copperfield",
                PatientId = 1,
                Sex = "Male",
                DOB = Convert.ToDateTime("1/12/2001"),
                Handedness = "Right",
                Ethnicity = "Caucasian",
                Diagnosis = "Depression",
                RecordingType = "Pre-Treatment",
                EyesOpenClosed = "Open",
                Clinician = "John Doe",
                Technician = "Jane Doe",
                Comments = "Eat Your Protein",
                VideoFilterOrder = "1",
                VideoFilterFL = "0.5",
                VideoFilterFH = "50",
                NotchFilterEnabled = "Yes",
                NotchFilterOrder = "1",
                NotchFilterFL = "0.5",
                NotchFilterFH = "50",
                RecordingDateTime = DateTime.Now
            };
        }
    }
}
