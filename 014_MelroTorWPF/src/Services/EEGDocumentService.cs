/*
 * After the base service opens a file, marks the application as opened by a recording and records
 * that file path as the current recording.
 */
namespace MelroTor.WPF.Services
{
    using Nordenix.Common.WPF.Services;
    using MelroTor.WPF.Helpers;

    public class EEGDocumentService : DocumentService
    {
        public override void OpenDocumentFromFile(string filePath, out string message)
        {
            base.OpenDocumentFromFile(filePath, out message);
            ApplicationHelper.OpenedByRecording = true;
            ApplicationHelper.SetCurrentRecordingFilePath(filePath);
        }
    }
}
