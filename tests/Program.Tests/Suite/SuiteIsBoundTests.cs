using System;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Nordenix.Suite.WPF.Services;
using Xunit;
using Zalbezo.CoreUtils.Services.Implementation;

namespace Program.Tests.Suite
{
    /// <summary>
    /// "Check existing licence" (CheckLicenseWindow): the Suite's licence service asks the stand-in whether this
    /// machine is bound, reads "not bound" without an error, and the binding it then starts is refused.
    /// </summary>
    [Collection("Licence settings")]
    public class SuiteIsBoundTests
    {
        [Fact]
        public async Task TheMachineIsNotBoundAndItsBindingIsRefused()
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

            var bound = await licenseService.IsMachineBoundAsync("clinic@example.com");
            Assert.Null(bound.Exception);
            Assert.False(bound.IsSuccessful);

            var binding = await licenseService.InitiateBindingAsync("clinic@example.com");
            Assert.False(binding.IsSuccessful);
            Assert.Equal("No licence is held for this request.", binding.Information);
        }
    }
}
