/*
 * Sends a diagnostics log to a local MailgunServer and reads back what it received. The server
 * stores each request as a JSON file in a fresh temporary folder. The mail settings and the global
 * container are set up before the log call. The single stored file must carry the configured
 * subject and a text holding the exception message, the note and the version.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using MailgunStandIn;
using Nordenix.Common.Scenarios.Helpers;
using Prism.Ioc;
using Prism.Unity;
using Xunit;
using Zalbezo.CoreUtils.Services.Implementation;
using Zalbezo.CoreUtils.Services.Interfaces;

namespace Program.Tests.Licence
{
    /// <summary>
    /// Shares the collection defined in LicenceTests, so this test never runs at the same time as
    /// others that change AppSettings and ContainerLocator.
    /// </summary>
    [Collection("Licence settings")]
    public class DiagnosticsMailTests
    {
        [Fact]
        public async Task DiagnosticsLogReachesTheMailStandIn()
        {
            // Binding port 0 makes the operating system choose a free port. The listener is
            // stopped to release it for the server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var folder = Path.Combine(Path.GetTempPath(), "mailgun-" + Guid.NewGuid().ToString("N"));
            using var server = new MailgunServer(port, folder);
            // Points the mail settings at the local server; the other values only need to be
            // recognisable in the stored message.
            ConfigurationManager.AppSettings["MailgunBaseUrl"] = server.BaseUrl;
            ConfigurationManager.AppSettings["MailgunDomain"] = "diagnostics.example";
            ConfigurationManager.AppSettings["MailgunFrom"] = "suite@diagnostics.example";
            ConfigurationManager.AppSettings["MailgunTo"] = "support@diagnostics.example";
            ConfigurationManager.AppSettings["MailgunSubject"] = "Diagnostics";

            // ContainerLocator is process-wide, so this replaces the container set up for the
            // whole test run.
            var container = new UnityContainerExtension();
            container.RegisterSingleton<IMailService, MailService>();
            ContainerLocator.SetContainerExtension(container);

            await NordenixLogHelper.LogForDiagnosticsAsync(new InvalidOperationException("Amplifier lost"), "Recording stopped.", addLicenseInfo: false);

            // Single() fails unless exactly one request was stored.
            var stored = JsonDocument.Parse(File.ReadAllText(Directory.GetFiles(folder, "*.json").Single())).RootElement;
            var fields = stored.GetProperty("fields");
            Assert.Equal("Diagnostics", fields.GetProperty("subject")[0].GetString());
            var text = fields.GetProperty("text")[0].GetString();
            Assert.Contains("Amplifier lost", text);
            Assert.Contains("Recording stopped.", text);
            Assert.Contains("Version: " + NordenixLogHelper.VersionNumber, text); // read once per process, at the test module's start
            Directory.Delete(folder, true);
        }
    }
}
