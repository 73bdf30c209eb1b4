/*
 * Static helpers for update and version questions: query the update feed named in app settings,
 * read the Velopack release channel, classify it as test or not, and build a per-version EULA
 * acceptance path from the executing assembly's version.
 */
using System.IO;
using System.Reflection;
using Nordenix.Suite.WPF.Controllers;
using Velopack;
using Velopack.Locators;

namespace Nordenix.Suite.WPF.Helpers
{
    public static class ApplicationHelper
    {
        public static async Task<UpdateInfo> GetUpdateInfo()
        {
            var mgr = new UpdateManager(System.Configuration.ConfigurationManager.AppSettings["UpdateFeedUrl"]);
            return await mgr.CheckForUpdatesAsync();
        }

        public static string GetUpdateChannel()
        {
            // Any failure reading the locator yields an empty channel, which IsTestChannel treats
            // as a non-test build.
            try
            {
                // The channel is only available once a Velopack locator has been set.
                if (!VelopackLocator.IsCurrentSet)
                {
                    return string.Empty;
                }

                return VelopackLocator.Current.Channel ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static bool IsTestChannel() {
            var releaseChannel = GetUpdateChannel();
            // A blank channel or "win" counts as the regular channel; any other value, such as
            // "beta", is a test channel.
            return !(string.IsNullOrWhiteSpace(releaseChannel) || releaseChannel == "win");
        }

        public static string GetEulaAcceptancePath()
        {
            var version = GetAppVersion();
            // The file name ends with the full version, e.g. eula.accepted.1.4.2.0, so each new
            // assembly version maps to a new path.
            return Path.Combine(SuiteAppResourcesController.EULAAcceptanceFolder, "eula.accepted." + version);
        }

        public static string GetAppVersion()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            // A missing version yields the literal "unknown" suffix.
            return version?.ToString() ?? "unknown";
        }
    }
}
