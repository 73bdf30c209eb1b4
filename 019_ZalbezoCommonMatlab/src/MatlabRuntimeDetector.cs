/*
 * Finds the install root of MATLAB Runtime R2024a or R2026a. On Windows it reads registry keys; on
 * macOS it tries environment variables, usual install folders and then Spotlight. Every candidate
 * must pass IsValidRuntimeRoot: its VersionInfo.xml must match the release and the core runtime
 * library must exist. Nothing is cached, so each property or Find call runs the whole search
 * again, and any other OS throws PlatformNotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Versioning;
using Microsoft.Win32;
using Directory = System.IO.Directory;
using File = System.IO.File;
using Path = System.IO.Path;

namespace Zalbezo.Common.Matlab;

public static class MatlabRuntimeDetector
{
    /// <summary>
    /// Describes one runtime release: the release name and dotted version used in registry keys,
    /// folder names and the XML check, plus the core library file names for Windows and macOS.
    /// </summary>
    private record RuntimeVersion(
        string Release, // "R2026a"
        string Version, // "26.1"
        string WinDll, // mclmcrrt26_1.dll
        string MacDylib // libmwmclmcrrt.26.1.dylib
    );

    private static readonly RuntimeVersion Version2024A = new("R2024a", "24.1", "mclmcrrt24_1.dll",
        "libmwmclmcrrt.24.1.dylib");

    private static readonly RuntimeVersion Version2026A = new("R2026a", "26.1", "mclmcrrt26_1.dll",
        "libmwmclmcrrt.26.1.dylib");

    /// <summary>
    /// Short-circuits, so the R2026a search only runs when R2024a is not found; on an unsupported
    /// OS this throws rather than returning false.
    /// </summary>
    public static bool Is2024AOr2026AInstalled => FindRuntime2024A() != null || FindRuntime2026A() != null;

    /// <summary>
    /// Exact negation of Is2024AOr2026AInstalled; both searches run whenever R2024a is absent.
    /// </summary>
    public static bool MatlabMissing => FindRuntime2024A() == null && FindRuntime2026A() == null;

    public static string? FindRuntime2024A() => FindRuntime(Version2024A);

    public static string? FindRuntime2026A() => FindRuntime(Version2026A);

    private static string? FindRuntime(RuntimeVersion ver)
    {
        if (OperatingSystem.IsWindows()) return FindOnWindows(ver);
        if (OperatingSystem.IsMacOS()) return FindOnMac(ver);
        throw new PlatformNotSupportedException();
    }

    [SupportedOSPlatform("windows")]
    private static string? FindOnWindows(RuntimeVersion ver)
    {
        // The 64-bit registry view is opened explicitly so a 32-bit process still reads the 64-bit
        // MathWorks keys.
        var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

        // --- Standalone MATLAB Runtime ---
        var runtimeKey = hklm.OpenSubKey($@"SOFTWARE\MathWorks\MATLAB Runtime\{ver.Version}");
        // A missing key or a non-string MATLABROOT value skips this source.
        if (runtimeKey?.GetValue("MATLABROOT") is string runtimeRoot)
            if (IsValidRuntimeRoot(runtimeRoot, ver))
                return runtimeRoot;

        // --- Full MATLAB installation? ---------------------
        var fullKey = hklm.OpenSubKey($@"SOFTWARE\MathWorks\MATLAB\{ver.Version}");
        // A full MATLAB installation of the same version is accepted as a runtime root when it
        // passes the same validation.
        if (fullKey?.GetValue("MATLABROOT") is string fullRoot)
            if (IsValidRuntimeRoot(fullRoot, ver))
                return fullRoot;

        return null;
    }

    private static string? FindOnMac(RuntimeVersion ver)
    {
        // 1) Preferred: respekt vom Nutzer gesetzter Variable
        var candidates = new List<string>();
        // Insertion order sets priority: the environment variable first, then DYLD_LIBRARY_PATH
        // entries, then fixed paths.
        var envRoot = Environment.GetEnvironmentVariable("MATLAB_RUNTIME_ROOT");
        if (!string.IsNullOrEmpty(envRoot)) candidates.Add(envRoot);

        //Wenn DYLD_LIBRARY_PATH gesetzt ist, ist davon auszugehen,
        //dass die Runtime bereits bekannt ist
        foreach (string libDir in (Environment.GetEnvironmentVariable("DYLD_LIBRARY_PATH") ?? "").Split(':',
                     StringSplitOptions.RemoveEmptyEntries))
        {
            // z.B. <root>/bin/maca64 oder <root>/runtime/maca64
            var parent = Path.GetFullPath(Path.Combine(libDir, "..", ".."));
            // Going up two levels maps, for example, /opt/R2026a/runtime/maca64 to /opt/R2026a.
            candidates.Add(parent);
        }

        // 2) Typische Installations-Pfade auf Mac checken
        var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        candidates.Add($"/Applications/MATLAB/MATLAB_Runtime/{ver.Release}");
        candidates.Add($"{home}/Applications/MATLAB/MATLAB_Runtime/{ver.Release}");
        candidates.Add($"/Applications/MATLAB_{ver.Release}.app");
        candidates.Add($"{home}/Applications/MATLAB_{ver.Release}.app");

        // Only existing directories are checked, and the first valid candidate in list order wins.
        foreach (var candidate in candidates.Where(Directory.Exists)) //Erster gültiger Kandidat ist der Treffer
            if (IsValidRuntimeRoot(candidate, ver))
                return candidate;

        // 3) Spotlight-Index (mdfind)
        foreach (var path in SpotlightFind("VersionInfo.xml"))
        {
            // Spotlight can report VersionInfo.xml from any release or unrelated app, so each
            // parent folder is validated before use.
            var root = Path.GetDirectoryName(path)!;
            if (IsValidRuntimeRoot(root, ver))
                return root;
        }

        return null;
    }

    /// Nutzt Spotlight, um nach dem Dateinamen (nicht Pfad) zu suchen
    private static IEnumerable<string> SpotlightFind(string fileName)
    {
        try
        {
            var psi = new ProcessStartInfo("mdfind")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            psi.ArgumentList.Add("-name");
            psi.ArgumentList.Add(fileName);
            using var p = Process.Start(psi)!;
            // Reading all output before waiting keeps a full output pipe from blocking the child
            // process.
            var output = p.StandardOutput.ReadToEnd();
            p.WaitForExit(5_000); // sollte nicht ewig hängen
            return output.Split('\n', StringSplitOptions.RemoveEmptyEntries);
        }
        catch
        {
            // Any failure, such as mdfind being unavailable, yields no results, and the macOS
            // search then returns null.
            return Array.Empty<string>();
        }
    }

    private static bool IsValidRuntimeRoot(string root, RuntimeVersion ver)
    {
        var versionInfoPath = Path.Combine(root, "VersionInfo.xml");
        if (!File.Exists(versionInfoPath)) return false;

        // Quick‑check: release‑ or version‑attribute matchen
        try
        {
            var doc = System.Xml.Linq.XDocument.Load(versionInfoPath);
            var rel = doc.Root?.Element("release")?.Value; // "R2026a"
            var version = doc.Root?.Element("version")?.Value; // "26.1.0.11711438"
            // Either a matching release element or a version starting with the dotted version (for
            // example "26.1.0.11711438" for "26.1") is enough.
            if (rel != ver.Release && version?.StartsWith(ver.Version) != true) return false;
        }
        catch
        {
            // An unreadable or malformed VersionInfo.xml rejects the root instead of propagating
            // the exception.
            return false;
        }

        // Runtime-Kernbibliothek muss vorhanden sein
        var requiredDll = OperatingSystem.IsWindows()
            ? new[]
            {
                Path.Combine(root, @"runtime\win64", ver.WinDll),
                Path.Combine(root, @"bin\win64", ver.WinDll)
            }
            : new[]
            {
                Path.Combine(root, @"runtime/maca64", ver.MacDylib),
                Path.Combine(root, @"bin/maca64", ver.MacDylib)
            };
        // The library may sit under either runtime or bin for the current OS, and either location
        // is accepted.
        return requiredDll.Any(File.Exists);
    }
}
