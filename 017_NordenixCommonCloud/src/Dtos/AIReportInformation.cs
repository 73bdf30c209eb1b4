/*
 * Report context for an AI run: facility details, suite version, upload date, diagnostic
 * information, clinician feedback entries and the EC file length as a whole number.
 */
using Nordenix.Common.Cloud.Models;

namespace Nordenix.Common.Cloud.Dtos
{
    public class AIReportInformation
    {
        public FacilityDto Facility { get; set; }

        public string SuiteVersion { get; set; }

        public DateTime UploadDate { get; set; }

        public DiagnosticInformationDto DiagnosticInformation { get; set; }

        public List<ClinicianFeedbackEntry> ClinicianFeedbackEntries { get; set; }

        public int ECFileLength { get; set; }
    }
}
