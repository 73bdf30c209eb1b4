/*
 * Holds one assessment choice, a zero-based index plus a date, and shows it as a one-based
 * labelled option.
 */
using System;

namespace Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison.ClinicianFeedback
{
    public class AssessmentOptionViewModel
    {
        public int    Index       { get; }
        public DateTime Date        { get; }
        /// <summary>
        /// Index 0 yields Number 1, shown as "Assessment 1".
        /// </summary>
        public int    Number      => Index + 1;
        public string DisplayText => $"Assessment {Number} ({Date:yyyy-MM-dd})";

        public AssessmentOptionViewModel(int index, DateTime date)
        {
            Index = index;
            Date  = date;
        }

        public override string ToString() => DisplayText;
    }
}
