/*
 * Manages a separate desktop app: it finds the executable among fixed locations under the local
 * app-data folder, checks for the process by name, downloads and runs the installer, and launches
 * the app. DownloadInstallAndLaunchAsync chains these steps in order. It downloads to a unique
 * temp path, runs the installer silently, confirms an executable now exists, then launches while
 * allowing for the installer having started the app itself, and finally deletes the installer. The
 * launch and full-install paths report failures as result objects rather than exceptions. The
 * second constructor lets the app-data folder, HTTP handler and installer URL be injected.
 */
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using Zalbezo.Common.DataTypes.Results;


namespace Nordenix.Suite.WPF.Services
{
    /// <summary>
    /// Installs, launches and monitors the standalone MindSyncLight Connect desktop
    /// application (<c>MindSyncLight-Connect.exe</c>).
    /// </summary>
    public class MindSyncLightConnectService
    {
        public const string AppName = "MindSyncLight-Connect";
        public const string DisplayName = "MindSyncLight Connect";
        public const string ProcessName = "MindSyncLight-Connect";
        public const string ExeName = AppName + ".exe";
        public const string LauncherExeName = "MindSyncLight Connect.exe";

        public const string InstallerUrl =
            "https://downloads.example/mindsynclightreleases/" +
            "MindSyncLight-Connect-mindsynclight-win-x64-Setup.exe";

        public const string InstallerArguments = "--silent";

        /// <summary>
        /// Root for every candidate executable path; the parameterless constructor uses the user's
        /// local app-data folder.
        /// </summary>
        private readonly string _localAppData;
        private readonly string _installerUrl;
        /// <summary>
        /// Optional handler; when given, HttpClient is built over it without disposing it, so it
        /// outlives each download.
        /// </summary>
        private readonly HttpMessageHandler? _httpMessageHandler;

        /// <summary>
        /// How long LaunchAsync polls for the process after starting it, or after finding it
        /// already started.
        /// </summary>
        public TimeSpan LaunchTimeout { get; set; } = TimeSpan.FromSeconds(10);
        /// <summary>
        /// How long LaunchAsync first waits for a copy started by the installer before starting its
        /// own.
        /// </summary>
        public TimeSpan StartedByInstallerTimeout { get; set; } = TimeSpan.FromSeconds(3);

        public MindSyncLightConnectService()
            : this(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData))
        {
        }

        public MindSyncLightConnectService(
            string localAppData,
            HttpMessageHandler? httpMessageHandler = null,
            string installerUrl = InstallerUrl)
        {
            _localAppData = localAppData;
            _httpMessageHandler = httpMessageHandler;
            _installerUrl = installerUrl;
        }

        /// <summary>
        /// Candidates are checked in this order, and the first one is the path named in the
        /// not-found message after install.
        /// </summary>
        public IReadOnlyList<string> CandidateExecutablePaths =>
        [
            Path.Combine(_localAppData, AppName, LauncherExeName),
            Path.Combine(_localAppData, AppName, ExeName),
            Path.Combine(_localAppData, AppName, "current", ExeName),
            Path.Combine(_localAppData, "Nordenix", AppName, ExeName)
        ];

        /// <summary>
        /// Returns the first existing candidate, or null when none exists; the file system is
        /// checked on every call and nothing is cached.
        /// </summary>
        public string? FindExecutable() => CandidateExecutablePaths.FirstOrDefault(File.Exists);

        public bool IsInstalled => FindExecutable() is not null;

        public virtual bool IsRunning()
        {
            // Matching is by process name without extension; the returned objects are disposed at
            // once, since only their count is used.
            var processes = Process.GetProcessesByName(ProcessName);
            foreach (var process in processes)
            {
                process.Dispose();
            }

            return processes.Length > 0;
        }

