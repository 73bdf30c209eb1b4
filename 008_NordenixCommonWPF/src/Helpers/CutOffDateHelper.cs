/*
 * Gates date-bound features through the license service resolved from the Prism container and can
 * warn the user when access is refused. Each public check passes its own cut-off date to one
 * shared routine and returns that routine's verdict.
 */
using System;
using Nordenix.Common.License;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.Scenarios.Helpers;
using Prism.Ioc;

namespace Nordenix.Common.WPF.Helpers
{
    public static class CutOffDateHelper
    {
        private static DateTime MediaCutOffDate => new DateTime(2025, 3, 31);

        private static DateTime NFBComparisonCutOffDate => new DateTime(2026, 1, 31);

        public static DateTime GenderAwareZScoresCutOffDate => new DateTime(2026, 1, 31);

        public static DateTime AutoSelectCleanCutOffDate => new DateTime(2026, 9, 1);

        public static bool CheckMediaCutOffDate(bool showMessage = true)
        {
            return _checkCutOffDate(MediaCutOffDate, showMessage);
        }

        public static bool CheckNFBComparisonOffDate(bool showMessage = true)
        {
            return _checkCutOffDate(NFBComparisonCutOffDate, showMessage);
        }

        public static bool CheckGenderAwareZScoresCutOffDate(bool showMessage = true)
        {
            return _checkCutOffDate(GenderAwareZScoresCutOffDate, showMessage);
        }

        public static bool CheckAutoSelectCleanCutOffDate(bool showMessage = true)
        {
            return _checkCutOffDate(AutoSelectCleanCutOffDate, showMessage);
        }

        private static bool _checkCutOffDate(DateTime cutOffDate, bool showMessage)
        {
            // Without a container no service can be resolved, so the feature is treated as not
            // allowed and no message is shown.
            if (ContainerLocator.Current == null)
            {
                return false;
            }

            var licenseService = ContainerLocator.Current.Resolve<ILicenseService>();
            var isLicenseValid = licenseService.AllowAccessIfValid(cutOffDate);

            // The warning text comes from the license service for the same cut-off date. It is
            // shown only on refusal, and only when the caller asked for it.
            if (showMessage && !isLicenseValid)
            {
                var messageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>();
                messageBoxService.ShowWarning(licenseService.GetNotAllowedMessage(cutOffDate));
            }

            return isLicenseValid;
        }
    }
}
