/*
 * A patient record of names, birth date, enum-typed clinical categories, free-text ethnicity and
 * treatment plan, plus its assessment reports. ReportData starts as an empty list, so reports can
 * be added to a new patient without a null check.
 */
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Interfaces;

namespace MelroTor.Data.Entities;

public class Patient: IEntity
{
    public int Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public DateTime BirthDate { get; set; }    
    public GenderType Gender { get; set; }    
    public HandednessType Handedness { get; set; } 
    public string Ethnicity { get; set; }    
    public PatientDiagnosisType Diagnosis { get; set; }    
    public RecordingType RecordingType { get; set; }
    public ConditionType Condition { get; set; }

    public string TreatmentPlan { get; set; }

    // Collection of assessment reports
    public virtual ICollection<AssessmentReportData> ReportData { get; set; } = new List<AssessmentReportData>();    
}
