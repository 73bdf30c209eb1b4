/*
 * Runs the durable AI report workflow end to end against local servers. RunAsync starts the report
 * service and a licence server, points the application settings at them, and sends one request for
 * a recording URL. It returns the result, the progress messages and the output folder. One test
 * serves the recording over an HttpListener and checks the report, credits, chart and progress;
 * the other gives a URL that nothing serves and checks the failure.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using AIReportService;
using MelroTor.Presenter.Licensing;
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Consts;
using Nordenix.Common.Cloud.Enums;
using Nordenix.Common.License;
using Nordenix.Common.Scenarios.Implementations;
using Nordenix.Common.WPF.Models.AIProfilingReport;
using Nordenix.Common.WPF.Services;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Xunit;
using Zalbezo.CoreUtils.Services.Implementation;

namespace Program.Tests.WpfCommon
{
    /// <summary>
    /// The AI report workflow as the Suite registers it (AIHttpBundledWorkflowDurable), against the AI report service
    /// stand-in: the request starts an instance, the client polls its status and writes the charts it downloads.
    /// </summary>
    [Collection("Licence settings")]
    public class AIReportWorkflowTests
    {
        /// <summary>
        /// Gives EEGLicenseService its application name, the temp folder as licence folder and the
        /// name of the certificate resource.
        /// </summary>
        private class LicenseLocator : LicenseLocatorBase, ILicenseLocator
        {
            public string ApplicationName => "MelroTor.WPF";
            public string AppLicenseFolder => Path.GetTempPath();
            public string CertificateResource => "MelroTor.WPF.MelroTorLicenseVerify.cer";
        }

        /// <summary>
        /// Binding to port 0 lets the system pick a free loopback port; the listener is stopped at
        /// once so that the caller can bind that port itself.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static async Task<(AIHttpProtocolWorkflowResult Data, Exception Exception, List<string> Progress, string Folder)>
            RunAsync(string fileUrl)
        {
            using var service = new AIReportServiceServer();
            var port = FreePort();
            using var licenceServer = new LicenceServer.LicenceServer(port);
            // Both the API base URL and the internet check URL lead to the licence server on the
            // chosen port.
            ConfigurationManager.AppSettings["APIBaseUrl"] = $"http://127.0.0.1:{port}";
            ConfigurationManager.AppSettings["InternetCheckUrl"] = $"http://127.0.0.1:{port}/";
            // The access key is stored encrypted in the settings, with its IV in a separate entry.
            var (key, keyIv) = CryptographyHelper.Encrypt("stand-in access key");
            ConfigurationManager.AppSettings["LicenseFunctionAccessKey"] = key;
            ConfigurationManager.AppSettings["LicenseFunctionAccessKeyIV"] = keyIv;

            var workflow = new AIHttpBundledWorkflowDurable(new XmlNFBProtocolService(), new EEGLicenseService(new LicenseLocator()));
            var progress = new List<string>();
            workflow.ProgressEvent += (_, message) => progress.Add(message);
            // A new folder for each run, so the chart check and the empty-folder check see only
            // what this run wrote; the caller deletes it afterwards.
            var folder = Path.Combine(Path.GetTempPath(), "aireport-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var request = new AIHttpProtocolWorkflowRequest(fileUrl, service.BaseUrl, false, false, false, MeasureType.None,
                DailySessionFrequency.SingleSessionPerDay, new EvaluateProfile(), folder, true, DateTime.Now, CancellationToken.None);
            // In these tests the result holds either Data or an Exception, never both.
            var result = await workflow.ExecuteSingleAsync(request);
            return (result.Data, result.Exception, progress, folder);
        }

        [Fact]
        public async Task ReportIsRequestedPolledAndItsChartsAndCreditsComeBack()
        {
            var recording = new byte[] { 48, 32, 32, 32, 32, 32, 32, 32 };
            var filePort = FreePort();
            using var files = new HttpListener();
            files.Prefixes.Add($"http://127.0.0.1:{filePort}/");
            files.Start();
            // The background task answers only the first request, with the eight recording bytes.
            _ = Task.Run(async () =>
            {
                var context = await files.GetContextAsync();
                context.Response.OutputStream.Write(recording);
                context.Response.Close();
            });

            var (data, exception, progress, folder) = await RunAsync($"http://127.0.0.1:{filePort}/recordings/patient1.edf");

            Assert.Null(exception);
            // The 8 in the impression is the length of the bytes served above, and the name is the
            // last segment of the requested URL.
            Assert.StartsWith("patient1.edf (8 bytes) was analysed as a single recording", data.Impression);
            Assert.True(data.CreditsCharged);
            Assert.Equal(1, data.CreditsCount);
            Assert.True(File.Exists(Path.Combine(folder, CommonCloudConsts.AIChartsFolderName, "chart1.png")));
            Assert.Equal(new[] { "Started Cloud AI Analysis...", "AI Report started. Waiting for results...", "AI Report complete." }, progress);
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task ARecordingTheServiceCannotFetchFailsTheReport()
        {
            // Nothing listens on this fresh port, so the recording cannot be fetched and the
            // workflow ends with no data, an exception and nothing written to the folder.
            var (data, exception, _, folder) = await RunAsync($"http://127.0.0.1:{FreePort()}/recordings/missing.edf");

            Assert.Null(data);
            Assert.StartsWith("AI Report failed on the server: Failed.", exception.Message);
            Assert.Empty(Directory.GetFileSystemEntries(folder));
            Directory.Delete(folder, true);
        }
    }
}
