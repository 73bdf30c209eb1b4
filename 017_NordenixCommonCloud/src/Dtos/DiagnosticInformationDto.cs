/*
 * Patient details for a report: seizure history, database exclusion, medication, TBI status and
 * phase, observations, age and gender. Age is nullable, so an unknown age stays null rather than
 * zero.
 */
using Zalbezo.Common.DataTypes.Enums;

namespace Nordenix.Common.Cloud.Dtos
{
    public class DiagnosticInformationDto
    {
        public bool HasEpilepsyOrSeizureHistory { get; set; }

        public bool ExcludeFromDatabase { get; set; }

        public bool HasMedication { get; set; }

        public string MedicationDetails { get; set; }

        public bool HasTBI { get; set; }

        public TBIPhase SelectedTBIPhase { get; set; }

        public string ClinicalObservations { get; set; }

        public int? Age { get; set; }

        public string Gender { get; set; }
    }
}
