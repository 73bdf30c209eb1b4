using Nordenix.Common.License;
using MelroTor.WPF.Controllers;

namespace MelroTor.WPF.Services
{
    /// <summary>
    /// Supplies MelroTor licence locations. The common name and certificate come from the base
    /// class, while the app name, folder and certificate resource are specific to this app.
    /// </summary>
    public class LicenseLocator : LicenseLocatorBase, ILicenseLocator
    {
        public string ApplicationName => "MelroTor.WPF";
        string ILicenseLocator.CommonApplicationName => base.CommonApplicationName;
        /// <summary>
        /// This is the license folder for MelroTor 
        /// </summary>
        public string AppLicenseFolder => EEGDataController.AppLicence;
        string ILicenseLocator.CommonCertificateResource => base.CommonCertificateResource;
        /// <summary>
        /// This must match the name of the embedded certificate resource in this assembly.
        /// </summary>
        public string CertificateResource => "MelroTor.WPF.MelroTorLicenseVerify.cer";
    }
}
