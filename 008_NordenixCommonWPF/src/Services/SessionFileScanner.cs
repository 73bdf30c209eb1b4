/*
 * Scans a folder tree for .nfx and .erp recordings and groups them into numbered comparison sets.
 * Each file is read for its type, recording date and patient age, and when reading fails it falls
 * back to the file's creation time. Files are grouped by calendar day in ascending order, and
 * within a day they are placed first-fit into sets holding at most one EO, one EC and one ERP
 * file. Set numbers continue across days.
 */
using Nordenix.Common.WPF.Controllers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.AIReportComparison;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.CoreUtils.DataProcessing;
using MelroTor.Scenarios.Document;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Nordenix.Common.WPF.Services
{
    public class SessionFileScanner : ISessionFileScanner
    {
        public async Task<List<ComparisonSet>> ScanFolderAsync(string folderPath)
        {
            // The whole scan, including all file reads, runs on a worker thread.
            return await Task.Run(() => _scan(folderPath));
        }

        private List<ComparisonSet> _scan(string folderPath)
        {
            // The search is recursive. A missing folder makes GetFiles throw, and that exception
            // surfaces from the awaited task.
            var nfxFiles = Directory.GetFiles(folderPath, "*.nfx", SearchOption.AllDirectories);
            var erpFiles = Directory.GetFiles(folderPath, "*.erp", SearchOption.AllDirectories);

            var files = new List<ComparisonSetFile>();
            // Both readers are lazy iterators, and AddRange enumerates each one fully. The ERP
            // temp folder is therefore created and removed within the second AddRange call.
            files.AddRange(_readNfxFiles(nfxFiles));
            files.AddRange(_readErpFiles(erpFiles));

            return _buildSets(files);
        }

        private List<ComparisonSet> _buildSets(List<ComparisonSetFile> files)
        {
            // Grouping uses only the date part of the timestamp, so recordings from the same day
            // share a group.
            var dateGroups = files
                .GroupBy(f => f.RecordingDate.Date)
                .OrderBy(g => g.Key);

            var sets = new List<ComparisonSet>();
            // Numbering runs across all days. If day one fills two sets (1 and 2), day two starts
            // at 3.
            int setNumber = 1;

            foreach (var dateGroup in dateGroups)
            {
                // Each slot holds at most one file per type (EO / EC / ERP)
                var slots = new List<List<ComparisonSetFile>>();

                // Files are placed first-fit. For EO, EO, EC, ERP in that order, the first set
                // becomes {EO, EC, ERP} and the second {EO}. NFX files come before ERP files
                // within a group.
                foreach (var file in dateGroup)
                {
                    bool placed = false;
                    foreach (var slot in slots)
                    {
                        if (_canAddToSlot(slot, file.FileType))
                        {
                            slot.Add(file);
                            placed = true;
                            break;
                        }
                    }

                    if (!placed)
                        slots.Add(new List<ComparisonSetFile> { file });
                }

                foreach (var slot in slots)
                {
                    sets.Add(new ComparisonSet
                    {
                        SetNumber = setNumber++,
                        RecordingDate = dateGroup.Key,
                        Files = slot
                    });
                }
            }

            return sets;
        }

        private static bool _canAddToSlot(List<ComparisonSetFile> slot, SessionFileType fileType)
        {
            // A type outside the three cases never fits an existing set, so such a file gets a set
            // of its own.
            return fileType switch
            {
                SessionFileType.Eo => slot.All(f => f.FileType != SessionFileType.Eo),
                SessionFileType.Ec => slot.All(f => f.FileType != SessionFileType.Ec),
                SessionFileType.Erp => slot.All(f => f.FileType != SessionFileType.Erp),
                _ => false
            };
        }

        private IEnumerable<ComparisonSetFile> _readNfxFiles(string[] nfxFiles)
        {
            // One adapter is reused for every file and is reloaded per path.
            var adapter = new NFXDocumentAdapter(new Zalbezo.Common.Services.DSP.ADSPService());

            foreach (var filePath in nfxFiles)
            {
                DateTime recordingDate;
                SessionFileType fileType;
                // Stays null unless the document read succeeded far enough to get the age.
                int? patientAge = null;

                try
                {
                    adapter.FromNFXDocumentFilePath(filePath);
                    var info = adapter.GetRecordingInformation();
                    recordingDate = info.RecordingTime;
                    patientAge = adapter.PatientAgeAtRecording;

                    // Readable files with any other condition are skipped entirely. Unreadable
                    // files are still kept, with an inferred type.
                    if (info.ConditionType != Nordenix.CoreUtils.NFFile.EvaluatedCondition.EyesOpen && info.ConditionType != Nordenix.CoreUtils.NFFile.EvaluatedCondition.EyesClosed)
                        continue;

                    fileType = info.ConditionType == Nordenix.CoreUtils.NFFile.EvaluatedCondition.EyesClosed
                        ? SessionFileType.Ec
                        : SessionFileType.Eo;
                }
                catch
                {
                    // The fallback uses the creation time and a type guessed from the file name.
                    recordingDate = File.GetCreationTime(filePath);
                    fileType = _inferNfxTypeFromFileName(filePath);
                }

                yield return new ComparisonSetFile
                {
                    FilePath = filePath,
                    FileType = fileType,
                    RecordingDate = recordingDate,
                    PatientAge = patientAge
                };
            }
        }

        private IEnumerable<ComparisonSetFile> _readErpFiles(string[] erpFiles)
        {
            // The ERP controller works in a fresh temporary folder. The finally block deletes it
            // when enumeration completes or the iterator is disposed.
            var tempFolder = Directory.CreateTempSubdirectory().FullName;
            try
            {
                var erpController = new ERPDataController(tempFolder);
                // Declared once for all files. A file whose session data is null or fails to open
                // reports the age from the last file that provided one.
                int? erpAge = null;

                foreach (var filePath in erpFiles)
                {
                    DateTime recordingDate;
                    // Created per file, so a file that fails to read gets an empty list.
                    var erpTaskConfigurations = new List<ErpTaskConfiguration>();
                    try
                    {
                        var sessionData = erpController.OpenERPData(filePath);
                        if (sessionData != null)
                        {
                            erpAge = sessionData.PatientAgeAtRecording;

                            var audioSummary = sessionData.AudioTaskSummary;
                            if (audioSummary != null)
                                erpTaskConfigurations.Add(new ErpTaskConfiguration(
                                    ERPTaskType.Audio, audioSummary.GetTaskScheme(), audioSummary.RecordedOn));

                            var visualSummary = sessionData.VisualTaskSummary;
                            if (visualSummary != null)
                                erpTaskConfigurations.Add(new ErpTaskConfiguration(
                                    ERPTaskType.Visual, visualSummary.GetTaskScheme(), visualSummary.RecordedOn));

                            var mixedSummary = sessionData.MixedTaskSummary;
                            if (mixedSummary != null)
                                erpTaskConfigurations.Add(new ErpTaskConfiguration(
                                    ERPTaskType.Mixed, mixedSummary.GetTaskScheme(), mixedSummary.RecordedOn));
                        }
                        // A null sessionData makes this call throw. The catch then falls back to
                        // the file's creation time.
                        recordingDate = _getErpRecordingDate(sessionData);
                    }
                    catch
                    {
                        recordingDate = File.GetCreationTime(filePath);
                    }

                    yield return new ComparisonSetFile
                    {
                        FilePath = filePath,
                        FileType = SessionFileType.Erp,
                        ERPTaskConfigurations = erpTaskConfigurations,
                        RecordingDate = recordingDate,
                        PatientAge = erpAge
                    };
                }
            }
            finally
            {
                if (Directory.Exists(tempFolder))
                {
                    // Cleanup errors are ignored so that they do not replace the scan result.
                    try { Directory.Delete(tempFolder, true); } catch { }
                }
            }
        }

        private static SessionFileType _inferNfxTypeFromFileName(string filePath)
        {
            // Matching is on substrings of the uppercased name, so any name containing EC, even
            // RECORD, counts as eyes closed. Every other name defaults to EO.
            var name = Path.GetFileNameWithoutExtension(filePath).ToUpperInvariant();
            if (name.Contains("EC") || name.Contains("EYESCLOSED") || name.Contains("EYES_CLOSED"))
                return SessionFileType.Ec;
            return SessionFileType.Eo;
        }

        /// <summary>
        /// Visual takes priority, then audio, then mixed. With no summaries the date is
        /// DateTime.MinValue, which groups into the earliest day.
        /// </summary>
        private static DateTime _getErpRecordingDate(SessionData sessionData)
        {
            if (sessionData.VisualTaskSummary != null) return sessionData.VisualTaskSummary.RecordedOn;
            if (sessionData.AudioTaskSummary != null) return sessionData.AudioTaskSummary.RecordedOn;
            if (sessionData.MixedTaskSummary != null) return sessionData.MixedTaskSummary.RecordedOn;
            return DateTime.MinValue;
        }
    }
}
