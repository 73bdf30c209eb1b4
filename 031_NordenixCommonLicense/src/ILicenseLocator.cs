/*
 * Read-only settings that license code looks up: application names, a license folder and
 * certificate resource names.
 */
namespace Nordenix.Common.License
{
    public interface ILicenseLocator
    {
        string ApplicationName { get; }

        string CommonApplicationName { get; }


        string AppLicenseFolder { get; }

        string CertificateResource { get; }

        string CommonCertificateResource { get; }

    }
}
