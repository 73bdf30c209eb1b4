/*
 * Turns one ClinicianFeedbackEntry into display strings for a summary row, and offers remove and
 * edit commands that only raise events for the owner to act on. Every text property is recomputed
 * from Entry on each read and raises no change notification, so the view sees a changed entry only
 * when it reads again.
 */
using Nordenix.Common.Cloud.Models;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Linq;

namespace Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison.ClinicianFeedback
{
    public class ClinicianFeedbackSummaryViewModel : BindableBase
    {
        /// <summary>
        /// Owners subscribe to these events; this class never changes or removes the entry itself.
        /// </summary>
        public event EventHandler RemoveRequested;
        public event EventHandler EditRequested;

        public ClinicianFeedbackEntry Entry { get; }

        public DelegateCommand RemoveCommand { get; }

        public DelegateCommand EditCommand { get; }

        /// <summary>
        /// Dates use the fixed yyyy-MM-dd pattern.
        /// </summary>
        public string ScopeDescription
        {
            get
            {
                // Assessment indices are zero-based and shown one-based, so index 0 and 1 read as
                // "Assessment 1" and "Assessment 2". Any scope other than BetweenAssessments reads "Overall".
                return Entry.Scope == ClinicianFeedbackScope.BetweenAssessments
                    ? $"Between Assessment {Entry.AssessmentAIndex + 1} ({Entry.AssessmentADate:yyyy-MM-dd}) and Assessment {Entry.AssessmentBIndex + 1} ({Entry.AssessmentBDate:yyyy-MM-dd})"
                    : "Overall";
            }
        }

        /// <summary>
        /// The items always appear in this order. For example, medication with details "dose up"
        /// and psychotherapy without details give "Medication Adjustment (dose up); Psychotherapy".
        /// </summary>
        public string InterventionsSummary
        {
            get
            {
                var items = new System.Collections.Generic.List<string>();
                if (Entry.MedicationAdjustment) items.Add(_withDetails("Medication Adjustment", Entry.MedicationAdjustmentDetails));
                if (Entry.Psychotherapy) items.Add(_withDetails("Psychotherapy", Entry.PsychotherapyDetails));
                if (Entry.LifestyleIntervention) items.Add(_withDetails("Lifestyle Intervention", Entry.LifestyleInterventionDetails));
                if (Entry.NeurofeedbackApplied)
                {
                    // Each neurofeedback type is shown by its enum description.
                    var types = string.Join(", ", Entry.NeurofeedbackTypes.Select(t => EnumHelpers.GetDescription(t)));
                    items.Add($"Neurofeedback ({types}) — {Entry.NeurofeedbackSessionDurationMinutes} min, {Entry.NeurofeedbackPatientCooperation} cooperation");
                }
                if (Entry.StimulationApplied)
                {
                    // Custom stimulation replaces the session list. Otherwise each session reads
                    // "Database/Table (N min)", joined with "; ".
                    var sessions = Entry.StimulationCustom ? _withDetails("Custom Stimulation", Entry.StimulationCustomDetails) : string.Join("; ", Entry.StimulationSessions.Select(s => $"{s.Database}/{s.Table} ({s.DurationMinutes} min)"));
                    items.Add($"Stimulation ({sessions}) — {Entry.StimulationPatientCooperation} cooperation");
                }
                // "None" appears only when no intervention flag is set.
                return items.Count > 0 ? string.Join("; ", items) : "None";
            }
        }

        public string ObservedChangesSummary => Entry.ObservedClinicalChanges.Count == 0
            ? "None noted"
            : string.Join(", ", Entry.ObservedClinicalChanges.Select(c => EnumHelpers.GetDescription(c)));

        /// <summary>
        /// Falls back to "Not specified" both when there is no value and when the description comes
        /// back null.
        /// </summary>
        public string ImprovementText => (Entry.OverallClinicalImprovement.HasValue ? EnumHelpers.GetDescription(Entry.OverallClinicalImprovement.Value) : null) ?? "Not specified";

        public string CommentsText => Entry.AdditionalComments;

        /// <summary>
        /// Comments made only of whitespace count as none.
        /// </summary>
        public bool HasComments => !string.IsNullOrWhiteSpace(Entry.AdditionalComments);

        public ClinicianFeedbackSummaryViewModel(ClinicianFeedbackEntry entry)
        {
            Entry = entry;
            RemoveCommand = new DelegateCommand(() => RemoveRequested?.Invoke(this, EventArgs.Empty));
            EditCommand = new DelegateCommand(() => EditRequested?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Blank details give the label alone; otherwise the details are added in parentheses.
        /// </summary>
        private static string _withDetails(string label, string details) => string.IsNullOrWhiteSpace(details) ? label : $"{label} ({details})";
    }
}
