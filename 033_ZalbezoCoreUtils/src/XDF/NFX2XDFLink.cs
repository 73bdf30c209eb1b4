/*
 * Holds the patient and recording details of one recording and maps them onto three XDF metadata
 * objects: a subject, an experiment and the NFX-specific block. Each Get method builds a new
 * object from the current property values, so objects already returned do not follow later
 * property changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl.MetaData;

namespace Zalbezo.CoreUtils.XDF
{
    public class NFX2XDFLink
    {
        public int Id { get; set; }
        public string Handedness { get; set; }
        public string Gender { get; set; }
        public DateTime DOB { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Ethnicity { get; set; }
        public string TreatmentPlan { get; set; }
        public DateTime RecordingTime { get; set; }
        public string DeviceSerialNo { get; set; }
        public string RecordingType { get; set; }
        public string Diagnosis { get; set; }
        public List<string> DiagnosisList { get; set; }
        public string Comments { get; set; }
        public string TimeCroppingType { get; set; }

        public string Clinician { get; set; }
        public string Technician { get; set; }
        public string Condition { get; set; }
        public string DeviceType { get; set; }

        public XDFSubject GetXDFSubject()
        {
            // Age is computed by DateTimeHelper.GetAge from RecordingTime and DOB.
            return new XDFSubject
            {
                Age = DateTimeHelper.GetAge(RecordingTime, DOB),
                Gender = Gender,
                Handedness = Handedness,
                Id = Id
            };
        }

        public XDFExperiment GetXDFExperiment()
        {
            // Only Condition is carried over, as the task label.
            return new XDFExperiment
            {
                Task = new XDFTask
                {
                    Label = Condition,
                }
            };
        }

        public XDFNFXMetaData GetXdfnfxMetaData()
        {
            // DOB uses the en-US short date, month/day/year without leading zeros. RecordingTime
            // uses the invariant culture's short date, also month first but with two-digit month
            // and day. Both cultures are fixed, so the strings do not change with the machine's
            // locale.
            return new XDFNFXMetaData
            {
                DOB = DOB.ToString("d", CultureInfo.GetCultureInfo("en-US")), // so that NFRS grabs the DOB correctly
                FirstName = FirstName,
                LastName = LastName,
                RecordingType = RecordingType,
                DeviceSerialNo = DeviceSerialNo,
                Comments = Comments,
                Diagnosis = Diagnosis,
                DiagnosisList = DiagnosisList,
                Ethnicity = Ethnicity,
                TreatmentPlan = TreatmentPlan,
                TimeCroppingType = TimeCroppingType,
                RecordingTime = RecordingTime.ToString("d", CultureInfo.InvariantCulture)
            };
        }
    }
}
