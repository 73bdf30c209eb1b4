/*
 * Holds one session's patient details and the summaries of its audio, visual and mixed tasks,
 * shaped for XmlSerializer. Run statuses and the file path are XmlIgnore, so they live only in
 * memory. The constructor seeds default patient info and not-run statuses. UpgradeFromLegacyData
 * moves an old SubjectInfo into PatientInformation. Derived values such as the recording date and
 * patient age read the task summaries, and RemovePHI rewrites identity and dates in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Nordenix.Common.CascadeProcessing.ERP;
using Nordenix.CoreUtils.Models.Enums;
using System.Xml.Serialization;
using Nordenix.CoreUtils.NFFile;
using Zalbezo.Common.DataTypes.Enums;

namespace Nordenix.CoreUtils.DataProcessing
{
    public class SessionData
    {
        // Status for each Task
        [XmlIgnore] public TaskRunStatus AudioTaskStatus { get; set; }
        [XmlIgnore] public TaskRunStatus VisualTaskStatus { get; set; }
        [XmlIgnore] public TaskRunStatus MixedTaskStatus { get; set; }
        [XmlIgnore] public ERPSaveStatus SubjectInfoStatus { get; set; }
        [XmlIgnore] public string SessionFilePath { get; set; }

  
        [EditorBrowsable(EditorBrowsableState.Never)] // legacy field.
        public SubjectInfo SubjectInfo { get; set; }
        /// <summary>
        /// Follows XmlSerializer's ShouldSerialize convention: SubjectInfo can still be read from
        /// old files but is never written.
        /// </summary>
        public bool ShouldSerializeSubjectInfo() => false; 

    public PatientInformation PatientInformation { get; set; }
        public TaskSummary AudioTaskSummary { get; set; }
        public TaskSummary VisualTaskSummary { get; set; }
        public TaskSummary MixedTaskSummary { get; set; }

        public SessionData()
        {
            PatientInformation = PatientInformation.GetDefaultPatientInfo();
            SubjectInfoStatus = ERPSaveStatus.Empty;

            AudioTaskStatus = TaskRunStatus.NotCarriedOut;
            VisualTaskStatus = TaskRunStatus.NotCarriedOut;
            MixedTaskStatus = TaskRunStatus.NotCarriedOut;
        }

        /// <summary>
        /// Upgrades only when a legacy SubjectInfo is present and PatientInformation is null or
        /// still equal to the default. Real patient data is therefore never overwritten.
        /// SubjectInfo is cleared afterwards.
        /// </summary>
        public void UpgradeFromLegacyData()
        {
            if (SubjectInfo == null)
            {
                return;
            }

            if (PatientInformation != null && !PatientInformation.IsSame(PatientInformation.GetDefaultPatientInfo()))
            {
                return;
            }

            PatientInformation = SubjectInfoMapper.MapFromSubjectInfo(SubjectInfo);
            SubjectInfo = null;
        }

        public bool IsFilteredRecording
        {
            get
            {
                // True when any present summary has a FilterSettings wrapper. A wrapper whose
                // inner settings are null still counts.
                return AudioTaskSummary?.FilterSettings != null || VisualTaskSummary?.FilterSettings != null || MixedTaskSummary?.FilterSettings != null;
            }
        }


        /// <summary>
        /// Takes the first present summary in the order visual, mixed, audio. With none present, it
        /// returns 1 January 2000.
        /// </summary>
        public DateTime GetRecordedOn()
        {
            var result = new DateTime(2000, 1, 1);
            if (VisualTaskSummary != null)
            {
                result = VisualTaskSummary.RecordedOn;
            }
            else if (MixedTaskSummary != null)
            {
                result = MixedTaskSummary.RecordedOn;
            }
            else if (AudioTaskSummary != null)
            {
                result = AudioTaskSummary.RecordedOn;
            }

            return result;
        }

        public int PatientAgeAtRecording
        {
            get
            {
                // Missing patient info falls back to 2000-01-01, the same date GetRecordedOn uses
                // when no summary exists.
                var startDate = PatientInformation?.DateOfBirth ?? new DateTime(2000, 1, 1);
                var recordedOn = GetRecordedOn();
                // Whole calendar years elapsed since the date of birth.
                return recordedOn.GetAge(startDate);
            }
        }

        /// <summary>
        /// Replaces the name with a hash of the lower-cased first name, last name and birth date,
        /// keeps gender, and sets the birth date to 2000-01-01. Each RecordedOn is shifted by the
        /// same amount, so the age at recording is kept: born 1980-01-01 and recorded 2020-06-01
        /// becomes recorded 2040-06-01. Expects PatientInformation to be non-null.
        /// </summary>
        public void RemovePHI()
        {
            // Saved first because PatientInformation is replaced below, and the date shifts need
            // the original value.
            var originalDateOfBirth = PatientInformation.DateOfBirth;

            var hash = Zalbezo.CoreUtils.Helpers.HashHelper.GetHashString(
                HashHelper.GetStringHash($"{PatientInformation.FirstName}{PatientInformation.LastName}{originalDateOfBirth}".ToLower()));

            PatientInformation = new PatientInformation()
            {
                DateOfBirth = new DateTime(2000, 1, 1),
                FirstName = hash,
                LastName = "removed",
                Gender = PatientInformation.Gender
            };

            if (AudioTaskSummary != null)
            {
                long audioAge = AudioTaskSummary.RecordedOn.Ticks - originalDateOfBirth.Ticks;
                AudioTaskSummary.RecordedOn = new DateTime(2000, 1, 1).AddTicks(audioAge);
            }

            if (VisualTaskSummary != null)
            {
                long visualAge = VisualTaskSummary.RecordedOn.Ticks - originalDateOfBirth.Ticks;
                VisualTaskSummary.RecordedOn = new DateTime(2000, 1, 1).AddTicks(visualAge);
            }

            if (MixedTaskSummary != null)
            {
                long mixedAge = MixedTaskSummary.RecordedOn.Ticks - originalDateOfBirth.Ticks;
                MixedTaskSummary.RecordedOn = new DateTime(2000, 1, 1).AddTicks(mixedAge);
            }
        }

        /// <summary>
        /// Appends the diagnosis descriptions to TreatmentPlan. A plan "X" with diagnoses A and B
        /// becomes "X Diagnoses: A, B.". A null or empty list leaves the plan unchanged.
        /// </summary>
        public void AddDiagnosis(List<PatientDiagnosisType> diagnosisList)
        {
            if (diagnosisList == null || !diagnosisList.Any())
            {
                return;
            }

            var diagnosticsLines = new List<string>();
            foreach (var diagnosis in diagnosisList)
            {
                diagnosticsLines.Add(EnumHelpers.GetDescription(diagnosis));
            }
            
            PatientInformation.TreatmentPlan = $"{PatientInformation.TreatmentPlan} Diagnoses: {String.Join(", ", diagnosticsLines)}.";
        }
    }
}
