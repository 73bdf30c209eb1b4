/*
 * Holds one assessment report for a patient: the stored report path, the assessment date, an
 * optional upload date and a presigned URL.
 */
using Zalbezo.CoreUtils.Interfaces;

namespace MelroTor.Data.Entities;

public class AssessmentReportData : IEntity
{
    public int Id { get; set; }
    public int PatientId { get; set; } // Foreign key
    public string ReportPath { get; set; }
    public DateTime AssessmentDate { get; set; }
    public DateTime? UploadedDate { get; set; }
    public string PresignedUrl { get; set; }

    // Navigation property
    public virtual Patient Patient { get; set; }
}