        public static string CreateInstallerPath()
        {
            var directory = Path.Combine(Path.GetTempPath(), "Nordenix");
            // The N-formatted Guid is 32 hex digits with no dashes, so each call yields a new file
            // name.
            return Path.Combine(directory, $"{AppName}-Setup-{Guid.NewGuid():N}.exe");
        }

        public async Task DownloadInstallerAsync(
            string destination,
            IProgress<double>? progress,
            CancellationToken cancellationToken)
        {
            // Creates the temp folder if needed, so the destination must include a directory part.
            Directory.CreateDirectory(Path.GetDirectoryName(destination)!);

            using var client = _httpMessageHandler is null
                ? new HttpClient()
                : new HttpClient(_httpMessageHandler, disposeHandler: false);
            try
            {
                // ResponseHeadersRead lets the body stream in chunks instead of being buffered
                // whole, which is what makes progress reporting possible.
                using var response = await client.GetAsync(
                    _installerUrl, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
                response.EnsureSuccessStatusCode();

                // A value of -1 marks an unknown length; then no progress is reported and no
                // completeness check is made.
                var totalBytes = response.Content.Headers.ContentLength ?? -1L;

                await using var contentStream = await response.Content.ReadAsStreamAsync(cancellationToken);
                await using var fileStream = new FileStream(
                    destination, FileMode.Create, FileAccess.Write, FileShare.None,
                    bufferSize: 81920, useAsync: true);

                var buffer = new byte[81920];
                long totalRead = 0;
                int bytesRead;
                while ((bytesRead = await contentStream.ReadAsync(buffer, cancellationToken)) > 0)
                {
                    await fileStream.WriteAsync(buffer.AsMemory(0, bytesRead), cancellationToken);
                    totalRead += bytesRead;
                    if (totalBytes > 0)
                    {
                        // Progress is a percentage: 40,960 of 163,840 bytes reports 25.0.
                        progress?.Report(totalRead * 100.0 / totalBytes);
                    }
                }

                // A body shorter or longer than the declared Content-Length counts as a failed
                // download.
                if (totalBytes > 0 && totalRead != totalBytes)
                {
                    throw new IOException(
                        $"The download of {AppName} was incomplete ({totalRead} of {totalBytes} bytes).");
                }
            }
            catch
            {
                // Any failure, including cancellation, removes the partial file before the
                // exception continues to the caller.
                TryDeleteFile(destination);
                throw;
            }
        }

        public async Task<int> RunInstallerAsync(
            string installerPath, string arguments = InstallerArguments)
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = installerPath,
                Arguments = arguments,
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(installerPath)!
            };

