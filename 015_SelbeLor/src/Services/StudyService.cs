/*
 * Maintains a study made of session archives for one subject, kept in two collections that must
 * stay in step: the serializable StudyDocument's FilePaths and the in-memory Sessions, linked by a
 * shared Guid. Adding a session unzips its SessionData.xml into a shared temp folder, deserializes
 * it and condenses each task's trial results into TaskStudy statistics. The first resolved session
 * fixes the subject's name and birth date, and later sessions are checked against them. Saving
 * writes the StudyDocument as XML; loading rebuilds both collections by re-adding every listed
 * session. CanSave and IsNew record unsaved state, and StudyDocumentChanged fires after adding,
 * removing, creating, saving and loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;
using Accord.Statistics;
using ICSharpCode.SharpZipLib.Zip;
using Nordenix.CoreUtils.DataProcessing;
using SelbeLor.Controllers;
using SelbeLor.Interfaces;
using SelbeLor.Models;
using SelbeLor.Models.Studies;
using Zalbezo.CoreUtils.Helpers;

#nullable enable

namespace SelbeLor.Services
{
    public class StudyService : IStudyService
    {
        /// <summary>
        /// Both serializers are built once in the constructor: one reads SessionData from archives,
        /// the other reads and writes the StudyDocument.
        /// </summary>
        private readonly XmlSerializer _serializerForSession;
        private readonly XmlSerializer _serializerForStudy;

        /// <summary>
        /// Persisted side of the study; each FilePaths entry shares its UniqueId with one
        /// SessionStudy in Sessions, which RemoveSession relies on.
        /// </summary>
        private StudyDocument _studyDocument;
        
        /// <summary>
        /// Reads one archive into a resolved SessionStudy, throwing if no SessionData.xml can be
        /// extracted or deserialized; UniqueId and AbsolutePath are left for the caller.
        /// </summary>
        private SessionStudy _extractSessionStudy(string filePath)
        {
            // clear temp folder
            DirectoryInfo tempDi = new(ERPDataController.AppTempUnzipFolder);
            // Only top-level files are deleted; clearing first stops a stale SessionData.xml from
            // an earlier archive being read when this archive lacks one.
            foreach (FileInfo file in tempDi.GetFiles())
                file.Delete();

            // extract session file to temp folder
            try
            {
                var fastZip = new FastZip();
                // Only entries passing the SessionData.xml filter are extracted.
                fastZip.ExtractZip(filePath, ERPDataController.AppTempUnzipFolder, "SessionData.xml");
            }
            catch (Exception)
            {
                // try with .net zipstorer for unix based zip files
                using var zip = ZipStorer.Open(filePath, FileAccess.Read);
                // This fallback compares entry names exactly, so only a SessionData.xml at the
                // archive root is extracted.
                var dir = zip.ReadCentralDir(false);
                foreach (var entry in dir)
                {
                    if (entry.FilenameInZip == "SessionData.xml")
                    {
                        zip.ExtractFile(entry, Path.Combine(ERPDataController.AppTempUnzipFolder, entry.FilenameInZip));
                    }
                }

            }

            // If neither reader produced the file, ReadAllText throws here and the caller adds
            // nothing.
            string xmlString = File.ReadAllText(Path.Combine(ERPDataController.AppTempUnzipFolder, "SessionData.xml"));
            SessionData sessionData;
            using (var reader = new StringReader(xmlString))
            {
                sessionData = (SessionData)_serializerForSession.Deserialize(reader);
            }

            // The name is first and last name joined by one space, e.g. "A" and "B" give "A B";
            // AddSession compares this string verbatim with the study's subject.
            var sessionStudy = new SessionStudy()
            {
                FullName = sessionData.PatientInformation.FirstName + " " + sessionData.PatientInformation.LastName,
                DateOfBirth = sessionData.PatientInformation.DateOfBirth,
                IsResolved = true,
                AudioTaskStudy = _taskStudyFromSessionData(sessionData, Nordenix.Common.WPF.Models.Enums.ERPTaskType.Audio),
                VisualTaskStudy = _taskStudyFromSessionData(sessionData, Nordenix.Common.WPF.Models.Enums.ERPTaskType.Visual),
                MixedTaskStudy = _taskStudyFromSessionData(sessionData, Nordenix.Common.WPF.Models.Enums.ERPTaskType.Mixed)
            };
            return sessionStudy;
        }

        /// <summary>
        /// Condenses one task's trials into a TaskStudy, or returns null when the session has no
        /// summary for that task; any type other than Visual or Audio selects the mixed summary.
        /// </summary>
        private TaskStudy? _taskStudyFromSessionData(SessionData sessionData, Nordenix.Common.WPF.Models.Enums.ERPTaskType taskType)
        {
            var taskSummary = taskType switch
            {
                Nordenix.Common.WPF.Models.Enums.ERPTaskType.Visual => sessionData.VisualTaskSummary,
                Nordenix.Common.WPF.Models.Enums.ERPTaskType.Audio => sessionData.AudioTaskSummary,
                _ => sessionData.MixedTaskSummary
            };

            if (taskSummary == null)
            {
                return null;
            }

            // Go and NoGo counts cover all trials; the reaction-time mean and unbiased (n−1)
            // standard deviation use only correct Go trials, each ReactionSpeed scaled by 1000
            // (0.412 becomes 412); CorrectPercentage is correct trials of both kinds over all
            // trials, e.g. 36 of 40 gives 90.
            TaskStudy taskStudy = new TaskStudy
            {
                TaskType = taskType,
                RecordedOn = taskSummary.RecordedOn,
                NumberOfGo = taskSummary.TaskData.ModalityResults.Count(x => (x.Go)),
                NumberOfNoGo = taskSummary.TaskData.ModalityResults.Count(x => (!x.Go)),
                AverageReactionTime = (taskSummary.TaskData.ModalityResults.Where(x => (x.Go && x.Result == Nordenix.Common.CascadeProcessing.ERP.ERPModalityResult.Correct)).Select(x => (x.ReactionSpeed * 1000)).ToArray()).Mean(),
                StdReactionTime =
                    (taskSummary.TaskData.ModalityResults.Where(x => (x.Go && x.Result == Nordenix.Common.CascadeProcessing.ERP.ERPModalityResult.Correct)).Select(x => (x.ReactionSpeed * 1000)).ToArray()).StandardDeviation(true),
                CorrectPercentage =
                taskSummary.TaskData.ModalityResults.Count(x => (x.Result == Nordenix.Common.CascadeProcessing.ERP.ERPModalityResult.Correct)) * 100.00 / taskSummary.TaskData.ModalityResults.Count()
            };

            // An empty selection, or a single value for the n−1 deviation, can give NaN, and an
            // empty trial list makes the percentage 0 × 100.0 / 0 = NaN; each NaN is reported as
            // 0.
            if (double.IsNaN(taskStudy.AverageReactionTime))
                taskStudy.AverageReactionTime = 0;

            if (double.IsNaN(taskStudy.StdReactionTime))
                taskStudy.StdReactionTime = 0;

            if (double.IsNaN(taskStudy.CorrectPercentage))
                taskStudy.CorrectPercentage = 0;


            // Mixed tasks also get the three figures per modality: IsStimVisual false counts as
            // audio and true as visual, and each percentage is taken over that modality's trials
            // only.
            if (taskType == Nordenix.Common.WPF.Models.Enums.ERPTaskType.Mixed)
            {
                // generate audio stats
                taskStudy.AverageReactionTime_Audio = (taskSummary.TaskData.ModalityResults.Where(x => (!x.IsStimVisual)).Where(x => (x.Go && x.Result == Nordenix.Common.CascadeProcessing.ERP.ERPModalityResult.Correct)).Select(x => (x.ReactionSpeed * 1000)).ToArray()).Mean();
                taskStudy.StdReactionTime_Audio = (taskSummary.TaskData.ModalityResults.Where(x => (!x.IsStimVisual)).Where(x => (x.Go && x.Result == Nordenix.Common.CascadeProcessing.ERP.ERPModalityResult.Correct)).Select(x => (x.ReactionSpeed * 1000)).ToArray()).StandardDeviation(true); taskStudy.CorrectPercentage_Audio = taskSummary.TaskData.ModalityResults.Count(x => (!x.IsStimVisual) && x.Result == Nordenix.Common.CascadeProcessing.ERP.ERPModalityResult.Correct) * 100.00 / taskSummary.TaskData.ModalityResults.Count(x => (!x.IsStimVisual));

                // Same NaN-to-0 rule, e.g. a mixed run without audio trials gives 0/0 for the
                // audio percentage.
                if (double.IsNaN(taskStudy.AverageReactionTime_Audio))
                    taskStudy.AverageReactionTime_Audio = 0;

                if (double.IsNaN(taskStudy.StdReactionTime_Audio))
                    taskStudy.StdReactionTime_Audio = 0;

                if (double.IsNaN(taskStudy.CorrectPercentage_Audio))
                    taskStudy.CorrectPercentage_Audio = 0;

                // generate visual stats
                taskStudy.AverageReactionTime_Visual = (taskSummary.TaskData.ModalityResults.Where(x => (x.IsStimVisual)).Where(x => (x.Go && x.Result == Nordenix.Common.CascadeProcessing.ERP.ERPModalityResult.Correct)).Select(x => (x.ReactionSpeed * 1000)).ToArray()).Mean();
                taskStudy.StdReactionTime_Visual = (taskSummary.TaskData.ModalityResults.Where(x => (x.IsStimVisual)).Where(x => (x.Go && x.Result == Nordenix.Common.CascadeProcessing.ERP.ERPModalityResult.Correct)).Select(x => (x.ReactionSpeed * 1000)).ToArray()).StandardDeviation(true); taskStudy.CorrectPercentage_Visual = taskSummary.TaskData.ModalityResults.Count(x => (x.IsStimVisual) && x.Result == Nordenix.Common.CascadeProcessing.ERP.ERPModalityResult.Correct) * 100.00 / taskSummary.TaskData.ModalityResults.Count(x => (x.IsStimVisual));

                // Same NaN-to-0 rule for the visual figures.
                if (double.IsNaN(taskStudy.AverageReactionTime_Visual))
                    taskStudy.AverageReactionTime_Visual = 0;

                if (double.IsNaN(taskStudy.StdReactionTime_Visual))
                    taskStudy.StdReactionTime_Visual = 0;

                if (double.IsNaN(taskStudy.CorrectPercentage_Visual))
                    taskStudy.CorrectPercentage_Visual = 0;
            }
            return taskStudy;
        }

        public StudyService()
        {
            try
            {
                // A failure building either serializer is written to the console and rethrown, so
                // no service is created.
                _serializerForSession = new XmlSerializer(typeof(SessionData));
                _serializerForStudy = new XmlSerializer(typeof(StudyDocument));
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }

            // Starts with an empty, unsaved study; no handler can be attached yet, so the event
            // raised inside reaches nobody.
            CreateNewStudy();
            System.Text.CodePagesEncodingProvider.Instance.GetEncoding(437);
            // Registering the code pages provider lets Encoding.GetEncoding resolve legacy code
            // pages such as 437, which .NET Core lacks by default; this happens before any archive
            // is opened.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Collects one .set path per session for a stimulus kind, choosing the folder name from
        /// the task (for Mixed, from subTaskType) and the go flag; any other combination throws.
        /// Sessions without a match are skipped, so the list can be shorter than FilePaths and an
        /// index into it need not equal a session's index.
        /// </summary>
        public List<string> TryToFindCleanSetFiles(Nordenix.Common.WPF.Models.Enums.ERPTaskType taskType, Nordenix.Common.WPF.Models.Enums.ERPTaskType? subTaskType, bool go)
        {
            // Walks the document's entries, placeholders included, since they keep their stored
            // AbsolutePath.
            int numSessions = _studyDocument.FilePaths.Count;

            string taskStorage = "";
            if (taskType == Nordenix.Common.WPF.Models.Enums.ERPTaskType.Audio || (taskType == Nordenix.Common.WPF.Models.Enums.ERPTaskType.Mixed && subTaskType == Nordenix.Common.WPF.Models.Enums.ERPTaskType.Audio))
                taskStorage = go ? "AudStimGO22" : "AudStimNO23";
            else if (taskType == Nordenix.Common.WPF.Models.Enums.ERPTaskType.Visual || (taskType == Nordenix.Common.WPF.Models.Enums.ERPTaskType.Mixed && subTaskType == Nordenix.Common.WPF.Models.Enums.ERPTaskType.Visual))
                taskStorage = go ? "VisStimGO32" : "VisStimNO33";
            else
                throw new Exception("unresolved task type");

            List<string> cleanSetPaths = new(numSessions);
            for (int i = 0; i < numSessions; i++)
            {
                SessionFilePath sessionFilePath = _studyDocument.FilePaths[i];
                // The search starts at the folder holding the archive and looks one level below
                // each of its subfolders for a folder with exactly the storage name, e.g. <archive
                // folder>/<subfolder>/AudStimGO22.
                string studyFolderPath = Path.GetDirectoryName(sessionFilePath.AbsolutePath);
                string[] studyFolderDirs = Directory.GetDirectories(studyFolderPath);
                int numStudyFolderDirs = studyFolderDirs.Length;
                string cleanSetPath = "";
                for (int j = 0; j < numStudyFolderDirs; j++)
                {
                    string asSessionDirPath = studyFolderDirs[j];
                    string[] outputDirs = Directory.GetDirectories(asSessionDirPath);
                    int indexOfOutputDir = outputDirs.FindIndexOf(Path.Combine(asSessionDirPath,taskStorage));
                    if (indexOfOutputDir >= 0)
                    {
                        // RejEpo.set files win over Clean.set; the first subfolder yielding either
                        // ends the search, while a storage folder holding neither lets it move to
                        // the next subfolder.
                        var files = Directory.GetFiles(outputDirs[indexOfOutputDir], "*RejEpo.set");
                        if (files.IsNullOrEmpty())
                        {
                            files = Directory.GetFiles(outputDirs[indexOfOutputDir], "*Clean.set");
                            if (files.IsNullOrEmpty())
                                continue;
                            cleanSetPath = files[0];
                            break;
                        }
                        cleanSetPath = files[0];
                        break;
                    }
                }

                // cleanSetPath stays empty when nothing matched, and then this session adds
                // nothing.
                if (!cleanSetPath.IsNullOrEmpty())
                {
                    cleanSetPaths.Add(cleanSetPath);
                }
            }

            return cleanSetPaths;
        }

        /// <summary>
        /// Replaced wholesale by CreateNewStudy and LoadStudyFromFile.
        /// </summary>
        public SessionStudies Sessions { get; set; }

        /// <summary>
        /// Empty string while there are no sessions; otherwise the document's name, which
        /// AddSession sets only when a resolved session joins a study with no resolved ones.
        /// </summary>
        public string? FullName
        {
            get
            {
                if (Sessions.Count == 0)
                    return "";

                return _studyDocument.FullName;
            }

        }

        /// <summary>
        /// Null while there are no sessions; like FullName, set only by the first resolved session
        /// added.
        /// </summary>
        public DateTime? DateOfBirth
        {
            get
            {
                if (Sessions.Count == 0)
                    return null;

                return _studyDocument.DateOfBirth;
            }
        }


        public string StudyFilePath
        {
            get => _studyDocument.StudyFilePath;
        }

        /// <summary>
        /// File name without extension, e.g. a path ending in Study1.xml gives Study1; "Untitled"
        /// while no path is set.
        /// </summary>
        public string StudyFileName
        {
            get
            {
                if (!StudyFilePath.IsNullOrEmpty())
                {
                    return Path.GetFileNameWithoutExtension(StudyFilePath);
                }
                return "Untitled";
            }
        }


        public event EventHandler StudyDocumentChanged;

        /// <summary>
        /// Removes by Guid from both collections so they stay in step, then marks the study dirty;
        /// an unknown id leaves FilePaths unchanged but still sets CanSave and raises the event.
        /// </summary>
        public void RemoveSession(Guid sessionId)
        {
            Sessions.RemoveSession(sessionId);
            _studyDocument.FilePaths.RemoveAll(x => x.UniqueId == sessionId);
            CanSave = true;
            StudyDocumentChanged?.Invoke(this, new EventArgs());
        }

        public void AddSession(string filePath, bool force)
        {
            // Extraction runs first, so an unreadable archive throws before any state changes.
            var sessionStudy = _extractSessionStudy(filePath);
            // search for another match
            if (Sessions.Count(x => x.IsResolved) == 0 && sessionStudy.IsResolved)
            {
                // No resolved session yet, e.g. after CreateNewStudy: this one defines the
                // subject.
                _studyDocument.FullName = sessionStudy.FullName;
                _studyDocument.DateOfBirth = sessionStudy.DateOfBirth;
                sessionStudy.Matches = true;
            }
            else if (sessionStudy.IsResolved)
            {
                // DateTime equality includes the time part, so the same day with a different time
                // also counts as a mismatch.
                if (_studyDocument.FullName != sessionStudy.FullName || _studyDocument.DateOfBirth != sessionStudy.DateOfBirth)
                {
                    // Without force a mismatch throws ErpException with the new session's name and
                    // birth date and nothing is added; with force it is added with Matches false.
                    if (force)
                    {
                        sessionStudy.Matches = false;
                    }
                    else
                    {
                        throw new ErpException(sessionStudy.FullName, sessionStudy.DateOfBirth, "The subject info does not match");
                    }
                }
                else
                {
                    sessionStudy.Matches = true;
                }
            }

            // One fresh Guid links the document entry and the SessionStudy; only AbsolutePath is
            // stored in the entry here.
            var newId = Guid.NewGuid();
            sessionStudy.UniqueId = newId;
            sessionStudy.AbsolutePath = filePath;
            _studyDocument.FilePaths.Add(new SessionFilePath { UniqueId = newId, AbsolutePath = filePath });
            Sessions.AddSession(sessionStudy);

            // Each add marks the study dirty and raises the event, including every add made during
            // LoadStudyFromFile.
            CanSave = true;
            StudyDocumentChanged?.Invoke(this, new EventArgs());
        }

        public bool CanSave { get; private set; }

        public bool IsNew { get; private set; }

        /// <summary>
        /// Discards the current study without saving; IsNew true and CanSave false mark an empty
        /// untitled study.
        /// </summary>
        public void CreateNewStudy()
        {
            _studyDocument = new StudyDocument();
            Sessions = new SessionStudies();
            IsNew = true;
            CanSave = false;
            StudyDocumentChanged?.Invoke(this, new EventArgs());
        }

        public void SaveStudyToFile(string filePath)
        {
            // The document takes the new path before serializing; File.Create overwrites an
            // existing file, and failures are logged and rethrown, leaving IsNew and CanSave as
            // they were.
            _studyDocument.StudyFilePath = filePath;
            try
            {
                FileStream fs = File.Create(filePath);
                _serializerForStudy.Serialize(fs, _studyDocument);
                fs.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
            
            IsNew = false;
            CanSave = false;
            StudyDocumentChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Rebuilds the study by re-adding each listed session with force, so archives of another
        /// subject load with Matches false instead of failing. New Guids are issued, and the
        /// subject comes from the first resolved archive, not from the saved document.
        /// </summary>
        public void LoadStudyFromFile(string filePath)
        {
            string xmlString = File.ReadAllText(filePath);
            StudyDocument loadedDocument;
            using (var reader = new StringReader(xmlString))
            {
                // The whole file is parsed before current state is replaced, so a malformed study
                // file throws and leaves the open study intact.
                loadedDocument =
                    (StudyDocument)_serializerForStudy.Deserialize(reader);
            }
            
            _studyDocument = new StudyDocument();
            Sessions = new SessionStudies();

            // Relative session paths are resolved against the study file's folder, with a
            // backslash appended.
            string sessionsDirectory = Path.GetDirectoryName(filePath) + "\\";

            foreach (var sessionFilePath in loadedDocument.FilePaths)
            {
                try
                {
                    // Fallback order: path relative to the study file, then the stored absolute
                    // path, then an unresolved placeholder.
                    var sessionPath = FilePathHelper.GetAbsolutePath(sessionsDirectory, sessionFilePath.RelativePath);
                    AddSession(sessionPath, true);
                }
                catch (Exception)
                {
                    try
                    {
                        AddSession(sessionFilePath.AbsolutePath, true);
                    }
                    catch (Exception)
                    {

                        // The placeholder keeps the stored absolute path in both collections, so a
                        // later save still lists it and SessionName shows "not resolved".
                        SessionStudy sessionStudy = new()
                        {
                            UniqueId = Guid.NewGuid(),
                            AbsolutePath = sessionFilePath.AbsolutePath,
                            IsResolved = false
                        };

                        _studyDocument.FilePaths.Add(new SessionFilePath
                            { UniqueId = sessionStudy.UniqueId, AbsolutePath = sessionFilePath.AbsolutePath });
                        Sessions.AddSession(sessionStudy);
                    }
                }
            }

            // AddSession set CanSave along the way; resetting it here leaves a freshly loaded
            // study clean, and the event fires once more after all sessions.
            _studyDocument.StudyFilePath = filePath;
            IsNew = false;
            CanSave = false;
            StudyDocumentChanged?.Invoke(this, new EventArgs());
        }
    }
}
