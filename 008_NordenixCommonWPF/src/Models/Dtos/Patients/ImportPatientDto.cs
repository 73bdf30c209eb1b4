/*
 * Adds four flags and a description string to PatientDto; unlike the base properties, these
 * auto-properties raise no change notifications.
 */
namespace Nordenix.Common.WPF.Models.Dtos.Patients
{
    public class ImportPatientDto : PatientDto
    {
        public bool IsSelected { get; set; }
        public bool IsSelectedMoveData { get; set; }
        public bool IsDuplicated { get; set; }
        public bool IsImported { get; set; }
        public string Description { get; set; }
    }
}
