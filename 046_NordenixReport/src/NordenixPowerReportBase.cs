using System;
using System.Collections.Generic;

namespace Nordenix.Report
{
    /// <summary>
    /// Provides an interface for streamlined programmatic production of PDF reports.
    /// Currently, we provide two types of report;
    /// (1) Comparison report which assumes that patients are the same in the recording infos of
    /// each spectrum, etc. Can be used for generating, e.g. Eyes Open vs. Eyes Closed report for the same subjects. 
    /// (2) Multi-Recording Report which assumes the recordings and patients are different for each SpectrumImageInformation
    /// </summary>
    public abstract class NordenixPowerReportBase
    {
        /// <summary>
        /// Generates a Multi-Recording Report which assumes the recordings and patients are different for each SpectrumImageInformation
        /// Can be used for generating, e.g. markdown & preclinical reports, which can have multiple subjects and multiple recordings per subject.
        /// The only constraint in Multi-Recording report is that all spectrum images should contain same frequency range and same number of peaks.
        /// The product is a report with a separate heatmap page for each of the SpectrumImageInformation object's.
        /// </summary>
        /// <param name="outputFileName"></param>
        /// <param name="settings"></param>
        public abstract void GenerateMultiRecordingReport(string outputFileName, List<ReportSettings> settings);

        /// <summary>
        /// Generates a comparison report which assumes that patients are the same in the recording infos of
        /// each spectrum, etc. Can be used for generating, e.g. Eyes Open vs. Eyes Closed report for the same subjects. 
        /// </summary>
        /// <param name="outputFileName"></param>
        /// <param name="settings"></param>
        public abstract void GenerateComparisonReport(string outputFileName, ComparisonReportSettings settings);
    }
}
