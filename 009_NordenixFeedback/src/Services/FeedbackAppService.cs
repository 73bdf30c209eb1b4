/*
 * Holds the feedback app's shared session state: the session mode, the path of the open session
 * file, the selected patient and a shutdown flag. Each value is a plain get/set pair on a field,
 * with no checks or change notification, so a getter returns null or the enum's default until its
 * setter has run. BindPopupToMainWindow does no work here and only forwards the window to the
 * static App.BindPopupToMainWindow.
 */
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.Feedback.Interfaces;
using Nordenix.Feedback.Models.Enums;
using System.Windows;

namespace Nordenix.Feedback.Services
{
    public class FeedbackAppService : IFeedbackAppService
    {
        #region Private Variables

        private SessionMode _sessionMode;
        private string _openSessionFilePath;
        private PatientDto _selectedPatient;
        /// <summary>
        /// Set through SetShutdownApp and read back through GetShutdownApp; nothing in this class
        /// acts on it.
        /// </summary>
        private bool _shutdownApp;

        #endregion

        #region Feedback Public Actions

        public void BindPopupToMainWindow(Window window)
        {
            App.BindPopupToMainWindow(window);
        }

        public SessionMode GetSessionMode()
        {
            return _sessionMode;
        }

        public void SetSessionMode(SessionMode sessionMode)
        {
            _sessionMode = sessionMode;
        }

        public string GetOpenSessionFilePath()
        {
            return _openSessionFilePath;
        }

        public void SetOpenSessionFilePath(string openSessionFilePath)
        {
            _openSessionFilePath = openSessionFilePath;
        }

        public PatientDto GetSelectedPatient()
        {
            return _selectedPatient;
        }

        public void SetSelectedPatient(PatientDto patientInformation)
        {
            _selectedPatient = patientInformation;
        }

        public void SetShutdownApp(bool shutdownApp)
        {
            _shutdownApp = shutdownApp;
        }

        public bool GetShutdownApp()
        {
            return _shutdownApp;
        }

        #endregion
    }
}
