/*
 * Manages a study document: the subject's name and birth date, its sessions, and creating, loading
 * and saving the study file, with a StudyDocumentChanged event.
 */
using Nordenix.Common.WPF.Models.Enums;
using SelbeLor.Models.Studies;
using SelbeLor.ViewModels;
using System;
using System.Collections.Generic;

namespace SelbeLor.Interfaces
{
    public interface IStudyService
    {
        String FullName { get; }
        DateTime? DateOfBirth { get; }
        SessionStudies Sessions { get; }

        event EventHandler StudyDocumentChanged;

        void AddSession(string filePath, bool force);
        void RemoveSession(Guid sessionId);

        string StudyFilePath { get; }

        string StudyFileName { get; }

        bool IsNew { get; }

        bool CanSave { get; }

        void CreateNewStudy();
        void SaveStudyToFile(string filePath);

        void LoadStudyFromFile(string filePath);

        /// <summary>
        /// subTaskType is nullable, so a search may leave out the sub-task. The matches come back
        /// as a list of strings.
        /// </summary>
        List<string> TryToFindCleanSetFiles(ERPTaskType taskType, ERPTaskType? subTaskType, bool go);
    }
}
