/*
 * Keeps Syncfusion license key strings per version, and GetActiveLicenseKey chooses which one
 * applies.
 */
namespace Zalbezo.CoreUtils
{
    public static class SyncfusionLicences
    {
        private const string V22_1_38 = "<SYNCFUSION_LICENSE_KEY_V22>";
        private const string V25_X_X = "<SYNCFUSION_LICENSE_KEY_V25>";
        private const string V26_X_X = "<SYNCFUSION_LICENSE_KEY_V26>";
        private const string V29_X_X = "<SYNCFUSION_LICENSE_KEY_V29>";
        private const string V35_X_X = "<SYNCFUSION_LICENSE_KEY_V35>";

        /// <summary>
        /// Returns the V35_X_X key; switching versions means changing this return.
        /// </summary>
        public static string GetActiveLicenseKey()
        {
            return V35_X_X;
        }
    }
}
