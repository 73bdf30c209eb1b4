using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Nordenix.Common.Scenarios.Implementations;
using Nordenix.Common.Scenarios.Models.Enums;
using Nordenix.Suite.WPF.Helpers;
using Nordenix.Suite.WPF.Services;
using Program.Tests.Licence;
using Velopack;
using Velopack.Locators;
using Xunit;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.WPF.Helpers;
using Zalbezo.CoreUtils.Matlab;
using Zalbezo.CoreUtils.Services.Implementation;

namespace Program.Tests.Suite
{
    /// <summary>
    /// The Suite's own jobs, through the classes that its main window and options call. They share the settings file,
    /// the PATH and the application settings, so they run apart from the other tests.
    /// </summary>
    [Collection("Licence settings")]
    public class SuiteTests
    {
        private static string NewFolder() => Directory.CreateTempSubdirectory("suite").FullName;

        [Fact]
        public void LaunchingAProgramStartsItFromTheSuiteFolderWithItsOutputRedirectedToTheTempFolder()
        {
            // The Suite starts "MelroTor.exe" through cmd.exe; a cmd.exe on the PATH records its arguments.
            var bin = NewFolder();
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
            var feed = NewFolder();
            var releases = Path.Combine(feed, "releases.win.json");
            const string asset = "{{\"Assets\":[{{\"PackageId\":\"NordenixSuite\",\"Version\":\"{0}\",\"Type\":\"Full\"," +
                "\"FileName\":\"NordenixSuite-{0}-full.nupkg\",\"SHA1\":\"00\",\"SHA256\":\"00\",\"Size\":1}}]}}";
            File.WriteAllText(releases, string.Format(asset, "2.0.0"));
            var locator = new TestVelopackLocator("NordenixSuite", "1.0.0", NewFolder(), null, null, null, "win", null, null, null);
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
            var root = NewFolder();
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

    /// <summary>
    /// The Suite's licence check at start, against the licence server stand-in: it refuses, so the Suite offers the
    /// activation, and the activation is refused too.
    /// </summary>
    [Collection("Licence settings")]
    public class SuiteLicenceTests
    {
        [Fact]
        public async Task TheSuiteLicenceIsRefusedAndItsActivationToo()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using var server = new LicenceServer.LicenceServer(port);
            var (key, keyIv) = CryptographyHelper.Encrypt("stand-in access key");
            ConfigurationManager.AppSettings["APIBaseUrl"] = $"http://127.0.0.1:{port}";
            ConfigurationManager.AppSettings["InternetCheckUrl"] = $"http://127.0.0.1:{port}/";
            ConfigurationManager.AppSettings["LicenseFunctionAccessKey"] = key;
            ConfigurationManager.AppSettings["LicenseFunctionAccessKeyIV"] = keyIv;

            var licenseService = new SuiteLicenseService(new LicenseLocator());
            var messageBox = new AnsweringMessageBox(CustomDialogResults.OK);
            var webService = new WebServiceBase(licenseService, new OfflineTime(), messageBox);

            // MainWindow.Loaded: not Success, so the activation window opens and the Suite shuts down.
            Assert.Equal(WebServiceResult.SendLicense, await webService.CheckLicense(true));
            Assert.False(licenseService.IsLicenseActivated);

            var activation = await licenseService.CheckLicense("clinic@example.com");
            Assert.False(activation.IsSuccessful);
            Assert.False(licenseService.IsLicenseActivated);
        }

        private class OfflineTime : TimeTrackingServiceBase, Zalbezo.CoreUtils.Services.Interfaces.ITimeTracker
        {
            public override TimeSpan OfflineDuration { get; set; }
        }
    }
}
