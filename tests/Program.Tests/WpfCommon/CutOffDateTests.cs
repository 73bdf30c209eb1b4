/*
 * Starts a local licence server on a free loopback port, points the licence settings at it, and
 * puts an EEGLicenseService and a recording message box into the global Prism container. It then
 * walks four cut-off checks. For each, the licence service refuses access a day before and a day
 * after the date. Called with true, the check refuses and shows exactly one warning naming the
 * date; called with false, it refuses again and adds no warning. App settings and ContainerLocator
 * are process-wide, so the class joins the "Licence settings" collection, which keeps it from
 * running in parallel with the other classes in that collection.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using MelroTor.Presenter.Licensing;
using Nordenix.Common.License;
using Nordenix.Common.WPF.Helpers;
using Prism.Ioc;
using Prism.Unity;
using Program.Tests.Licence;
using Xunit;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Services.Implementation;
using Zalbezo.CoreUtils.Services.Interfaces;

namespace Program.Tests.WpfCommon
{
    /// <summary>
    /// The cut-off dates of the shared features, behind the EEG program's licence service: with no valid licence
    /// (none can be made here) every feature is refused on both sides of its date, and the warning names the date.
    /// </summary>
    [Collection("Licence settings")]
    public class CutOffDateTests
    {
        /// <summary>
        /// Locator handed to EEGLicenseService: it gives the application name, uses the temp
        /// directory as the licence folder and names the certificate resource.
        /// </summary>
        private class LicenseLocator : LicenseLocatorBase, ILicenseLocator
        {
            public string ApplicationName => "MelroTor.WPF";
            public string AppLicenseFolder => Path.GetTempPath();
            public string CertificateResource => "MelroTor.WPF.MelroTorLicenseVerify.cer";
        }

        [Fact]
        public void WithoutLicenceEachCutOffRefusesAndWarnsWithItsDate()
        {
            // Port 0 lets the system pick a free port. The listener is stopped at once so that the
            // licence server can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using var server = new LicenceServer.LicenceServer(port);
            // Encrypt returns the key and its IV, which go into the two access-key settings below.
            var (key, keyIv) = CryptographyHelper.Encrypt("stand-in access key");
            // Both URLs point at the local server, so no licence or connectivity request leaves
            // the machine.
            ConfigurationManager.AppSettings["APIBaseUrl"] = $"http://127.0.0.1:{port}";
            ConfigurationManager.AppSettings["InternetCheckUrl"] = $"http://127.0.0.1:{port}/";
            ConfigurationManager.AppSettings["LicenseFunctionAccessKey"] = key;
            ConfigurationManager.AppSettings["LicenseFunctionAccessKeyIV"] = keyIv;

            // Every text the box shows is kept in Shown, which the loop checks after each call.
            var messages = new AnsweringMessageBox(CustomDialogResults.OK);
            var licenseService = new EEGLicenseService(new LicenseLocator());
            var container = new UnityContainerExtension();
            container.RegisterInstance(typeof(ILicenseService), licenseService);
            container.RegisterInstance(typeof(IMessageBoxService), messages);
            // The container must be set globally before the checks run, since only code that
            // resolves through ContainerLocator can reach these two instances.
            ContainerLocator.SetContainerExtension(container);

            // Two dates are fixed here; the other two come from the helper's own properties, so
            // their expected warnings follow whatever those hold.
            var checks = new (Func<bool, bool> Check, DateTime CutOff)[]
            {
                (CutOffDateHelper.CheckMediaCutOffDate, new DateTime(2025, 3, 31)),
                (CutOffDateHelper.CheckNFBComparisonOffDate, new DateTime(2026, 1, 31)),
                (CutOffDateHelper.CheckGenderAwareZScoresCutOffDate, CutOffDateHelper.GenderAwareZScoresCutOffDate),
                (CutOffDateHelper.CheckAutoSelectCleanCutOffDate, CutOffDateHelper.AutoSelectCleanCutOffDate),
            };
            foreach (var (check, cutOff) in checks)
            {
                // Cleared for each check so that Assert.Single sees only this check's warning.
                messages.Shown.Clear();
                Assert.False(licenseService.AllowAccessIfValid(cutOff.AddDays(-1)));
                Assert.False(licenseService.AllowAccessIfValid(cutOff.AddDays(1)));
                Assert.False(check(true));
                // The expected text uses the current culture's short date, as ToShortDateString
                // does, so it matches on any culture.
                Assert.Equal($"This feature is available after {cutOff.ToShortDateString()}. You need an unexpired licence for this feature",
                    Assert.Single(messages.Shown));
                // The false call still refuses, but Shown keeps its single message, so this call
                // shows nothing.
                Assert.False(check(false));
                Assert.Single(messages.Shown);
            }
        }
    }
}
