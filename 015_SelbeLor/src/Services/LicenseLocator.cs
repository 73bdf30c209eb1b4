using Nordenix.Common.License;
using SelbeLor.Controllers;

namespace SelbeLor.Services
{
    /// <summary>
    /// Gives the license system the app name, the license folder from the data controller and the
    /// embedded certificate resource name.
    /// </summary>
    public class LicenseLocator : LicenseLocatorBase, ILicenseLocator
    {
        public string ApplicationName => "SelbeLor";
        public string AppLicenseFolder => ERPDataController.AppLicence; 
        public string CertificateResource => "SelbeLor.ErpLicenceVerify.cer";
    }
}
