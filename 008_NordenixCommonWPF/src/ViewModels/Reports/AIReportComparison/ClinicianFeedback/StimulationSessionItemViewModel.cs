/*
 * Holds one stimulation session's database, table and duration as an unchangeable list item with a
 * summary line; RemoveCommand only raises RemoveRequested, and the subscriber does the removal.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;

namespace Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison.ClinicianFeedback
{
    public class StimulationSessionItemViewModel : BindableBase
    {
        public event EventHandler RemoveRequested;

        public string Database { get; }
        public string Table { get; }
        public int DurationMinutes { get; }

        /// <summary>
        /// For example, database D, table T and 15 minutes give "D / T — 15 min".
        /// </summary>
        public string SummaryText => $"{Database} / {Table} — {DurationMinutes} min";

        public DelegateCommand RemoveCommand { get; }

        public StimulationSessionItemViewModel(string database, string table, int durationMinutes)
        {
            Database = database;
            Table = table;
            DurationMinutes = durationMinutes;
            RemoveCommand = new DelegateCommand(() => RemoveRequested?.Invoke(this, EventArgs.Empty));
        }
    }
}
