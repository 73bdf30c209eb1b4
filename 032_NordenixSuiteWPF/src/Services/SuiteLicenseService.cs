/*
 * Configures the shared license service for the Suite feature. It takes the API base URL, the
 * function access key and its IV from the application's config file, and a missing key passes
 * null.
 */
using Nordenix.Common.License;
using System.Configuration;

namespace Nordenix.Suite.WPF.Services
{
    public class SuiteLicenseService : LicenseServiceBase
    {
        public SuiteLicenseService(ILicenseLocator licenseLocator) 
        : base(
                licenseLocator,
                ConfigurationManager.AppSettings["APIBaseUrl"]!,
                Common.License.Models.Enums.LicenseFeatureType.Suite,
                ConfigurationManager.AppSettings["LicenseFunctionAccessKey"]!,
                ConfigurationManager.AppSettings["LicenseFunctionAccessKeyIV"]!) { 
        }

    }
}
