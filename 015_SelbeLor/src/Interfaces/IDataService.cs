/*
 * Gives access to session data for the ERP application: creating, loading and saving a session
 * file, reporting per-task state for the audio, visual and mixed tasks, and exporting, analysing
 * or summarising each task's recording. It also carries patient information, subject-info save
 * status and video paths, and raises progress events.
 */
using System;
using Zalbezo.Common.DataTypes.Events;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.ERPProcessing;
using Nordenix.Common.CascadeProcessing.ERP;
using Nordenix.Common.CascadeProcessing.Engines;
using Nordenix.Common.WPF.Models.Enums;
using System.Threading;
using Nordenix.CoreUtils.Models.Enums;

namespace SelbeLor.Interfaces
{
    public interface IDataService
    {
        event EventHandler<ZalbezoProgressEventArgs> ProgressEventHandler;
        bool CanRunTask { get; }
        bool CanSave { get; }
        bool CanSaveAs { get; }
        bool IsAudioTaskCarriedOut { get; }
        bool CanExportAudioTask { get; }
        bool IsVisualTaskCarriedOut { get; }
        bool CanExportVisualTask { get; }
        bool IsMixedTaskCarriedOut { get; }
        bool CanExportMixedTask { get; }
        bool IsLicenseActivated { get; }
        bool IsNew { get; }
        void CreateNewSessionData();
        void LoadSessionFromFile(string filePath);
        void SaveSessionToFile(bool isSaveAs, string filePath);
        void ExportXDF(string filePath, ERPTaskType taskType);
        /// <summary>
        /// Takes the CancellationTokenSource itself, so whoever holds it can cancel the analysis.
        /// </summary>
        void RunEEGLabAnalysis(string filePath, ERPTaskType taskType, CancellationTokenSource cts);
        void ExportModalities(string filefullpath, ERPTaskType taskType);
        TaskSummary GetTaskSummary(ERPTaskType taskType);
        ERPTaskMetaData GetTaskData(ERPTaskType taskType);
        void SaveTaskRun(TaskSummary taskSummary, ERPTaskType taskType);
        string GetSessionFilePath();
        string GetSessionName();
        /// <summary>
        /// Needs the session and one recording path per task type, and returns its result as a
        /// string.
        /// </summary>
        string ReconstructERP(SessionData sessionData, string audioTaskFilePath, string visualTaskFilePath, string mixedTaskFilePath);

        void SetSessionDataSubjectInfoStatus(ERPSaveStatus subjectInfoStatus);
        bool IsDOBValid();
        void SetVideoPath(ERPTaskType erpTaskType, string videoPath, double offset); 
        Nordenix.CoreUtils.NFFile.PatientInformation GetPatientInformation();
        void SetPatient(Nordenix.Common.WPF.Models.Dtos.Patients.PatientDto patientDto);
    }
}
