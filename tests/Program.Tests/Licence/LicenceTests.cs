/*
 * Tests EEGLicenseService, WebServiceBase and SuiteLicenseService against a LicenceServer on a
 * free local port. xUnit creates a new instance for every test, so each test gets its own server
 * and fresh settings. Any existing licence file is moved aside for the test and restored
 * afterwards. GoOffline turns the connectivity check towards a port with no listener. The cases
 * are: no licence, offline, a bad licence file, the web service's prompts and offline hours, and
 * machine binding in the Suite.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using MelroTor.Presenter.Licensing;
using Nordenix.Common.License;
using Nordenix.Common.License.Models.Enums;
using Nordenix.Common.Scenarios.Implementations;
using Nordenix.Common.Scenarios.Models.Enums;
using Nordenix.CoreUtils.Controllers;
using Nordenix.Suite.WPF.Services;
using Xunit;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.WPF.Models;
using Zalbezo.Common.Services.Licensing.Enums;
using Zalbezo.Common.Services.Licensing.Licences;
using Zalbezo.Common.Services.Licensing.Models;
using Zalbezo.CoreUtils.Services.Implementation;

namespace Program.Tests.Licence
{
    /// <summary>
    /// Turns off parallel runs for every class in this collection, because they share AppSettings,
    /// ContainerLocator and the licence file under the common folder.
    /// </summary>
    [CollectionDefinition("Licence settings", DisableParallelization = true)]
    public class LicenceSettingsCollection
    {
    }

    /// <summary>
    /// The EEG program's licence service and the shared web service, against the licence server
    /// stand-in; the settings point them at this machine.
    /// </summary>
    [Collection("Licence settings")]
    public class LicenceTests : IDisposable
    {
        private readonly LicenceServer.LicenceServer _server;
        private readonly string _serverUrl;
        private readonly string _licenceFile;
        private readonly string _savedLicence;

        /// <summary>
        /// Runs before each test: starts the server, then points the settings at it.
        /// </summary>
        public LicenceTests()
        {
            var port = FreePort();
            _server = new LicenceServer.LicenceServer(port);
            _serverUrl = $"http://127.0.0.1:{port}";
            // The access key is stored encrypted, together with the IV that Encrypt returns.
            var (key, keyIv) = CryptographyHelper.Encrypt("stand-in access key");
            ConfigurationManager.AppSettings["APIBaseUrl"] = _serverUrl;
            // The connectivity check also targets the server, so the services treat the machine as
            // online until GoOffline changes this URL.
            ConfigurationManager.AppSettings["InternetCheckUrl"] = _serverUrl + "/";
            ConfigurationManager.AppSettings["LicenseFunctionAccessKey"] = key;
            ConfigurationManager.AppSettings["LicenseFunctionAccessKeyIV"] = keyIv;

            // This is the real licence location under the common folder. Its content is saved and
            // the file deleted, so every test starts with no licence.
            _licenceFile = Path.Combine(BaseAppResourcesController.CommonFolder, "License", "licence.lic");
            if (File.Exists(_licenceFile))
            {
                _savedLicence = File.ReadAllText(_licenceFile);
                File.Delete(_licenceFile);
            }
        }

        /// <summary>
        /// Deletes whatever licence file a test wrote, then puts back the saved one if there was
        /// one.
        /// </summary>
        public void Dispose()
        {
            _server.Dispose();
            if (File.Exists(_licenceFile))
                File.Delete(_licenceFile);
            if (_savedLicence != null)
                File.WriteAllText(_licenceFile, _savedLicence);
        }

        /// <summary>
        /// Asks the operating system for a free port and releases it, so the port can be reused or
        /// left with nothing listening.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void GoOffline()
        {
            // Nothing listens on the new port, so the check fails to connect, and the service sets
            // IsLicenseServerConnectionFailed.
            ConfigurationManager.AppSettings["InternetCheckUrl"] = $"http://127.0.0.1:{FreePort()}/";
        }

        [Fact]
        public async Task WithoutLicenceAndWithTheServerRefusingTheProgramIsNotActivated()
        {
            // With no licence file and a server that refuses, the service reports itself expired
            // and not activated, with no connection failure.
            var service = new EEGLicenseService(new TestLicenseLocator());

            Assert.False(service.IsLicenseActivated);
            Assert.True(service.IsLicenseExpired);
            Assert.False(service.IsLicenseServerConnectionFailed);
            Assert.Equal("Please acquire a licence", service.LicenseActivationMessage);
            Assert.Equal("Your copy of this application is not activated.", service.ValidationMessage);
            Assert.False(service.CheckFeatureEnabled(LicenseFeatureType.EEG));
            // Even the earliest possible date is not accepted without a licence.
            Assert.False(service.AllowAccessIfValid(DateTime.MinValue));

            var result = await service.CheckLicense("clinic@example.com");
            Assert.False(result.IsSuccessful);
            Assert.Equal("Your copy of this application is not activated.", result.Information);
            // A refused check writes no licence file.
            Assert.False(File.Exists(_licenceFile));
        }

        [Fact]
        public void OfflineTheLicenceCannotBeVerifiedAndStaysNotActivated()
        {
            GoOffline();

            var service = new EEGLicenseService(new TestLicenseLocator());

            Assert.True(service.IsLicenseServerConnectionFailed);
            Assert.StartsWith("Unable to verify the license.", service.ValidationMessage);
            Assert.False(service.IsLicenseActivated);
        }

        [Fact]
        public void UnsignedOrTamperedLicenceFileIsRefused()
        {
            // A licence whose dates and features are valid, so only the signature can make it
            // fail.
            var licence = JsonSerializer.Serialize(new NordenixLicense
            {
                LicenseCode = "L-1", FacilityCode = "F-1", HasEeg = true, HasErp = true, HasFeedback = true,
                CreateDateTime = DateTime.Today, DurationInMonths = 12, ExpirationDate = DateTime.Today.AddYears(1)
            });
            // One envelope has no Signature entry; the other has a 256-byte Signature that the
            // verification must reject.
            var unsigned = Envelope(new Dictionary<string, string> { ["Licence"] = licence });
            var tampered = Envelope(new Dictionary<string, string>
            {
                ["Licence"] = licence, ["Signature"] = Convert.ToBase64String(new byte[256])
            });

            foreach (var text in new[] { unsigned, tampered })
            {
                var parsed = LicenceHandler.ParseLicenceFromBase64String(typeof(NordenixLicense), text, Array.Empty<byte>());
                Assert.Equal(LicenceStatus.LicenceVerificationFailed, parsed.LicenceValidated.LicenceStatus);
                Assert.Null(parsed.LicenseEntity);

                // The envelope is written where the service looks, so the new service loads it
                // while being constructed.
                Directory.CreateDirectory(Path.GetDirectoryName(_licenceFile));
                File.WriteAllText(_licenceFile, text);
                var service = new EEGLicenseService(new TestLicenseLocator());

                Assert.False(service.IsLicenseActivated);
                Assert.False(service.IsFeatureEnabled);
                Assert.False(service.CheckFeatureEnabled(LicenseFeatureType.EEG));
                Assert.True(service.IsLicenseExpired);
                // Activating with the same text fails too.
                Assert.False(service.Activate(text));
            }
        }

        /// <summary>
        /// Builds the form that ParseLicenceFromBase64String reads: a JSON dictionary, UTF-8
        /// encoded, then Base64.
        /// </summary>
        private static string Envelope(Dictionary<string, string> document)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(document)));
        }

        [Fact]
        public async Task WebServiceCheckLicenseIsRefusedByTheLicenceServer()
        {
            var licenseService = new EEGLicenseService(new TestLicenseLocator());
            var messageBox = new AnsweringMessageBox(CustomDialogResults.OK);
            var webService = new WebServiceBase(licenseService, new TimeTracker(), messageBox);

            // With the server refusing and no request offered, the result is Close, and the first
            // message shown explains why.
            Assert.Equal(WebServiceResult.Close, await webService.CheckLicense(false));
            Assert.Contains("Your license is not active", messageBox.Shown[0]);

            // With the request offered, accepting it opens the activation; declining closes.
            Assert.Equal(WebServiceResult.SendLicense, await webService.CheckLicense(true));
            messageBox.Answer = CustomDialogResults.Cancel;
            Assert.Equal(WebServiceResult.Close, await webService.CheckLicense(true));
        }

        [Fact]
        public async Task OfflineTheProgramRunsOnlyWithinTheOfflineHours()
        {
            GoOffline();
            var licenseService = new EEGLicenseService(new TestLicenseLocator());
            var messageBox = new AnsweringMessageBox(CustomDialogResults.OK);
            var timeTracker = new TimeTracker { OfflineDuration = TimeSpan.FromHours(19) };
            var webService = new WebServiceBase(licenseService, timeTracker, messageBox);

            // Offline for 19 hours still continues and shows nothing.
            Assert.Equal(WebServiceResult.Continue, await webService.CheckLicense(false));
            Assert.Empty(messageBox.Shown);

            // At 20 hours the result is Close, so the limit lies above 19 hours and at or below
            // 20.
            timeTracker.OfflineDuration = TimeSpan.FromHours(20);
            Assert.Equal(WebServiceResult.Close, await webService.CheckLicense(false));
            Assert.Contains("offline time limit has expired", messageBox.Shown[0]);
        }

        /// <summary>
        /// "Check existing licence" (CheckLicenseWindow) in the Suite: the stand-in answers that this machine is not
        /// bound, without an error, and refuses the binding that the window then starts.
        /// </summary>
        [Fact]
        public async Task TheSuiteMachineIsNotBoundAndItsBindingIsRefused()
        {
            var licenseService = new SuiteLicenseService(new LicenseLocator());

            var bound = await licenseService.IsMachineBoundAsync("clinic@example.com");
            // A null Exception means the server gave an answer rather than the call failing; that
            // answer is no.
            Assert.Null(bound.Exception);
            Assert.False(bound.IsSuccessful);

            var binding = await licenseService.InitiateBindingAsync("clinic@example.com");
            Assert.False(binding.IsSuccessful);
            // The refusal text comes from the server's reply.
            Assert.Equal("No licence is held for this request.", binding.Information);
        }

        /// <summary>
        /// Licence lookups in the EEG tests use the temporary folder and the application and
        /// certificate names given here.
        /// </summary>
        private class TestLicenseLocator : LicenseLocatorBase, ILicenseLocator
        {
            public string ApplicationName => "MelroTor.WPF";
            public string AppLicenseFolder => Path.GetTempPath();
            public string CertificateResource => "MelroTor.WPF.MelroTorLicenseVerify.cer";
        }

        /// <summary>
        /// Makes OfflineDuration settable, so tests can set the offline hours directly.
        /// </summary>
        private class TimeTracker : TimeTrackingServiceBase, Zalbezo.CoreUtils.Services.Interfaces.ITimeTracker
        {
            public override TimeSpan OfflineDuration { get; set; }
        }
    }
}
