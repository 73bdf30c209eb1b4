/*
 * Supplies the license lookup values for this app, namely its name, an empty license folder string
 * and a certificate resource name.
 */
namespace Nordenix.Suite.WPF.Services;

using Nordenix.Common.License;

public class LicenseLocator : LicenseLocatorBase, ILicenseLocator
{
    public string ApplicationName => "Nordenix.Suite.WPF";

    public string AppLicenseFolder => string.Empty;

    public string CertificateResource => "MelroTor.WPF.MelroTorLicenseVerify.cer";

    /// <summary>
    /// These explicit members hand the interface the common values inherited from the base class.
    /// </summary>
    string ILicenseLocator.CommonApplicationName => CommonApplicationName;

    string ILicenseLocator.CommonCertificateResource => CommonCertificateResource;
}
