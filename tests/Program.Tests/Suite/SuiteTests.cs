using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Nordenix.Suite.WPF.Helpers;
using Program.Tests.Engine;
using Velopack;
using Velopack.Locators;
using Xunit;
using Zalbezo.Common.WPF.Helpers;
using Zalbezo.CoreUtils.Matlab;

namespace Program.Tests.Suite
{
    /// <summary>
    /// The Suite's own jobs, through the classes that its main window and options call. They share the settings file,
    /// the PATH and the application settings, so they run apart from the other tests.
    /// </summary>
    [Collection("Licence settings")]
    public class SuiteTests
    {
        [Fact]
        public void LaunchingAProgramStartsItFromTheSuiteFolderWithItsOutputRedirectedToTheTempFolder()
        {
            // The Suite starts "MelroTor.exe" through cmd.exe; a cmd.exe on the PATH records its arguments.
            var bin = EngineKit.TempFolder();
            var recorded = Path.Combine(bin, "args.txt");
            var cmd = Path.Combine(bin, "cmd.exe");
            File.WriteAllText(cmd, $"#!/bin/sh\nprintf '%s\\n' \"$@\" > '{recorded}.part' && mv '{recorded}.part' '{recorded}'\n");
            File.SetUnixFileMode(cmd, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            var path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + path);
            try
            {
                RedirectedProcessLauncher.Start("MelroTor.exe", "", null);
                for (var i = 0; i < 100 && !File.Exists(recorded); i++)
                    Thread.Sleep(50);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }

            var args = File.ReadAllLines(recorded);
            Assert.Equal("/c", args[0]);
            // The quotes of the command line are taken off by the argument parser; what stays is the program in the
            // Suite's folder (App sets the current folder to it) and its redirected output.
            var exe = Path.Combine(Environment.CurrentDirectory, "MelroTor.exe");
            var log = Regex.Escape(Path.Combine(Path.GetTempPath(), "nf_MelroTor_"));
            Assert.Matches($"^{Regex.Escape(exe)} > {log}\\S+_stdout\\.log 2> {log}\\S+_stderr\\.log$", args[1]);
        }

        [Fact]
        public async Task TheUpdateCheckFindsANewerReleaseInTheLocalFeedAndNoneWhenItHoldsOnlyThisVersion()
        {
            var feed = EngineKit.TempFolder();
            var releases = Path.Combine(feed, "releases.win.json");
            const string asset = "{{\"Assets\":[{{\"PackageId\":\"NordenixSuite\",\"Version\":\"{0}\",\"Type\":\"Full\"," +
                "\"FileName\":\"NordenixSuite-{0}-full.nupkg\",\"SHA1\":\"00\",\"SHA256\":\"00\",\"Size\":1}}]}}";
            File.WriteAllText(releases, string.Format(asset, "2.0.0"));
            var locator = new TestVelopackLocator("NordenixSuite", "1.0.0", EngineKit.TempFolder(), null, null, null, "win", null, null, null);
            VelopackApp.Build().SetArgs(Array.Empty<string>()).SetLocator(locator).Run();
            ConfigurationManager.AppSettings["UpdateFeedUrl"] = feed;

            var update = await ApplicationHelper.GetUpdateInfo();
            Assert.Equal("2.0.0", update.TargetFullRelease.Version.ToString());
            // The "win" channel is the released one: no channel label, and uninstall removes the shared folder.
            Assert.False(ApplicationHelper.IsTestChannel());

            File.WriteAllText(releases, string.Format(asset, "1.0.0"));
            Assert.Null(await ApplicationHelper.GetUpdateInfo());
        }

        [Fact]
        public void DeletingTheCachesRemovesOnlyTheMatlabRuntimeCaches()
        {
            var root = EngineKit.TempFolder();
            Directory.CreateDirectory(Path.Combine(root, "mcrCache26.1", "WelleRia"));
            Directory.CreateDirectory(Path.Combine(root, "mcrCache24.1"));
            Directory.CreateDirectory(Path.Combine(root, "other"));
            var saved = Environment.GetEnvironmentVariable("MCR_CACHE_ROOT");
            Environment.SetEnvironmentVariable("MCR_CACHE_ROOT", root);
            try
            {
                Assert.True(MatlabHelper.TryDeleteMCRCacheRoot(Environment.UserName));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MCR_CACHE_ROOT", saved);
            }

            Assert.Equal(new[] { "other" }, Directory.GetDirectories(root).Select(Path.GetFileName));
        }
    }
}
