/*
 * Supplies the fixed application name and the embedded certificate resource name that the license
 * service reads through its locator.
 */
namespace Nordenix.Common.License
{
    /// <summary>
    /// Common License Locator
    /// </summary>
    public class LicenseLocatorBase
    {
        #region Common License locator

        public string CommonApplicationName => "Nordenix";
        
        public string CommonCertificateResource => "Nordenix.Common.License.NordenixLicenseVerify.cer";
        
        #endregion Common License License locator

    }
}
