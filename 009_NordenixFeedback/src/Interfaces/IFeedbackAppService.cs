/*
 * Contract for app-wide state shared between components: the shutdown flag, the session mode, the
 * opened session file path and the selected patient each get a matching setter and getter.
 */
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Feedback.Models.Enums;

namespace Nordenix.Feedback.Interfaces
{
    public interface IFeedbackAppService : IAppService
    {
        void SetShutdownApp(bool shutdownApp);
        bool GetShutdownApp();
        void SetSessionMode(SessionMode sessionType);
        SessionMode GetSessionMode();
        void SetOpenSessionFilePath(string openSessionFilePath);
        string GetOpenSessionFilePath();
        void SetSelectedPatient(PatientDto patientInformation);
        PatientDto GetSelectedPatient();
    }
}
