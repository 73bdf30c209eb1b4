using Nordenix.Common.License;

namespace Nordenix.Feedback.Services
{
    /// <summary>
    /// Names the license application as Nordenix.Feedback; the app-specific folder and certificate
    /// resource are empty, and the common values come from the base class.
    /// </summary>
    public class FeedbackLicenseLocator : LicenseLocatorBase, ILicenseLocator
    {
        #region ILicenseLocator Public Properties

        public string ApplicationName
        {
            get
            {
                return "Nordenix.Feedback";
            }
        }

        public string AppLicenseFolder
        {
            get
            {
                return string.Empty;
            }
        }

        public string CertificateResource
        {
            get
            {
                return string.Empty;
            }
        }

        string ILicenseLocator.CommonApplicationName => base.CommonApplicationName;

        string ILicenseLocator.CommonCertificateResource => base.CommonCertificateResource;

        #endregion
    }
}
