/*
 * Launches an executable hidden through cmd.exe, with its standard output and standard error
 * redirected to new log files in the temp folder. Before launching, it deletes earlier nf_*.log
 * files there. Start returns once cmd has been started and does not wait for the program to
 * finish.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Zalbezo.Common.WPF.Helpers;

public static class RedirectedProcessLauncher
{
    /// <summary>
    /// Deletes every nf_*.log file in the temp folder, including files from other launches. Files
    /// that cannot be deleted, such as ones still open for writing, are skipped without error.
    /// </summary>
    private static void CleanupOldLogFiles()
    {
        try
        {
            var tempPath = Path.GetTempPath();
            var oldFiles = Directory.GetFiles(tempPath, "nf_*.log");

            foreach (var file in oldFiles)
            {
                try
                {
                    File.Delete(file);
                }
                catch
                {
                    // Ignore errors - file might be in use
                }
            }
        }
        catch
        {
            // Ignore errors during cleanup
        }
    }

    public static string GetStdOutLogPath(string logName) =>
        Path.Combine(Path.GetTempPath(), $"nf_{logName}_stdout.log");

    public static string GetStdErrLogPath(string logName) =>
        Path.Combine(Path.GetTempPath(), $"nf_{logName}_stderr.log");

    public static void Start(string exePath, string arguments = "", string? logName = null)
    {
        CleanupOldLogFiles();

        var fullExePath = Path.GetFullPath(exePath);
        // Without a logName, the exe's file name without its extension is used, so tool.exe gives
        // "tool".
        logName ??= Path.GetFileNameWithoutExtension(fullExePath);
        // A millisecond timestamp plus a GUID makes each launch's log names distinct, giving names
        // such as nf_tool_<stamp>_<guid>_stdout.log.
        var logId = $"{logName}_{DateTime.Now:yyyyMMdd_HHmmss_fff}_{Guid.NewGuid():N}";
        var stdoutFile = Path.Combine(Path.GetTempPath(), $"nf_{logId}_stdout.log");
        var stderrFile = Path.Combine(Path.GetTempPath(), $"nf_{logId}_stderr.log");

        var argsSuffix = string.IsNullOrWhiteSpace(arguments) ? string.Empty : $" {arguments}";
        // The arguments follow the quoted exe path, and > and 2> send stdout and stderr to the two
        // files.
        var cmdLine = $"\"{fullExePath}\"{argsSuffix} > \"{stdoutFile}\" 2> \"{stderrFile}\"";

        // The whole line is wrapped in one more pair of quotes because cmd /c strips the outer
        // pair, which leaves the quotes around each path intact.
        var cmdStartInfo = new ProcessStartInfo
        {
            FileName = "cmd.exe",
            Arguments = $"/c \"{cmdLine}\"",
            UseShellExecute = false,
            CreateNoWindow = true,
        };

        var cmdProcess = Process.Start(cmdStartInfo);
        _ = cmdProcess?.HasExited;
    }
}
