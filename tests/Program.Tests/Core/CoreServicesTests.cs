/*
 * Tests the service helpers: AES encryption, offline time tracking, CSV-to-JSON conversion,
 * patient folder naming, synonym matching, mail sending and blob SAS signing. The mail test saves
 * a new MailgunBaseUrl into the executable's appSettings so MailService posts to a local
 * MailgunServer, which stores each message as a JSON file in a temp folder. The blob test needs
 * the Azurite emulator described above TrustAzurite. The remaining tests use only memory and temp
 * files.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using MailgunStandIn;
using Xunit;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Implementation;
using Zalbezo.CoreUtils.Services.Models;

namespace Program.Tests.Core
{
    public class CoreServicesTests
    {
        [Fact]
        public void AesRoundTripWithItsOwnKeyAndNotWithAnother()
        {
            // Encrypt returns the cipher text together with the key and IV needed to decrypt it.
            var (cipher, keyIv) = CryptographyHelper.Encrypt("patient 42: Fp1 artefact");
            Assert.NotEqual("patient 42: Fp1 artefact", cipher);
            Assert.Equal("patient 42: Fp1 artefact", CryptographyHelper.Decrypt(cipher, keyIv));

            var (_, otherKeyIv) = CryptographyHelper.Encrypt("other");
            string wrong;
            // A wrong key may throw CryptographicException or may yield other text. The throw is
            // mapped to null so that either outcome passes.
            try { wrong = CryptographyHelper.Decrypt(cipher, otherKeyIv); }
            catch (System.Security.Cryptography.CryptographicException) { wrong = null; }
            Assert.NotEqual("patient 42: Fp1 artefact", wrong);
        }

        /// <summary>
        /// Overrides OfflineDuration with a plain auto-property so the test can seed the starting
        /// total in memory.
        /// </summary>
        private class TimeTracker : TimeTrackingServiceBase
        {
            public TimeTracker(int hoursLimit) : base(hoursLimit) { }
            public override TimeSpan OfflineDuration { get; set; }
        }

        [Fact]
        public void TimeTrackingAddsStartStopSpansAgainstTheLimit()
        {
            // The limit is 2 hours, with 90 minutes already counted.
            var tracker = new TimeTracker(2) { OfflineDuration = TimeSpan.FromMinutes(90) };
            tracker.Start();
            Thread.Sleep(50);
            tracker.Stop();
            // The 40 ms lower bound leaves slack below the 50 ms sleep for timer resolution. The
            // upper bound allows up to a minute of delay.
            Assert.InRange(tracker.OfflineDuration, TimeSpan.FromMinutes(90) + TimeSpan.FromMilliseconds(40), TimeSpan.FromMinutes(91));
            // TimeLeft is the limit minus the accumulated total, exactly.
            Assert.Equal(TimeSpan.FromHours(2) - tracker.OfflineDuration, tracker.TimeLeft());
            Assert.False(tracker.OfflineTimeLimitExpired());
            // With the same total of just over 90 minutes, the no-argument check is false while
            // passing 1 makes it true.
            Assert.True(tracker.OfflineTimeLimitExpired(1));

            tracker.Stop(); // a second stop adds the same span again
            Assert.InRange(tracker.OfflineDuration, TimeSpan.FromMinutes(90) + TimeSpan.FromMilliseconds(80), TimeSpan.FromMinutes(92));
            tracker.Reset();
            Assert.Equal(TimeSpan.Zero, tracker.OfflineDuration);
        }

        [Fact]
        public void CsvToJsonKeepsHeadersAndShortRows()
        {
            var file = Path.GetTempFileName();
            // The last row has only two of the three header fields.
            File.WriteAllText(file, "Channel,Power,Band\nFp1,12.5,alpha\nCz,3\n");
            var records = JsonSerializer.Deserialize<List<Dictionary<string, string>>>(CSVHelper.ConvertCsvToJson(file));
            Assert.Equal(2, records.Count);
            Assert.Equal("12.5", records[0]["Power"]);
            Assert.Equal("alpha", records[0]["Band"]);
            // A missing trailing field becomes an absent key, not an empty string.
            Assert.False(records[1].ContainsKey("Band"));

            File.WriteAllText(file, "Channel,Power\n");
            // A header with no data rows is rejected.
            Assert.Throws<InvalidDataException>(() => CSVHelper.ConvertCsvToJson(file));
            File.Delete(file);
            // Once the file is deleted, a missing path raises FileNotFoundException, not the
            // empty-data error.
            Assert.Throws<FileNotFoundException>(() => CSVHelper.ConvertCsvToJson(file));
        }

        [Fact]
        public void PatientFolderNameHoldsTheMonthOfBirth()
        {
            var patient = new Zalbezo.Common.DataTypes.LocalDb.Patient { FirstName = "Ann", LastName = "Lee", DOB = new DateTime(1980, 3, 15) };
            // The folder name is the birth date as yyyyMMdd, then the first and last names joined
            // by underscores, ending in a backslash.
            Assert.EndsWith("19800315_Ann_Lee\\", FileSystemHelper.GetPatientDataDirectory(patient));
        }

        [Fact]
        public void SynonymContainsMapsEachItemOnce()
        {
            // "start" also matches "restart" in the second synonym list: the first list found is taken.
            var actions = new List<string[]> { new[] { "start", "begin" }, new[] { "restart" }, new[] { "stop", "end" } };
            Assert.True(actions.Contains(new List<string> { "start", "end" }, out List<Tuple<int, int>> map));
            // Each tuple is (synonym list index, input item index): "start" is item 0 in list 0,
            // and "end" is item 1 in list 2.
            Assert.Equal(new[] { Tuple.Create(0, 0), Tuple.Create(2, 1) }, map);
        }

        private static int FreePort()
        {
            // Port 0 lets the operating system pick a free port. The listener is stopped at once
            // so MailgunServer can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public async Task DiagnosticsMailReachesTheMailgunStandInWithItsAttachment()
        {
            var folder = Path.Combine(Path.GetTempPath(), "mailgun-" + Guid.NewGuid());
            using var server = new MailgunServer(FreePort(), folder);
            // The MailgunBaseUrl setting points the service at the stand-in.
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Removing the key before adding it leaves one value for MailgunBaseUrl, whatever
            // earlier runs saved.
            config.AppSettings.Settings.Remove("MailgunBaseUrl");
            config.AppSettings.Settings.Add("MailgunBaseUrl", server.BaseUrl);
            config.Save();
            // RefreshSection makes the next AppSettings read reload the saved file instead of the
            // cached section.
            ConfigurationManager.RefreshSection("appSettings");

            // The log sits in the server's folder, but the lookup below matches only *.json, so
            // just the stored message is found.
            var log = Path.Combine(folder, "session.log");
            File.WriteAllText(log, "EEG session log");
            var response = await new MailService().SendAsync(new MailSettings
            {
                Domain = "diagnostics.example", From = "suite@diagnostics.example", To = "support@diagnostics.example",
                Subject = "Diagnostics", Body = "Amplifier lost", AttachmentFilePaths = new List<string> { log }
            });

            // The response content is shown as the failure message.
            Assert.True(response.IsSuccessful, response.Content);
            var stored = JsonDocument.Parse(File.ReadAllText(Directory.GetFiles(folder, "*.json").Single())).RootElement;
            Assert.Equal("diagnostics.example", stored.GetProperty("domain").GetString());
            Assert.Equal("Amplifier lost", stored.GetProperty("fields").GetProperty("text")[0].GetString());
            Assert.Equal("support@diagnostics.example", stored.GetProperty("fields").GetProperty("to")[0].GetString());
            var attachment = stored.GetProperty("attachments")[0];
            // The server stores attachment content as base64, so it is decoded before comparing.
            Assert.Equal("EEG session log", Encoding.UTF8.GetString(Convert.FromBase64String(attachment.GetProperty("content").GetString())));
        }

        // Needs azurite's blob service over HTTPS on 127.0.0.1:10000 with a self-signed certificate
        // (.ci/run starts it): the SAS links that AzureHelper signs are for HTTPS only.
        private static readonly BlobClientOptions TrustAzurite = new BlobClientOptions
        {
            Transport = new Azure.Core.Pipeline.HttpClientTransport(new System.Net.Http.HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (_, _, _, _) => true
            })
        };

        [Fact]
        public async Task BlobUploadedWithSharedKeyDownloadsThroughTheReadOnlySasLink()
        {
            // The "N" GUID format is lowercase hex without hyphens, so each run gets its own valid
            // container name.
            var container = new BlobContainerClient(
                "DefaultEndpointsProtocol=https;AccountName=devstoreaccount1;" +
                "AccountKey=Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==;" +
                "BlobEndpoint=https://127.0.0.1:10000/devstoreaccount1;",
                "reports-" + Guid.NewGuid().ToString("N"), TrustAzurite);
            await container.CreateAsync();
            var blob = container.GetBlobClient("report.pdf");
            // The upload is authorised by the shared key in the connection string.
            await blob.UploadAsync(new BinaryData(Encoding.UTF8.GetBytes("%PDF report")));

            var sas = AzureHelper.CreateServiceSASBlob(blob);
            // sp=r in the query grants read permission only.
            Assert.Contains("sp=r", sas.Query);
            var download = await new BlobClient(sas, TrustAzurite).DownloadContentAsync();
            Assert.Equal("%PDF report", download.Value.Content.ToString());
            // A write through the read-only link is refused by the service.
            await Assert.ThrowsAsync<Azure.RequestFailedException>(() =>
                new BlobClient(sas, TrustAzurite).UploadAsync(new BinaryData(new byte[] { 1 }), overwrite: true));

            // A client without the account key cannot sign a link.
            Assert.Null(AzureHelper.CreateServiceSASBlob(new BlobClient(blob.Uri, TrustAzurite)));
            // Deleting the container leaves nothing behind in the emulator.
            await container.DeleteAsync();
        }
    }
}
