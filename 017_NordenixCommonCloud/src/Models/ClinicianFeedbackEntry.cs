/*
 * Holds one clinician feedback record, whose Scope selects which kind of entry it is. The grouping
 * comments tie fields to FollowUp, MedicationsFollow or ClinicianOpinion entries, but the class
 * itself enforces nothing: every field is settable whatever the Scope. Lists start empty rather
 * than null, session duration defaults to 30 minutes, and both cooperation levels default to Good.
 */
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using System;

namespace Nordenix.Common.Cloud.Models
{
    public class ClinicianFeedbackEntry
    {
        /// <summary>
        /// Nothing in the class checks the fields below against this value. Code reading an entry
        /// must branch on Scope to know which fields carry meaning.
        /// </summary>
        public ClinicianFeedbackScope Scope { get; set; }

        // FollowUp + MedicationsFollow
        public int? AssessmentAIndex { get; set; }
        public int? AssessmentBIndex { get; set; }
        // Nullable so ClinicianOpinion entries leave them unset.
        public DateTime? AssessmentADate { get; set; }
        public DateTime? AssessmentBDate { get; set; }

        // FollowUp only — intervention fields
        public bool MedicationAdjustment { get; set; }
        public string MedicationAdjustmentDetails { get; set; }
        public bool Psychotherapy { get; set; }
        public string PsychotherapyDetails { get; set; }
        public bool LifestyleIntervention { get; set; }
        public string LifestyleInterventionDetails { get; set; }
        public bool NeurofeedbackApplied { get; set; }
        public System.Collections.Generic.List<MeasureType> NeurofeedbackTypes { get; set; } = new System.Collections.Generic.List<MeasureType>();
        public int? NeurofeedbackDaysPerWeek { get; set; }
        public int? NeurofeedbackTotalSessions { get; set; }
        /// <summary>
        /// The 30-minute default applies unless it is overwritten, so an unanswered duration reads
        /// as 30, not 0.
        /// </summary>
        public int NeurofeedbackSessionDurationMinutes { get; set; } = 30;
        /// <summary>
        /// Defaults to Good, so an entry that never sets it cannot be told apart from one where
        /// Good was chosen.
        /// </summary>
        public PatientCooperationLevel NeurofeedbackPatientCooperation { get; set; } = PatientCooperationLevel.Good;
        public bool StimulationApplied { get; set; }
        // True when the stimulation protocol is given as free text in StimulationCustomDetails
        // instead of the structured StimulationSessions list.
        public bool StimulationCustom { get; set; }
        /// <summary>
        /// Read together with StimulationCustom. When that flag is false, this text is expected to
        /// be unused and the session list applies.
        /// </summary>
        public string StimulationCustomDetails { get; set; }
        public int? StimulationDaysPerWeek { get; set; }
        public int? StimulationTotalSessions { get; set; }
        /// <summary>
        /// Initialised to an empty list so items can be added without a null check. Each item
        /// carries its own Database, Table and 30-minute default duration.
        /// </summary>
        public System.Collections.Generic.List<StimulationSessionEntry> StimulationSessions { get; set; } = new System.Collections.Generic.List<StimulationSessionEntry>();
        public PatientCooperationLevel StimulationPatientCooperation { get; set; } = PatientCooperationLevel.Good;

        // FollowUp + MedicationsFollow — shared tail fields
        public string StimulationElectrodeSites { get; set; }
        /// <summary>
        /// A plain double, so an unset intensity reads as 0.0 rather than as missing.
        /// </summary>
        public double StimulationIntensityLevel { get; set; }
        public string StimulationPemfPbmPlacements { get; set; }
        // Nullable: null means no answer was given.
        public OverallClinicalImprovement? OverallClinicalImprovement { get; set; }
        /// <summary>
        /// Starts empty. An empty list therefore stands for "no changes recorded", since it is
        /// never null on a new entry.
        /// </summary>
        public System.Collections.Generic.List<ObservedClinicalChange> ObservedClinicalChanges { get; set; } = new System.Collections.Generic.List<ObservedClinicalChange>();
        public string AdditionalComments { get; set; }
    }
}
