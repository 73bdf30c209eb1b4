/*
 * Saves and opens ERP session documents. Each is a zip archive holding SessionData.xml and
 * per-task trial data files, with task videos stored beside the archive and referenced by paths
 * relative to its folder. SaveERPData places the videos by copy or move and rewrites their paths
 * in sessionData. It then serializes sessionData into the temp folder and zips it together with
 * the eligible trial files. OpenERPData clears both temp folders, extracts the archive,
 * deserializes and upgrades the session, and resolves video paths. It also migrates old filter
 * settings when needed, then moves the extracted files into the temp folder. Both operations share
 * one XmlSerializer built in the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.DataTypes.Results;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.Models.Enums;

namespace Nordenix.CoreUtils.ERPProcessing
{
    public abstract class ErpDocumentControllerBase
    {
        /// <summary>
        /// Created once per controller. A construction failure is printed to the console and
        /// rethrown, so no controller exists without a serializer.
        /// </summary>
        private readonly XmlSerializer _serializer;

        public ErpDocumentControllerBase()
        {
            try
            {
                _serializer = new XmlSerializer(typeof(SessionData));
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }
        /// <summary>
        /// Mutates sessionData's video paths and save statuses and returns only the failed video
        /// steps, each tagged with its task. An empty list means every video step succeeded. The
        /// archive is written even when video steps fail.
        /// </summary>
        protected List<Result> SaveERPData(bool copyVideos, string filePath, SessionData sessionData, string tempFolder, string audioTaskFilePath, string visualTaskFilePath, string mixedTaskFilePath)
        {
            List<Result> results = new List<Result>();
            // A task's trial file is zipped only if the task ran with a licence and the file
            // exists. These flags are decided before any video work.
            bool saveAudioTaskTrialData = sessionData.AudioTaskStatus != TaskRunStatus.NotCarriedOut
                && sessionData.AudioTaskStatus != TaskRunStatus.CarriedOutWithoutLicence && File.Exists(audioTaskFilePath);
            bool saveVisualTaskTrialData = sessionData.VisualTaskStatus != TaskRunStatus.NotCarriedOut
                && sessionData.VisualTaskStatus != TaskRunStatus.CarriedOutWithoutLicence && File.Exists(visualTaskFilePath);
            bool saveMixedTaskTrialData = sessionData.MixedTaskStatus != TaskRunStatus.NotCarriedOut
                && sessionData.MixedTaskStatus != TaskRunStatus.CarriedOutWithoutLicence && File.Exists(mixedTaskFilePath);
            // When copying, every video whose status is not Empty is copied, including already
            // saved ones. When not copying, only New videos are moved and LoadedUpdated ones are
            // just re-pathed.
            if (copyVideos)
            {
                bool saveAudioTaskTrialVideo = sessionData.AudioTaskSummary != null && sessionData.AudioTaskSummary.VideoSaveStatus != ERPSaveStatus.Empty;
                bool saveVisualTaskTrialVideo = sessionData.VisualTaskSummary != null && sessionData.VisualTaskSummary.VideoSaveStatus != ERPSaveStatus.Empty;
                bool saveMixedTaskTrialVideo = sessionData.MixedTaskSummary != null && sessionData.MixedTaskSummary.VideoSaveStatus != ERPSaveStatus.Empty;
                if (saveAudioTaskTrialVideo)
                {
                    DataResult<string> result = _copyVideoToERPFolderAndGetRelativePath(filePath, sessionData.AudioTaskSummary.VideoPath);
                    if (result.IsSuccessful)
                    {
                        sessionData.AudioTaskSummary.VideoPath = result.Data;
                        sessionData.AudioTaskSummary.VideoSaveStatus = ERPSaveStatus.LoadedNotUpdated;
                    }
                    else
                    {
                        // The Information text lets the caller tell which task's video failed.
                        result.Information = "Audio Task";
                        results.Add(result);
                    }
                }
                if (saveVisualTaskTrialVideo)
                {
                    DataResult<string> result = _copyVideoToERPFolderAndGetRelativePath(filePath, sessionData.VisualTaskSummary.VideoPath);
                    if (result.IsSuccessful)
                    {
                        sessionData.VisualTaskSummary.VideoPath = result.Data;
                        sessionData.VisualTaskSummary.VideoSaveStatus = ERPSaveStatus.LoadedNotUpdated;
                    }
                    else
                    {
                        result.Information = "Video Task";
                        results.Add(result);
                    }
                }
                if (saveMixedTaskTrialVideo)
                {
                    DataResult<string> result = _copyVideoToERPFolderAndGetRelativePath(filePath, sessionData.MixedTaskSummary.VideoPath);
                    if (result.IsSuccessful)
                    {
                        sessionData.MixedTaskSummary.VideoPath = result.Data;
                        sessionData.MixedTaskSummary.VideoSaveStatus = ERPSaveStatus.LoadedNotUpdated;
                    }
                    else
                    {
                        result.Information = "Audio/Video Task";
                        results.Add(result);
                    }
                }
            }
            else
            {
                // A successful move sets the status to LoadedNotUpdated, so the re-path step below
                // does not touch a video that was just moved.
                bool moveAudioTaskTrialVideo = sessionData.AudioTaskSummary?.VideoSaveStatus == ERPSaveStatus.New;
                bool moveVisualTaskTrialVideo = sessionData.VisualTaskSummary?.VideoSaveStatus == ERPSaveStatus.New;
                bool moveMixedTaskTrialVideo = sessionData.MixedTaskSummary?.VideoSaveStatus == ERPSaveStatus.New;
                if (moveAudioTaskTrialVideo)
                {
                    DataResult<string> result = _moveVideoToERPFolderAndGetRelativePath(filePath, sessionData.AudioTaskSummary.VideoPath, "Aud");
                    if (result.IsSuccessful)
                    {
                        sessionData.AudioTaskSummary.VideoPath = result.Data;
                        sessionData.AudioTaskSummary.VideoSaveStatus = ERPSaveStatus.LoadedNotUpdated;
                    }
                    else
                    {
                        result.Information = "Audio Task";
                        results.Add(result);
                    }
                }
                if (moveVisualTaskTrialVideo)
                {
                    DataResult<string> result = _moveVideoToERPFolderAndGetRelativePath(filePath, sessionData.VisualTaskSummary.VideoPath, "Vis");
                    if (result.IsSuccessful)
                    {
                        sessionData.VisualTaskSummary.VideoPath = result.Data;
                        sessionData.VisualTaskSummary.VideoSaveStatus = ERPSaveStatus.LoadedNotUpdated;
                    }
                    else
                    {
                        result.Information = "Video Task";
                        results.Add(result);
                    }
                }
                if (moveMixedTaskTrialVideo)
                {
                    DataResult<string> result = _moveVideoToERPFolderAndGetRelativePath(filePath, sessionData.MixedTaskSummary.VideoPath, "Mix");
                    if (result.IsSuccessful)
                    {
                        sessionData.MixedTaskSummary.VideoPath = result.Data;
                        sessionData.MixedTaskSummary.VideoSaveStatus = ERPSaveStatus.LoadedNotUpdated;
                    }
                    else
                    {
                        result.Information = "Audio/Video Task";
                        results.Add(result);
                    }
                }

                // LoadedUpdated videos stay where they are. Only their path is rewritten relative
                // to the archive's folder.
                bool updateAudioTaskTrialVideo = sessionData.AudioTaskSummary?.VideoSaveStatus == ERPSaveStatus.LoadedUpdated;
                bool updateVisualTaskTrialVideo = sessionData.VisualTaskSummary?.VideoSaveStatus == ERPSaveStatus.LoadedUpdated;
                bool updateMixedTaskTrialVideo = sessionData.MixedTaskSummary?.VideoSaveStatus == ERPSaveStatus.LoadedUpdated;
                if (updateAudioTaskTrialVideo)
                {
                    string path = FilePathHelper.GetRelativePath(Directory.GetParent(filePath).FullName, sessionData.AudioTaskSummary.VideoPath);
                    sessionData.AudioTaskSummary.VideoPath = path;
                    sessionData.AudioTaskSummary.VideoSaveStatus = ERPSaveStatus.LoadedNotUpdated;
                }
                if (updateVisualTaskTrialVideo)
                {
                    string path = FilePathHelper.GetRelativePath(Directory.GetParent(filePath).FullName, sessionData.VisualTaskSummary.VideoPath);
                    sessionData.VisualTaskSummary.VideoPath = path;
                    sessionData.VisualTaskSummary.VideoSaveStatus = ERPSaveStatus.LoadedNotUpdated;
                }
                if (updateMixedTaskTrialVideo)
                {
                    string path = FilePathHelper.GetRelativePath(Directory.GetParent(filePath).FullName, sessionData.MixedTaskSummary.VideoPath);
                    sessionData.MixedTaskSummary.VideoPath = path;
                    sessionData.MixedTaskSummary.VideoSaveStatus = ERPSaveStatus.LoadedNotUpdated;
                }
            }
            // The file name must stay SessionData.xml, because OpenERPData reads that exact entry
            // back.
            var sessionDataFilePath = Path.Combine(tempFolder, "SessionData.xml");
            FileStream fileStream = File.Create(sessionDataFilePath);
            _serializer.Serialize(fileStream, sessionData);
            fileStream.Close();
            // File.Create overwrites any existing archive at filePath. Level 9 is maximum
            // compression.
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(filePath)))
            {
                zip.SetLevel(9);
                // Entries are named by file name only, so the archive is flat.
                _addFileToZip(zip, sessionDataFilePath);
                if (saveAudioTaskTrialData)
                {
                    _addFileToZip(zip, audioTaskFilePath);
                }
                if (saveVisualTaskTrialData)
                {
                    _addFileToZip(zip, visualTaskFilePath);
                }
                if (saveMixedTaskTrialData)
                {
                    _addFileToZip(zip, mixedTaskFilePath);
                }

                // Finish writes the zip's central directory. Without it the archive cannot be
                // read.
                zip.Finish();
                zip.Close();
                return results;
            }
        }

        /// <summary>
        /// Moves the video into the archive's folder with a new name. For archive S01.erp, video
        /// clip.mp4 and tag Aud, the new name is S01_Aud_clip.mp4. Returns the relative path, or
        /// captures the exception instead of throwing.
        /// </summary>
        private DataResult<string> _moveVideoToERPFolderAndGetRelativePath(string erpFilePath, string videoPath, string taskType)
        {
            DataResult<string> result = new DataResult<string>();
            try
            {
                string erpDirectory = Directory.GetParent(erpFilePath).FullName;
                string modifiedFileName = Path.GetFileNameWithoutExtension(erpFilePath) + "_" + taskType + "_" + Path.GetFileName(videoPath);
                string newVideoPath = Path.Combine(erpDirectory, modifiedFileName);
                File.Move(videoPath, newVideoPath);
                string relativePath = FilePathHelper.GetRelativePath(erpDirectory, newVideoPath);
                result.IsSuccessful = true;
                result.Data = relativePath;
            }
            catch (Exception ex)
            {
                result.IsSuccessful = false;
                result.Exception = ex;
            }

            return result;
        }


        /// <summary>
        /// Copies the video into the archive's folder under its own name. File.Copy without
        /// overwrite fails if that file already exists there, and the failure is returned instead
        /// of thrown.
        /// </summary>
        private DataResult<string> _copyVideoToERPFolderAndGetRelativePath(string erpFilePath, string videoPath)
        {
            DataResult<string> result = new DataResult<string>();
            try
            {
                string erpDirectory = Directory.GetParent(erpFilePath).FullName;
                string newVideoPath = Path.Combine(erpDirectory, Path.GetFileName(videoPath));
                File.Copy(videoPath, newVideoPath);
                string relativePath = FilePathHelper.GetRelativePath(erpDirectory, newVideoPath);
                result.IsSuccessful = true;
                result.Data = relativePath;
            }
            catch (Exception ex)
            {
                result.IsSuccessful = false;
                result.Exception = ex;
            }

            return result;
        }

        /// <summary>
        /// Streams the file into a new entry stamped with the current time, 4 KB at a time. The
        /// final read returns 0, writes nothing and ends the loop.
        /// </summary>
        private void _addFileToZip(ZipOutputStream zip, string filePath)
        {
            byte[] buffer = new byte[4096];
            ZipEntry entry = new ZipEntry(Path.GetFileName(filePath)) { DateTime = DateTime.Now };
            zip.PutNextEntry(entry);
            using (FileStream fs = File.OpenRead(filePath))
            {
                int sourceBytes;
                do
                {
                    sourceBytes = fs.Read(buffer, 0, buffer.Length);
                    zip.Write(buffer, 0, sourceBytes);
                } while (sourceBytes > 0);
            }
        }

        /// <summary>
        /// True when any present task summary has no inner filter settings, which marks data saved
        /// before those settings were stored.
        /// </summary>
        private bool _needsFilterSettingUpdate(SessionData sessionData)
        {
            return (sessionData.AudioTaskSummary != null && sessionData.AudioTaskSummary.FilterSettings.FilterSettings == null) ||
                   (sessionData.VisualTaskSummary != null && sessionData.VisualTaskSummary.FilterSettings.FilterSettings == null) ||
                   (sessionData.MixedTaskSummary != null && sessionData.MixedTaskSummary.FilterSettings.FilterSettings == null);
        }


        /// <summary>
        /// Both folders must exist. The message gathers one note per task video that could not be
        /// found and stays empty otherwise.
        /// </summary>
        protected SessionData OpenERPData(string filePath, string tempFolder, string appTempUnzipFolder, out string message)
        {
            message = string.Empty;
            DirectoryInfo tempZip = new DirectoryInfo(tempFolder);
            // Files in the temp folder that cannot be deleted are ignored. Same-named files are
            // removed again before the final move.
            foreach (FileInfo file in tempZip.GetFiles())
            {
                try
                {
                    file.Delete();
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            var zipDirInfo = new DirectoryInfo(appTempUnzipFolder);
            // Unlike the temp folder, a failed delete here aborts the open.
            foreach (FileInfo file in zipDirInfo.GetFiles())
            {
                file.Delete();
            }

            try
            {
                // FastZip is tried first. On any exception the archive is read again with
                // ZipStorer, and only if that also fails is the file reported as corrupt.
                var fz = new FastZip();
                fz.ExtractZip(filePath, appTempUnzipFolder, null);
            }
            catch (Exception)
            {
                try
                {
                    using ZipStorer zip = ZipStorer.Open(filePath, FileAccess.Read);
                    var dir = zip.ReadCentralDir(false);
                    string unzipRoot = Path.GetFullPath(appTempUnzipFolder);
                    // A trailing separator stops a sibling folder such as unzip2 from passing the
                    // prefix test for unzip.
                    if (!unzipRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        unzipRoot += Path.DirectorySeparatorChar;
                    }
                    foreach (var t in dir)
                    {
                        var fullPath = Path.GetFullPath(Path.Combine(appTempUnzipFolder, t.FilenameInZip));
                        // Entries whose resolved path falls outside the unzip folder, such as
                        // ..\x.txt, are skipped.
                        if (!fullPath.StartsWith(unzipRoot, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        zip.ExtractFile(t, fullPath);
                    }
                }
                catch (Exception ex)
                {
                    throw new FormatException("Could not open ERP file. ERP file seems to be corrupt.", ex);
                }
            }

            // The raw XML text is kept because the filter migration below reparses it.
            string xml = File.ReadAllText(Path.Combine(appTempUnzipFolder, "SessionData.xml"));
            SessionData sessionData;
            using (StringReader stringReader = new StringReader(xml))
            {
                sessionData = (SessionData)_serializer.Deserialize(stringReader);

                // The legacy upgrade runs before video resolution and filter migration, so both
                // work on the upgraded data.
                sessionData.UpgradeFromLegacyData();
            }

            if (sessionData != null)
            {
                // A task whose video cannot be found gets an empty video path and
                // CarriedOutNotSaved status, and its note is added to the message.
                if (sessionData.AudioTaskSummary != null && !string.IsNullOrEmpty(sessionData.AudioTaskSummary.VideoPath))
                {
                    Tuple<string, string> videoInfo = _getVideoPath(filePath, sessionData.AudioTaskSummary.VideoPath);
                    sessionData.AudioTaskSummary.VideoPath = videoInfo.Item1;
                    if (!string.IsNullOrEmpty(videoInfo.Item2)) sessionData.AudioTaskStatus = TaskRunStatus.CarriedOutNotSaved;
                    message += videoInfo.Item2;
                }
                if (sessionData.VisualTaskSummary != null && !string.IsNullOrEmpty(sessionData.VisualTaskSummary.VideoPath))
                {
                    Tuple<string, string> videoInfo = _getVideoPath(filePath, sessionData.VisualTaskSummary.VideoPath);
                    sessionData.VisualTaskSummary.VideoPath = videoInfo.Item1;
                    if (!string.IsNullOrEmpty(videoInfo.Item2)) sessionData.VisualTaskStatus = TaskRunStatus.CarriedOutNotSaved;
                    message += videoInfo.Item2;
                }
                if (sessionData.MixedTaskSummary != null && !string.IsNullOrEmpty(sessionData.MixedTaskSummary.VideoPath))
                {
                    Tuple<string, string> videoInfo = _getVideoPath(filePath, sessionData.MixedTaskSummary.VideoPath);
                    sessionData.MixedTaskSummary.VideoPath = videoInfo.Item1;
                    if (!string.IsNullOrEmpty(videoInfo.Item2)) sessionData.MixedTaskStatus = TaskRunStatus.CarriedOutNotSaved;
                    message += videoInfo.Item2;
                }

                // Old summary elements are found by name in the raw XML and passed to their task
                // summaries. SessionData.xml is then rewritten so the copy moved into the temp
                // folder holds the migrated settings.
                if (sessionData.IsFilteredRecording && _needsFilterSettingUpdate(sessionData))
                {
                    XDocument newDoc = XDocument.Parse(xml);
                    XElement sessionXml = newDoc.Elements().ToList()[0];
                    foreach (XElement rootXml in sessionXml.Elements())
                    {
                        switch (rootXml.Name.ToString())
                        {
                            case "AudioTaskSummary":
                                sessionData.AudioTaskSummary.ExtractFilterPackIIRSettingsFromOldXML(rootXml);
                                break;
                            case "VisualTaskSummary":
                                sessionData.VisualTaskSummary.ExtractFilterPackIIRSettingsFromOldXML(rootXml);
                                break;
                            case "MixedTaskSummary":
                                sessionData.MixedTaskSummary.ExtractFilterPackIIRSettingsFromOldXML(rootXml);
                                break;
                            default: break;
                        }
                    }
                    FileStream fileStream = File.Create(Path.Combine(appTempUnzipFolder, "SessionData.xml"));
                    _serializer.Serialize(fileStream, sessionData);
                    fileStream.Close();

                }
            }

            // Only top-level files are moved. A same-named file already in the temp folder is
            // replaced.
            foreach (FileInfo file in zipDirInfo.GetFiles())
            {
                string destPath = Path.Combine(tempFolder, file.Name);
                if (File.Exists(destPath))
                {
                    File.Delete(destPath);
                }
                file.MoveTo(destPath);
            }
            return sessionData;
        }

        /// <summary>
        /// Returns the resolved path and a message. A relative path is read from the archive's
        /// folder, as saving stores it. A missing video is looked for by file name in the
        /// archive's folder; if absent there too, the path becomes empty and the message explains
        /// why.
        /// </summary>
        private Tuple<string, string> _getVideoPath(string filePath, string videoPath)
        {
            string message = string.Empty;
            string storedVideoPath = FilePathHelper.GetAbsolutePath(Directory.GetParent(filePath).FullName, videoPath);
            if (File.Exists(storedVideoPath))
            {
                videoPath = storedVideoPath;
            }
            else
            {
                // For example, a stored D:\old\S01_Aud_clip.mp4 that no longer exists is looked
                // for as S01_Aud_clip.mp4 in the archive's folder.
                string justFileName = Path.GetFileName(videoPath);
                string possibleVideoPath = Path.Combine(Directory.GetParent(filePath).FullName, justFileName);
                if (File.Exists(possibleVideoPath))
                {
                    videoPath = possibleVideoPath;
                }
                else
                {
                    videoPath = string.Empty;
                    message += justFileName + " video not found in the original and the recording folder. Video won't be available and i have removed it. ";
                }
            }
            return new Tuple<string, string>(videoPath, message);
        }
    }
}
