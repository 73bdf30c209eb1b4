/*
 * Compares a remote version number with the installed one and, after optional confirmation,
 * downloads the new content behind a cancellable progress popup. Both public methods share
 * _runUpdateAsync, which handles the version check, the prompt, the download to a temp file and
 * the user messages. Each public method passes it a callback that moves the file or extracts the
 * zip into place, then stores the version text. The message box service is resolved once in the
 * static constructor, so the Prism container must exist before the class is first used.
 */
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.Common.WPF.Controls.Popups;
using Zalbezo.Common.DataTypes.Enums;
using Prism.Ioc;
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Nordenix.Common.WPF.Helpers
{
    public static class DownloadHelper
    {
        private static readonly IMessageBoxService MessageBoxService;

        static DownloadHelper()
        {
            MessageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>();
        }

        public static async Task DownloadWithProgressAsync(
            string fileName,
            string versionUrl,
            string downloadUrl,
            string downloadFilePath,
            string versionFilePath,
            int currentVersion,
            bool askForDownload)
        {
            // Any existing target file is deleted first because the two-argument File.Move does
            // not overwrite. The version file is written only after the move succeeds.
            await _runUpdateAsync(fileName, versionUrl, downloadUrl, versionFilePath, currentVersion, askForDownload,
                async (downloadedPath, client, ct) =>
                {
                    if (File.Exists(downloadFilePath))
                        File.Delete(downloadFilePath);

                    File.Move(downloadedPath, downloadFilePath);
                    await SaveVersionAsync(client, versionUrl, versionFilePath);
                });
        }

        public static async Task<bool> DownloadAndExtractZipWithProgressAsync(
            string fileName,
            string versionUrl,
            string zipUrl,
            string extractFolderPath,
            string versionFilePath,
            int currentVersion,
            bool askForDownload)
        {
            bool updated = false;

            await _runUpdateAsync(fileName, versionUrl, zipUrl, versionFilePath, currentVersion, askForDownload,
                async (downloadedPath, client, ct) =>
                {
                    // The folder's contents are cleared but the folder itself is kept, so stale
                    // files from the previous version cannot survive the extraction.
                    if (Directory.Exists(extractFolderPath))
                    {
                        foreach (var f in Directory.GetFiles(extractFolderPath)) File.Delete(f);
                        foreach (var d in Directory.GetDirectories(extractFolderPath)) Directory.Delete(d, true);
                    }
                    else
                    {
                        Directory.CreateDirectory(extractFolderPath);
                    }

                    ZipFile.ExtractToDirectory(downloadedPath, extractFolderPath, true);
                    await SaveVersionAsync(client, versionUrl, versionFilePath);
                    // This flag is set only after extraction, so the result is false when no
                    // update was needed, the user declined or the download was cancelled. A failed
                    // version save does not clear it, because SaveVersionAsync swallows its
                    // errors.
                    updated = true;
                });

            return updated;
        }

        private static async Task _runUpdateAsync(
            string fileName,
            string versionUrl,
            string downloadUrl,
            string versionFilePath,
            int currentVersion,
            bool askForDownload,
            Func<string, HttpClient, CancellationToken, Task> postProcessAsync)
        {
            // Without connectivity the method returns silently. A failing version request below is
            // not caught and reaches the caller.
            if (!WebHelper.InternetAvailable()) return;

            string versionString;
            using (var client = new HttpClient())
            {
                versionString = await client.GetStringAsync(versionUrl);
            }

            if (!int.TryParse(versionString.Trim(), out var latestVersion))
                return;

            // Version 0 means not installed. Any number lower than the server's prompts an update,
            // for example installed 3 against server 5. An equal or newer local version leaves the
            // message empty and ends the check.
            string questionMsg = currentVersion == 0
                ? fileName + " is not installed. Do you want to download and install it now?"
                : currentVersion < latestVersion
                    ? "A new version of " + fileName + " is available. Do you want to download and install it now?"
                    : string.Empty;

            if (string.IsNullOrEmpty(questionMsg)) return;

            // With askForDownload false, the update proceeds without asking.
            if (askForDownload && MessageBoxService.ShowOkCancel(questionMsg, CustomDialogIcons.Question) != CustomDialogResults.OK)
                return;

            var cts = new CancellationTokenSource();
            var progressBar = new CircularProgressBarPopup("Downloading", "Downloading content...", true);
            progressBar.CancellationRequestedEvent += (s, e) => { cts.Cancel(); progressBar.StopProgress(); };

            Exception downloadException = null;
            bool updateSucceeded = false;
            // Download to a temp file first; the caller moves it into the real location inside postProcessAsync.
            // This way a failed / abandoned download never touches the existing install.
            var tempPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

            var downloadTask = Task.Run(async () =>
            {
                try
                {
                    using var client = new HttpClient();
                    // ResponseHeadersRead lets the body stream in chunks, so progress can be
                    // reported while the data arrives.
                    using var response = await client.GetAsync(downloadUrl, HttpCompletionOption.ResponseHeadersRead, cts.Token);
                    response.EnsureSuccessStatusCode();

                    long totalBytes = response.Content.Headers.ContentLength ?? -1L;
                    using (var contentStream = await response.Content.ReadAsStreamAsync(cts.Token))
                    using (var fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                    {
                        var buffer = new byte[8192];
                        long totalRead = 0;
                        int bytesRead;
                        while ((bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0)
                        {
                            await fileStream.WriteAsync(buffer, 0, bytesRead, cts.Token);
                            totalRead += bytesRead;
                            // Without a Content-Length header, totalBytes stays -1 and no progress
                            // is reported. Otherwise, 4096 bytes read out of 8192 gives 50.
                            if (totalBytes > 0)
                            {
                                int percent = (int)((double)totalRead / totalBytes * 100);
                                progressBar.SetProgress(percent);
                            }
                        }
                    }

                    // A cancellation requested after the last chunk still skips post-processing,
                    // so the existing install is left untouched.
                    if (cts.IsCancellationRequested) return;

                    await postProcessAsync(tempPath, client, cts.Token);
                    updateSucceeded = true;
                }
                catch (Exception e)
                {
                    downloadException = e;
                }
                finally
                {
                    // After a successful move the temp file no longer exists. After extraction or
                    // any failure it is removed here, and the popup is stopped in every case.
                    try { if (File.Exists(tempPath)) File.Delete(tempPath); } catch { /* best effort */ }
                    progressBar.StopProgress();
                }
            });

            progressBar.ShowProgress(true);
            await downloadTask;

            // Cancellation is checked before the stored exception, so the
            // OperationCanceledException thrown by a cancelled read ends as an information message
            // rather than being rethrown.
            if (cts.IsCancellationRequested)
            {
                MessageBoxService.ShowInformation("Download cancelled.");
            }
            else if (downloadException != null)
            {
                throw downloadException;
            }
            else if (!updateSucceeded)
            {
                MessageBoxService.ShowWarning("Download was not fully completed. Please restart the app and try again.");
            }
            else
            {
                MessageBoxService.ShowInformation("Download complete.");
            }
        }

        // Best effort: if the version fetch fails, the next launch simply checks for an update again.
        private static async Task SaveVersionAsync(HttpClient client, string versionUrl, string versionFilePath)
        {
            try
            {
                // The version text is fetched again and written verbatim, so the file holds
                // whatever the server returns at that moment, including any whitespace.
                var fetchedVersion = await client.GetStringAsync(versionUrl);
                File.WriteAllText(versionFilePath, fetchedVersion);
            }
            catch { }
        }
    }
}
