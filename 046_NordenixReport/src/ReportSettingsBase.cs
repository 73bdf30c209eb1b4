using System.Collections.Generic;

namespace Nordenix.Report
{
    /// <summary>
    /// Basic, general settings for a Nordenix report.
    /// </summary>
    public class ReportSettingsBase
    {
        /// <summary>
        /// Path to the PDF template file to be used in cover page
        /// </summary>
        public string TemplateCoverPagePath { get; set; }

        /// <summary>
        /// Path to the Nordenix logo image.
        /// </summary>
        public string LogoImagePath { get; set; }

        /// <summary>
        /// Report title
        /// </summary>
        public string ReportTitle { get; set; }

        /// <summary>
        /// Holds clinician (front desk person) related information that is shown
        /// at cover page and footer of every report page.
        /// </summary>
        public ClinicianInformation ClinicianInfo { get; set; }

        /// <summary>
        /// Tabular data to include in the report.
        /// </summary>
        public List<ReportTabularInformation> Tabulars { get; set; }
    }
}
