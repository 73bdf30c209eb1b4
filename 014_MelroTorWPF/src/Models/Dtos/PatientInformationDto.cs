/*
 * Carries a patient's first and last name as two settable strings.
 */
namespace MelroTor.WPF.Models.Dtos
{
    public class PatientInformationDto
    {
        public string FirstName
        {
            get;
            set;
        }
        public string LastName
        {
            get;
            set;    
        }
    }
}
