using System.Collections.Generic;
using Nordenix.CoreUtils.PowerProcessing;

namespace Nordenix.Report
{
    /// <summary>
    /// Basic settings for NordenixReport. Does not support multi-cordings.
    /// Can be used for a single EC or EO recoring report with most of the functionality.
    /// Whatever feature is missing in this report is specific to Comparison.
    /// </summary>
    public class ReportSettings : ReportSettingsBase
    {
        /// <summary>
        /// Holds analysis related information that is shown on the report.
        /// </summary>
        public AnalysisInformation AnalysisInfo { get; set; }

        /// <summary>
        /// Holds recording (EEG reading) related information.
        /// </summary>
        public RecordingDetails RecordingInfo { get; set; }

        /// <summary>
        /// Holds EEG plot related information.
        /// </summary>
        public EEGPlotInformation EEGPlotInfo { get; set; }

        /// <summary>
        /// HeadMaps to include in the report.
        /// </summary>
        public List<MultiImageInformation> HeadMaps { get; set; }

        /// <summary>
        /// Spectrum images - stackde.
        /// </summary>
        public SpectrumImageInformation AbsolutePowerSpectrumImagesStacked { get; set; }

        /// <summary>
        /// Spectrum images - combined.
        /// </summary>
        public SpectrumImageInformation AbsolutePowerSpectrumImagesCombined { get; set; }

        /// <summary>
        /// Database evaluations if the report must include evaluations.
        /// </summary>
        public EvaluationResult Evaluation { get; set; }

        /// <summary>
        /// Z-Scored heat maps.
        /// </summary>
        public List<ZScoredHeadMapImageInformation> ZScoredHeadMaps { get; set; } 

        /// <summary>
        /// Z-Scored summary heat maps.
        /// </summary>
        public List<ZScoredHeadMapImageInformation> ZScoredSummaryHeadMaps { get; set; }

        /// <summary>
        /// Legend for Z-Scored summary heat maps, provided seperately
        /// since we can not make sure the signs of the extremas as heat map color ranges for the previous version
        /// of technology for the Z-Scored report.
        /// </summary>
        public string ZScoredSummaryLegendBoxPath { get; set; }
    }
}