            // Process.Start returns null when no new process is created, and that case is turned
            // into an exception.
            using var process = Process.Start(startInfo)
                ?? throw new InvalidOperationException(
                    $"The {AppName} installer could not be started.");
            // Waits for the installer to exit and returns its exit code, which is not interpreted
            // here.
            await process.WaitForExitAsync();
            return process.ExitCode;
        }

        public async Task<DataResult<string>> LaunchAsync(bool waitForStartedByInstaller = false)
        {
            var result = new DataResult<string>();
            try
            {
                // The executable is looked up again on every launch.
                var executablePath = FindExecutable();
                if (executablePath is null)
                {
                    result.IsSuccessful = false;
                    result.Information = $"{AppName} is not installed.";
                    return result;
                }

                // The installer may relaunch the app itself once it finishes
                // updating; if that happens we should not open a second copy.
                if (!waitForStartedByInstaller || !await _waitUntilRunningAsync(StartedByInstallerTimeout))
                {
                    try
                    {
                        // The handle is disposed right away; disposing does not end the started
                        // process.
                        using var process = Process.Start(new ProcessStartInfo
                        {
                            FileName = executablePath,
                            WorkingDirectory = Path.GetDirectoryName(executablePath)!,
                            UseShellExecute = false
                        });
                    }
                    catch (Exception ex) when (ex is ArgumentException or FileNotFoundException or InvalidOperationException)
                    {
                        // Only argument, file-not-found and invalid-operation errors get this
                        // reinstall message; other errors reach the outer catch.
                        result.IsSuccessful = false;
                        result.Information = $"{AppName} could not be launched (possibly missing files or incompatible version). Please reinstall the application.";
                        result.Exception = ex;
                        return result;
                    }
                }

                // This runs both after starting the app and when the installer already started it,
                // so success always means the process was seen running.
                if (!await _waitUntilRunningAsync(LaunchTimeout))
                {
                    result.IsSuccessful = false;
                    result.Information = $"{AppName} was started but did not appear to launch.";
                    return result;
                }

                result.IsSuccessful = true;
                result.Information = $"{AppName} launched successfully.";
            }
            catch (Exception ex)
            {
                result.IsSuccessful = false;
                result.Information = ex.Message;
                result.Exception = ex;
            }

            return result;
        }

        public async Task<Result> DownloadInstallAndLaunchAsync(
            IProgress<double>? downloadProgress,
            Action? installStarted,
            CancellationToken cancellationToken)
        {
            var result = new Result();
            var installerPath = CreateInstallerPath();
            try
            {
                await DownloadInstallerAsync(installerPath, downloadProgress, cancellationToken);

                // Cancellation is checked once more after the download; once the installer starts,
                // it runs to completion regardless of the token.
                cancellationToken.ThrowIfCancellationRequested();
                installStarted?.Invoke();

                var exitCode = await RunInstallerAsync(installerPath);
                // Failure paths set only Information; IsSuccessful is copied from the launch
                // result only when the launch is reached.
                if (exitCode != 0)
                {
                    result.Information = $"The {AppName} installer failed (exit code {exitCode}).";
                    return result;
                }

                if (!IsInstalled)
                {
                    result.Information =
                        $"The {AppName} installer finished, but {AppName} was not found at " +
                        $"{CandidateExecutablePaths[0]}.";
                    return result;
                }

                var launchResult = await LaunchAsync(waitForStartedByInstaller: true);
                result.IsSuccessful = launchResult.IsSuccessful;
                result.Information = launchResult.Information;
                result.Exception = launchResult.Exception;
            }
            catch (OperationCanceledException ex) when (cancellationToken.IsCancellationRequested)
            {
                // The filter limits this message to cancellations from this token; other
                // OperationCanceledExceptions fall to the general catch.
                result.Information = "Download cancelled.";
                result.Exception = ex;
            }
            catch (Exception ex)
            {
                result.Information = ex.Message;
                result.Exception = ex;
            }
            finally
            {
                // This runs on every outcome, including after a failed download that already
                // removed the file, since a missing file counts as deleted.
                await _deleteInstallerAsync(installerPath);
            }

            return result;
        }

        /// <summary>
        /// Checks before the first delay and before each timeout test, so an already running
        /// process returns at once and even a zero timeout gets one check. Polling every 250 ms
        /// gives about 13 checks for a 3-second timeout.
        /// </summary>
        private async Task<bool> _waitUntilRunningAsync(TimeSpan timeout)
        {
            var stopwatch = Stopwatch.StartNew();
            while (true)
            {
                if (IsRunning())
                {
                    return true;
                }

                if (stopwatch.Elapsed >= timeout)
                {
                    return false;
                }

                await Task.Delay(250);
            }
        }

        private static async Task _deleteInstallerAsync(string installerPath)
        {
            // The installer/updater process may still hold a lock on the file for
            // a moment after it exits; retry briefly before giving up.
            for (var attempt = 0; attempt < 10; attempt++)
            {
                // Gives up silently after 10 failed attempts, about 5 seconds of waiting, and
                // leaves the file behind.
                if (TryDeleteFile(installerPath))
                {
                    return;
                }

                await Task.Delay(500);
            }
        }

        private static bool TryDeleteFile(string path)
        {
            try
            {
                // A missing file counts as success; only IO and access errors return false, and
                // any other exception propagates.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                return true;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
