using System.Collections.Generic;

namespace Nordenix.Report
{
    /// <summary>
    /// Report settings for a comparison report.
    /// </summary>
    public class ComparisonReportSettings: ReportSettingsBase
    {
        /// <summary>
        /// Holds information about the recording used for each image.
        /// All the image information's included information are assumed to be the same
        /// for all conditions (that is, patients are the same and are ordered in the same way).
        /// </summary>
        public List<RecordingDetails> RecordingInfoList { get; set; }

        /// <summary>
        /// Holds the channel spectrums of different conditions
        /// </summary>
        public MultiImageInformation ChannelSpectrums { get; set; }

        /// <summary>
        /// Holds the stacked network heat maps of different conditions
        /// </summary>
        public MultiImageTagInformation HeadMaps { get; set; }

        /// <summary>
        /// Stores the paths of the percentage change images
        /// </summary>
        public List<string> PercentageChangeImagesPath { get; set; }

        /// <summary>
        /// Stores the Nordenix Z-Score network heat map differences
        /// </summary>
        public List<string> BandPowerZScoreChangeImagesPath { get; set; }

        /// <summary>
        /// The message to print if no Z-Score data is available.
        /// </summary>
        public string ZScoreAvailabilityMsg { get; set; }

        /// <summary>
        /// Holds ERP plots
        /// </summary>
        public MultiImageInformation ERPPlots { get; set; }

        /// <summary>
        /// Holds the ERP heat maps
        /// </summary>
        public MultiImageTagInformation ERPImages { get; set; }

        /// <summary>
        /// Holds the ERSP heat maps
        /// </summary>
        public MultiImageTagInformation ERSPImages { get; set; }

        /// <summary>
        /// Holds the ITC heat maps
        /// </summary>
        public MultiImageTagInformation ITCImages { get; set; }

        /// <summary>
        /// Path to a topographic image of a P300 channel time series
        /// </summary>
        public string P300TopographyImagePath { get; set; }

        /// <summary>
        /// Path to a topographic image of an ERSP channel time series  
        /// </summary>
        public string ERSPTopographyImagePath { get; set; }

        /// <summary>
        /// Path to a topographic image of an ITC channel time series
        /// </summary>
        public string ITCTopographyImagePath { get; set; }
    }
}
